/*
 * Shows one reusable message popup in several layouts and reports the user's choice as an
 * observable. Initializer methods register each child block by its runtime type, collect the text
 * setters of the image and message blocks, and merge every button block's result into
 * _popUpResult. OnComponentsInitialized then adds the back-button Cancel stream and a step that
 * closes the window. Each As… method activates the blocks for its layout, writes the message to
 * whichever active blocks accept text, and returns PopUpResult, which yields the first answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Images;
using UniRx;
using UnityEngine;
using UnityUi.Localization;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message
{
    [WindowType(SceneTypes.MainMenu)]
    [CanvasType(typeof(MainOverlayCanvas), true)]
    public class MessagePopUp : AbstractPopUp
    {
        private ImageBlock _imageBlock;
        /// <summary>
        /// Holds the GameObject of each registered block, keyed by runtime type; ShowBlocks and
        /// SetMessageText read it.
        /// </summary>
        private readonly Dictionary<Type, GameObject> _registeredBlocks = new Dictionary<Type, GameObject>();
        /// <summary>
        /// Holds text setters for the block types that display a message; only the image and
        /// message block initializers add entries.
        /// </summary>
        private readonly Dictionary<Type, Action<string>> _setMessageTextActions = new Dictionary<Type, Action<string>>();
        private readonly Subject<MessagePopUpResult> _popUpResultSubject = new Subject<MessagePopUpResult>();
        /// <summary>
        /// Starts empty so that the initializers can merge into it; Empty completes at once and
        /// adds no values.
        /// </summary>
        private IObservable<MessagePopUpResult> _popUpResult = Observable.Empty<MessagePopUpResult>();
        /// <summary>
        /// Every image type that AsImageBlockPopUp accepts needs an entry here; any other type
        /// throws KeyNotFoundException on lookup.
        /// </summary>
        private readonly Dictionary<Type, string> _imagePopUpLocalizationKeys = new Dictionary<Type, string>
        {
            {typeof(NoConnectionImage), string.Empty},
            {typeof(NoDownloadsImage),  string.Empty},
            {typeof(NoSpaceImage),      string.Empty},
            {typeof(NoWiFiImage),       string.Empty}
        };

        public override PopUpBackground PopUpBackground
        {
            set
            {
                // OnBackgroudBackButtonClicked is limited by First, so only the first background
                // back click reaches this handler.
                value.OnBackgroudBackButtonClicked.Subscribe(OcBackButtonClicked);
            }
        }

        public override MainMenuUIController MainMenuUIController
        {
            set
            {
                base.MainMenuUIController = value;
                // Shows the main menu back button, hides both buy buttons and lets the menu's back
                // click cancel the popup.
                value.SetButtonsVisibility(true, typeof(MainMenuBackButtonController));
                value.SetButtonsVisibility(false, typeof(MainMenuBuyButtonController));
                value.SetButtonsVisibility(false, typeof(MainMenuBuyAllController));
                value.OnBackButtonClick.Subscribe(OcBackButtonClicked);
            }
        }

        /// <summary>
        /// First ends each subscription after one answer, and the Do added in
        /// OnComponentsInitialized closes the window as that answer passes.
        /// </summary>
        public IObservable<MessagePopUpResult> PopUpResult { get { return _popUpResult.First(); } }

        private void OnDestroy()
        {
            _popUpResultSubject.Dispose();
        }

        public override void OnComponentsInitialized()
        {
            // Must run after the button block initializers, because results merged into
            // _popUpResult later would skip this Do and would not close the window.
            _popUpResult = _popUpResult.Merge(_popUpResultSubject)
                .Do(_ => UIManager.CloseWindow(this));
        }

        private void OcBackButtonClicked(ButtonClickController controller)
        {
            // Completing the subject makes later back clicks ignored, so Cancel is sent only once.
            _popUpResultSubject.OnNext(MessagePopUpResult.Cancel);
            _popUpResultSubject.OnCompleted();
        }

        public IObservable<MessagePopUpResult> AsYesNoMessagePopUp(string message)
        {
            // Example: with a message m, the YesNoButtonBlock and MessageBlock objects are
            // activated and the rest hidden, and only MessageBlock receives m, since ImageBlock is
            // now inactive.
            return AsMessagePopUp<YesNoButtonBlock>(message);
        }

        public IObservable<MessagePopUpResult> AsYesMessagePopUp(string message)
        {
            return AsMessagePopUp<YesButtonBlock>(message);
        }

        public IObservable<MessagePopUpResult> AsNoConnectionMessagePopUp()
        {
            return AsLocalizedYesMessagePopUp("SHOP_FAIL");
        }

        public IObservable<MessagePopUpResult> AsNoDownloadsMessagePopUp()
        {
            return AsLocalizedYesMessagePopUp(string.Empty);
        }

        public IObservable<MessagePopUpResult> AsNoSpaceMessagePopUp()
        {
            return AsLocalizedYesMessagePopUp(string.Empty);
        }

        public IObservable<MessagePopUpResult> AsNoWiFiMessagePopUp()
        {
            return AsLocalizedYesMessagePopUp(string.Empty);
        }

        public IObservable<MessagePopUpResult> AsNoConnectionImagePopUp()
        {
            return AsImageBlockPopUp<NoConnectionImage>();
        }

        public IObservable<MessagePopUpResult> AsNoDownloadsImagePopUp()
        {
            return AsImageBlockPopUp<NoDownloadsImage>();
        }

        public IObservable<MessagePopUpResult> AsNoSpaceImagePopUp()
        {
            return AsImageBlockPopUp<NoSpaceImage>();
        }

        public IObservable<MessagePopUpResult> AsNoWiFiImagePopUp()
        {
            return AsImageBlockPopUp<NoWiFiImage>();
        }

        private IObservable<MessagePopUpResult> AsImageBlockPopUp<TImage>() where TImage : MessagePopUpImage
        {
            ShowBlocks(typeof(YesButtonBlock), typeof(ImageBlock));
            // _imageBlock is set only by ImageBlockInitializer; without it, this call throws
            // NullReferenceException.
            _imageBlock.ShowImage<TImage>();

            var localizationKey = _imagePopUpLocalizationKeys[typeof(TImage)];
            SetMessageText(Localization.Get(localizationKey));

            return PopUpResult;
        }

        private IObservable<MessagePopUpResult> AsLocalizedYesMessagePopUp(string localizationKey)
        {
            var message = Localization.Get(localizationKey);

            return AsYesMessagePopUp(message);
        }
        
        private IObservable<MessagePopUpResult> AsMessagePopUp<TButtonBlock>(string message) where TButtonBlock : ButtonBlock
        {
            // The button block type must match the registered runtime type exactly; YesButtonBlock
            // does not select a YesNoButtonBlock object.
            ShowBlocks(typeof(TButtonBlock), typeof(MessageBlock));
            SetMessageText(message);

            return PopUpResult;
        }

        [Initializer]
        // ReSharper disable once UnusedMember.Local
        private void ButtonBlockInitializer(ButtonBlock block)
        {
            RegisterBlock(block);

            // Each button block's result joins the shared stream.
            _popUpResult = block.PopupResult.Merge(_popUpResult);
        }

        [Initializer]
        // ReSharper disable once UnusedMember.Local
        private void ImageBlockInitializer(ImageBlock block)
        {
            _imageBlock = block;
            
            RegisterBlock(block);
            RegisterSetMessageTextAction(block.GetType(), block.SetMessageText);
        }

        [Initializer]
        // ReSharper disable once UnusedMember.Local
        private void TextBlockInitializer(MessageBlock block)
        {
            RegisterBlock(block);
            RegisterSetMessageTextAction(block.GetType(), block.SetMessageText);
        }

        private void RegisterBlock(Component block)
        {
            _registeredBlocks[block.GetType()] = block.gameObject;
        }
        
        private void RegisterSetMessageTextAction(Type blockType, Action<string> setMessageTextAction)
        {
            _setMessageTextActions[blockType] = setMessageTextAction;
        }

        private void ShowBlocks(params Type[] blockTypes)
        {
            foreach (var blockType in _registeredBlocks.Keys)
            {
                // Blocks that are not listed are deactivated, so no block from a previous layout
                // stays visible.
                _registeredBlocks[blockType].SetActive(blockTypes.Contains(blockType));
            }
        }

        private void SetMessageText(string message)
        {
            // activeInHierarchy also requires active parents, so nothing receives text while the
            // popup object itself is inactive.
            var enabledBlocks = _registeredBlocks.Keys.Where(blockType => _registeredBlocks[blockType].activeInHierarchy);  
            // Only blocks that are both active and have a text setter get the message.
            var messageReceivers = _setMessageTextActions.Keys.Intersect(enabledBlocks);

            foreach (var messageReceiver in messageReceivers)
            {
                _setMessageTextActions[messageReceiver](message);
            }
        }
    }
}
