/*
 * Holds a popup's full message text. The initializer stores the FullMessageText found under it,
 * and SetMessageText writes into that text's Text component.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Texts;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks
{
    public class MessageBlock : AbstractControllerManager
    {
        private FullMessageText _messageText;

        [ParentDependency(typeof(MessagePopUp))]
        // ReSharper disable once UnusedMember.Local
        public IControllerManager MessagePopUp
        {
            set { BindTo(this, value); }
        }

        public void SetMessageText(string message)
        {
            // Unity's null check makes this a no-op until the text is stored, and again after it
            // is destroyed.
            if (_messageText)
            {
                _messageText.Text.text = message;
            }
        }

        [Initializer]
        // ReSharper disable once UnusedMember.Local
        private void FullMessageTextInitializer(FullMessageText messageText)
        {
            _messageText = messageText;
        }
    }
}
