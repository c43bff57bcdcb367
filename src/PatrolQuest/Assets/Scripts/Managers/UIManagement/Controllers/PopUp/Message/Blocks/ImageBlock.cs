/*
 * Holds a popup's image slot: one ShortMessageText for the caption and a set of MessagePopUpImage
 * objects keyed by concrete type. The two initializer methods fill these, ShowImage switches
 * between the images and SetMessageText writes the caption.
 */
using System;
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Images;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Texts;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks
{
    public class ImageBlock : AbstractControllerManager
    {
        private ShortMessageText _messageText;
        private readonly Dictionary<Type, GameObject> _images = new Dictionary<Type, GameObject>();

        [ParentDependency(typeof(MessagePopUp))]
        // ReSharper disable once UnusedMember.Local
        public IControllerManager MessagePopUp
        {
            set { BindTo(this, value); }
        }

        public void SetMessageText(string message)
        {
            // A null or destroyed text converts to false, so the call does nothing until the text
            // has been stored.
            if (_messageText)
            {
                _messageText.Text.text = message;
            }
        }

        public void ShowImage<TImage>() where TImage : MessagePopUpImage
        {
            // Only the image whose registered type equals TImage stays active; if no type matches,
            // all images are hidden.
            foreach (var imageType in _images.Keys)
            {
                _images[imageType].SetActive(imageType == typeof(TImage));
            }
        }

        [Initializer]
        // ReSharper disable once UnusedMember.Local
        private void FullMessageTextInitializer(ShortMessageText messageText)
        {
            _messageText = messageText;
        }

        [Initializer]
        // ReSharper disable once UnusedMember.Local
        private void ImageInitializer(MessagePopUpImage image)
        {
            // The key is the runtime type, so a second image of the same type replaces the first.
            _images[image.GetType()] = image.gameObject;
        }
    }
}
