/*
 * Runs the talk minigame, in which the player answers an NPC speech bubble by tapping the
 * character bubble whose icon has the same logic type. PrepareMinigame collects the bubbles and
 * icon pool and wires the loop. When the NPC bubble shows, GenerateBuble assigns one correct and
 * several wrong icons and the character bubbles animate in. A tap is checked, click handlers are
 * detached, and once the tapped bubble reports its check has ended, all bubbles hide. When the NPC
 * bubble finishes hiding, CheckVictory either finishes the game or starts the next round. The
 * count of remaining correct answers is the state shared across rounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Generic.Extensions;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using UniRx;
using UnityEngine;
using Random = System.Random;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Talk
{
    [MinigameType(MinigameTypes.Talk)]
    public class TalkMinigameController : AbstractMinigameController<TalkMinigameCharacterController>
    {
        /// <summary>
        /// Number of correct answers needed to finish; it is copied into _arguments during
        /// preparation and only correct taps decrement it.
        /// </summary>
        private const int Arguments = 3;
        private const float BubleColorAnimatonTime = 0.5f;
        /// <summary>
        /// Delay between successive character bubbles' show or hide animations; with three bubbles
        /// they start at 0, 0.3 and 0.6 seconds.
        /// </summary>
        private const float BubleAnimationTimeStep = 0.3f;

        private TalkBubleNpc _bubbleNpc;
        private TalkIcon[] _smilesPool;
        private TalkCharacterBuble[] _characterBubles;
        private List<GameObject> _generateSmiles = new List<GameObject>();
        /// <summary>
        /// The bubble holding the correct icon this round; it stays null until the first
        /// GenerateBuble, which ApplyHelp checks for.
        /// </summary>
        private TalkCharacterBuble _trueBuble;
        private TalkCharacterBuble _prevTrueBuble;
        private TalkObjectController _talkObjectController;

        private int _arguments;

        protected override IObservable<string> PrepareMinigame()
        {
            // Setup runs when the observable is subscribed, then emits one message and completes;
            // nothing needs cancelling, so an empty disposable is returned.
            return Observable.Create<string>(observer =>
            {
                _characterBubles = transform.GetComponentsInChildren<TalkCharacterBuble>();
                _bubbleNpc = transform.GetComponentInChildren<TalkBubleNpc>();
                //Take all smiles except BubleNPC
                _smilesPool = transform.GetComponentsInChildren<TalkIcon>().Where(icon => !icon.transform.parent.Equals(_bubbleNpc.transform)).ToArray();

                _talkObjectController = MinigameObject.transform.GetComponentInChildren<TalkObjectController>();

                Debug.Log(_smilesPool.Length);

                _arguments = Arguments;
                // Pool icons are kept inactive because they are handed to bubbles as
                // CurrentIconPrefab rather than shown themselves.
                foreach (var smile in _smilesPool)
                {
                    smile.gameObject.SetActive(false);
                }
                // First() makes the NPC bubble's show animation start once, on the first close of
                // the character selection window, which begins round one.
                UIManager.CloseCharacterSelectionWindow.First().Subscribe(_=>
                {
                    _bubbleNpc.PlayAnimationShow();
                }).AddTo(this);

                TutorialWindow.TapFinished.Subscribe(_ =>
                {
                    ApplyHelp();
                }).AddTo(this);

                

                // These two handlers drive the round loop: a shown NPC bubble generates and shows
                // the answer bubbles, and a hidden one runs the victory check.
                _bubbleNpc.OnBubleShow += PlayAnimationShow;
                _bubbleNpc.OnBubleHide += CheckVictory;

                observer.OnNext("Minigame prepared");
                observer.OnCompleted();
                return Disposable.Empty;
            });
        }

        private void PlayAnimationShow()
        {
            GenerateBuble();
            PlayCharacterAnimationBuble(true);
        }

        private void PlayAnimationHide()
        {
            PlayCharacterAnimationBuble(false);
            // Character bubbles hide first, and the 0.6 s delay gives their staggered hides time
            // to run before the NPC bubble hides; its hide event then calls CheckVictory.
            Observable.Timer(TimeSpan.FromSeconds(0.6f)).Subscribe(_ => { _bubbleNpc.PlayAnimationHide(); }).AddTo(gameObject);
        }

        private void PlayCharacterAnimationBuble(bool show)
        {
            float animationStep = 0;
            foreach (var characterBuble in _characterBubles)
            {
                // The copies give each timer closure its own bubble and delay, since animationStep
                // keeps growing through the loop.
                var characterBuble1 = characterBuble;
                var step = animationStep;
                Observable.Timer(TimeSpan.FromSeconds(step)).Subscribe(_ =>
                {
                    if(show)
                        characterBuble1.PlayAnimationShow();
                    else
                        characterBuble1.PlayAnimationHide();
                }).AddTo(gameObject);
                animationStep += BubleAnimationTimeStep;
            }
        }

        protected override void ApplyHelp()
        {
            base.ApplyHelp();

            if (_trueBuble != null)
            {
                // Points the quadruple-tap hint at the correct bubble's icon, shifted by (1, -1,
                // 0) in world units and projected to screen through the main camera.
                TutorialWindow.StartQuadrupleTapTutorial(Camera.main.WorldToScreenPoint(_trueBuble.IconPosition.transform.position + new Vector3(1, -1, 0)), false);
            }
            else
            {
                ResetHelp();
            }
        }
        private void CheckBuble(TalkCharacterBuble collider)
        {
            // The sprite change and help reset happen before the icon check, so a bubble with no
            // TalkIcon child still reacts but returns with click handlers attached, leaving the
            // round open.
            collider.SetTalkSprite();
            ResetHelp();
            var buble = collider.GetComponentInChildren<TalkIcon>();
            if (!buble)
                return;

            // Matching is by logic type against the NPC bubble's current icon, not by icon
            // identity.
            if (buble.LogicType == _bubbleNpc.CurrentIcon.LogicType)
            {
                OnCorrectBubleClick(collider);
            }
            else
            {
                OnWrongBubleClick(collider);
            }
        }

        private void ClearBubleClickAction()
        {
            foreach (var characterBuble in _characterBubles)
            {
                characterBuble.OnBubleDown -= CheckBuble;
            }
        }

        private void OnWrongBubleClick(TalkCharacterBuble colider)
        {
            // Detaching every bubble's click handler first allows only one answer per round, until
            // GenerateBuble attaches them again.
            ClearBubleClickAction();
            AudioManager.PlaySound("S0037");
            CharacterController.PlayOnAnswerAnimation(TalkMinigameCharacterController.AnswerAnimationTypes.OnWrongAnswer);
            // The round ends only when the tapped bubble raises OnEndCheckAction; OnEndCheck then
            // detaches itself and starts the hide sequence.
            colider.OnEndCheckAction += OnEndCheck;
            colider.SetTalkTrue(false);
        }

        private void OnEndCheck(TalkCharacterBuble buble)
        {
            buble.OnEndCheckAction -= OnEndCheck;
            PlayAnimationHide();
        }

        private void OnCorrectBubleClick(TalkCharacterBuble colider)
        {
            ClearBubleClickAction();
            if (_talkObjectController != null)
            {
                _talkObjectController.PlayAnimation();
            }
            CharacterController.PlayOnAnswerAnimation(TalkMinigameCharacterController.AnswerAnimationTypes.OnCorrectAnswer);
            AudioManager.PlaySound("S0006");
            AudioManager.PlaySound("S0018");
            colider.OnEndCheckAction += OnEndCheck;
            colider.SetTalkTrue(true);
            
            // Only correct answers count down; after a wrong one the round is replayed with a new
            // layout.
            _arguments--;
        }

        private void CheckVictory()
        {
            // Example: starting from 3, the third correct answer brings the count to 0, so the
            // following NPC bubble hide finishes the minigame.
            if (_arguments <= 0)
            {
                CharacterController.ChatacterPlayAnimationFinish();
                OnFinishReady();
            }
            else
            {
                _bubbleNpc.PlayAnimationShow();
            }
        }
        private void GenerateBuble()
        {

            foreach (var characterBuble in _characterBubles)
            {
                characterBuble.OnBubleDown += CheckBuble;
            }
            AudioManager.PlaySound("S0051");
            // Excluding the previous correct bubble means the correct position never repeats in
            // two consecutive rounds; in round one _prevTrueBuble is null, so every bubble is a
            // candidate.
            _trueBuble = _characterBubles.Where(curr => !curr.Equals(_prevTrueBuble)).ToList().RandomElement();
            _prevTrueBuble = _trueBuble;
            // The correct icon is any pool icon that shares the NPC icon's logic type, picked at
            // random.
            var trueSmile = _smilesPool.Where(smile => smile.LogicType == _bubbleNpc.CurrentIcon.LogicType).ToList().RandomElement();
            _trueBuble.CurrentIconPrefab = trueSmile.gameObject;

            //takl icons different while they can
            TalkIcon prevFalseSmile = null;
            // Wrong icons come from the pool minus every icon of the correct logic type, and each is
            // removed once used, so no two wrong bubbles share an icon.
            var avaliableSmiles = new List<TalkIcon>(_smilesPool.Where(smile => !smile.Equals(trueSmile) && !smile.Equals(prevFalseSmile) && smile.LogicType != trueSmile.LogicType));

            foreach (var characterBuble in _characterBubles)
            {
                // Every bubble other than the correct one draws its own wrong icon, so each round
                // uses as many non-matching icons as there are wrong bubbles.
                if (characterBuble != _trueBuble)
                {
                    prevFalseSmile = avaliableSmiles.RandomElement();
                    avaliableSmiles.Remove(prevFalseSmile);
                    characterBuble.CurrentIconPrefab = prevFalseSmile.gameObject;
                }
            }
        }
    }
}
