/*
 * Button bound to ParentalControlWindow whose Digit is read from the number on its child Text
 * label.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ParentalControl
{
    public class ParentalControlDigitButton : ButtonClickController 
    {
        [ManagerDependency(typeof(ParentalControlWindow))]
        public IControllerManager ParentalControlWindow { set { BindTo(this, value); } }

        public Text Text { get { return this.GetInChildren(ref _text); } }
        private Text _text;
        public int Digit 
        {
            get 
            {
                int res = -1;
                // On failure TryParse writes 0 to res, so an unparsable label logs an error and
                // returns 0, not -1; a label of "7" returns 7.
                if (int.TryParse(Text.text, out res)==false)
                {
                    Debug.LogError("Could not parse digit!");
                }
                return res;
            }
        }
    } 
}
