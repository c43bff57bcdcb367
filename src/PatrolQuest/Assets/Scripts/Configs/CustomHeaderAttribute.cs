/*
 * Declares a Unity property attribute that stores a header text and a tooltip text for a
 * serialized field; both values are set only through the constructor.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs
{
    using UnityEngine;

    public class CustomHeaderAttribute : PropertyAttribute
    {
        public string Header
        {
            get;
            private set;
        }

        public string Tooltip
        {
            get;
            private set;
        }

        public CustomHeaderAttribute(string header, string tooltip)
        {
            this.Header = header;
            this.Tooltip = tooltip;
        }
    }
}
