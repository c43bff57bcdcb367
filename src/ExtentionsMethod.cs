/*
 * Serializes an object to an XML string with XmlSerializer, using its runtime type rather than T,
 * so null throws.
 */
using System.IO;
using System.Xml.Serialization;

public static class ExtentionsMethod
{
    public static string SerializeObject<T>(this T toSerialize)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(toSerialize.GetType());
        using (StringWriter textWriter = new StringWriter())
        {
            xmlSerializer.Serialize(textWriter, toSerialize);
            return textWriter.ToString();
        }
    }
}
