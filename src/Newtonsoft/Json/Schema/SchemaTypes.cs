/*
 * Declares a schema id handling enum and a validation event delegate.
 */
namespace Newtonsoft.Json.Schema
{
	public enum UndefinedSchemaIdHandling
	{
		None = 0,
		UseTypeName = 1,
		UseAssemblyQualifiedName = 2
	}

	public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
