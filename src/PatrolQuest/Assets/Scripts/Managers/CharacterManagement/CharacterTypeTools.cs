/*
 * Converts between default and fairy character types purely by enum names, treating any name
 * containing "Fairy" as a fairy type.
 */
using System.Linq;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement
{
    public static class CharacterTypeTools
    {
        /// <summary>
        /// Removes every "Fairy" from the name and looks up the member with the remaining name,
        /// e.g. VaryaFairy becomes Varya; with no matching member the result is the enum's default
        /// value.
        /// </summary>
        public static CharacterTypes FairyToDefault(this CharacterTypes type)
        {
            string typeName = type.ToString();
            if (!typeName.Contains("Fairy"))
            {
                return type;
            }
            typeName = typeName.Replace("Fairy", string.Empty);
            var types = System.Enum.GetValues(typeof(CharacterTypes)).Cast<CharacterTypes>().ToList();
            CharacterTypes result = types.Where(curType => curType.ToString().Equals(typeName)).FirstOrDefault();
            return result;
        }

        /// <summary>
        /// Case-sensitive substring test on the enum member name.
        /// </summary>
        public static bool IsFairyTypeCharacter(this CharacterTypes type)
        {
            return type.ToString().Contains("Fairy");
        }

        public static CharacterTypes DefaultToFairy(this CharacterTypes type)
        {
            string typeName = type.ToString();

            if (typeName.Contains("Fairy"))
            {
                return type;
            }

            typeName += "Fairy";

            // Appends "Fairy" and parses case-insensitively, e.g. Masha becomes MashaFairy;
            // Enum.Parse throws ArgumentException when no such member exists.
            var result = (CharacterTypes)System.Enum.Parse(typeof(CharacterTypes), typeName, true);

            return result;
        }
    }
}
