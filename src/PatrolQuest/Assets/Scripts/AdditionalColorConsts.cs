/*
 * Supplies named colors whose values are stored as hex strings in DefaultValue attributes, plus a
 * string extension that turns such hex text into a Unity Color. The static constructor walks the
 * class's public static properties by reflection. Each property that carries a
 * DefaultValueAttribute gets its string parsed by HexToColor and assigned through its private
 * setter. Every color is therefore ready before any of them is first read.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;

using UnityEngine;
using System.Text.RegularExpressions;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.Generic.Monads;

namespace DRARITEC.PatrolQuest.Assets.Scripts
{
    public static class AdditionalColorConsts
    {
        #region Public Static Methods

        /// <summary>
        /// Each pair of hex digits is divided by 255, so "#ffa500" gives r = 255/255 = 1, g =
        /// 165/255 ≈ 0.647, b = 0 and a = 1.
        /// </summary>
        public static Color HexToColor(this string hexColorString)
        {
            // Text that does not match the pattern returns default(Color), which is transparent
            // black (0,0,0,0), and no exception is thrown.
            if(!Regex.IsMatch(hexColorString, RegexColorFormat))
                return new Color();

            // The pattern allows exactly one leading '#', so after trimming, six or eight hex
            // digits remain.
            string noHashColor = hexColorString.Trim(new char[] {'#'});
            float r = int.Parse(noHashColor.Substring(0, 2), NumberStyles.HexNumber) / 255f;
            float g = int.Parse(noHashColor.Substring(2, 2), NumberStyles.HexNumber) / 255f;
            float b = int.Parse(noHashColor.Substring(4, 2), NumberStyles.HexNumber) / 255f;
            float a = 1;

            // With eight digits, alpha comes from the last pair; with six, it stays fully opaque.
            if(noHashColor.Length > 6)
                a = int.Parse(noHashColor.Substring(6, 2), NumberStyles.HexNumber) / 255f;

            return new Color(r, g, b, a);
        }

        #endregion // Public Static Methods

        #region Private Static Methods

        /// <summary>
        /// Static field initializers run before this body, so RegexColorFormat is already set when
        /// HexToColor is called here.
        /// </summary>
        static AdditionalColorConsts()
        {
            PropertyInfo[] properties = typeof(AdditionalColorConsts).GetProperties(BindingFlags.Public | BindingFlags.Static);
            
            foreach(var property in properties)
            {
                if(Attribute.IsDefined(property, typeof(DefaultValueAttribute)))
                {
                    var defaultValueAttribute = property.GetAttribute<DefaultValueAttribute>();
                    // The attribute value is cast to string, so a DefaultValue holding any other
                    // type would throw here during type initialization.
                    property.SetValue(null, ((string)defaultValueAttribute.Value).HexToColor(), null);
                }
            }
        }

        #endregion // Private Static Methods

        #region Private Variables

        private static string RegexColorFormat = @"^#(([0-9a-fA-F]{2}){3}|([0-9a-fA-F]{2}){4})$";

        #endregion // Private Variables

        #region Public Static Properties
        
        [DefaultValue("#b87333")]
        public static Color Copper { get; private set; }

        [DefaultValue("#004d00")]
        public static Color DarkGreen { get; private set; }

        [DefaultValue("#8b0000")]
        public static Color DarkRed { get; private set; }

        [DefaultValue("#666600")]
        public static Color DarkYellow { get; private set; }

        [DefaultValue("#734a12")]
        public static Color NaturalUmbra { get; private set; }

        [DefaultValue("#ffa500")]
        public static Color Orange { get; private set; }

        [DefaultValue("#660066")]
        public static Color Plum { get; private set; }

        #endregion // Public Static Properties
    }
}
