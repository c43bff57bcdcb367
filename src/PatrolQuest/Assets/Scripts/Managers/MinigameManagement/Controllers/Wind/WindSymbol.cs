/*
 * Works as a tap-to-fill gauge that stamps each tap with its time. Each frame the fill rises while
 * more than two taps fall within the last second, and drains while there are none. The fill is
 * split into three stages, and each passed stage becomes a floor it can no longer drain below.
 * Every change goes to FillAmountObservable; reaching 1 completes that stream, stops tap handling
 * and fades the sprites out.
 */
using System.Collections.Generic;
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Wind
{
    public class WindSymbol : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField] Image _progressSprite;
        [SerializeField] Image _backSprite;

        float _fillSpeed;
        float _eraseSpeed;
        int _stagesCount = 3;
        int _stagesPassed;
        float _currentFillValue;
        float _singleStageAmount;

        /// <summary>
        /// Holds the times of recent taps. It is set to null once the gauge is full, which turns
        /// off tap recording and Update.
        /// </summary>
        List<float> _tapTimes = new List<float>();
        public IObservable<float> FillAmountObservable => _fillAmountSubject;
        readonly Subject<float> _fillAmountSubject = new Subject<float>();

        public IObservable<Unit> PointerDownObservable => _pointerDownSubject;
        readonly Subject<Unit> _pointerDownSubject = new Subject<Unit>();


        /// <summary>
        /// Speeds are fill units per second. The progress colour follows the character type, with
        /// both variants sharing one colour; any type not listed stays black.
        /// </summary>
        public void Init(GlobalConfig config, CharacterTypes characterType)
        {
            _singleStageAmount = 1f / _stagesCount;
            _fillSpeed = config.WindMinigameFillSpeed;
            _eraseSpeed = config.WindMinigameEraseSpeed;

            Color spriteColor = Color.black;
            switch (characterType)
            {
                case CharacterTypes.Alyonka:
                case CharacterTypes.AlyonkaFairy:
                    spriteColor = config.AlyonkaColor;
                    break;
                case CharacterTypes.Sneshka:
                case CharacterTypes.SneshkaFairy:
                    spriteColor = config.SneshkaColor;
                    break;
                case CharacterTypes.Masha:
                case CharacterTypes.MashaFairy:
                    spriteColor = config.MashaColor;
                    break;
                case CharacterTypes.Varya:
                case CharacterTypes.VaryaFairy:
                    spriteColor = config.VaryaColor;
                    break;
            }
            _progressSprite.color = spriteColor;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_tapTimes == null)
            {
                return;
            }

            _tapTimes.Add(Time.time);
            _pointerDownSubject.OnNext(Unit.Default);
        }

        void Update()
        {
            if (_tapTimes == null)
            {
                return;
            }

            // With no recent taps the fill drains. With one or two taps the value is left as it
            // is; only three or more recent taps make it rise.
            if (_tapTimes.Count == 0)
            {
                FillSprite(_currentFillValue - (_eraseSpeed * Time.deltaTime));
            }

            else
            {
                if (_tapTimes.Count > 2)
                {
                    FillSprite(_currentFillValue + (_fillSpeed * Time.deltaTime));
                }

                ManageTapTimes();

            }
        }

        void ManageTapTimes()
        {
            if (_tapTimes == null)
            {
                return;
            }

            // Drops taps at least one second old. The i-- keeps the index on the element that
            // moved into the removed slot.
            for (int i = 0; i < _tapTimes.Count; i++)
            {
                var tapTime = _tapTimes[i];
                if (Time.time - tapTime < 1)
                {
                    continue;
                }

                _tapTimes.Remove(tapTime);
                i--;
            }
        }

        void FillSprite(float newAmount)
        {
            _currentFillValue = newAmount;

            // Sets a floor at the passed stage: with stages of 1/3 and one stage passed, draining
            // stops at 0.333; with none passed it stops at 0.
            if (_currentFillValue < (_singleStageAmount * _stagesPassed))
            {
                _currentFillValue = _singleStageAmount * _stagesPassed;
            }

            // Crossing the next boundary, for example reaching 0.34 after 0.33, raises the floor
            // for later drains.
            if (_currentFillValue > (_singleStageAmount * (_stagesPassed + 1)))
            {
                _stagesPassed++;
            }

            _progressSprite.fillAmount = _currentFillValue;
            // Image.fillAmount is clamped to 0..1, so the first value sent is the clamped one and
            // the second is the raw one.
            _fillAmountSubject.OnNext(_progressSprite.fillAmount);
            _fillAmountSubject.OnNext(_currentFillValue);

            if (_progressSprite.fillAmount < 1)
            {
                return;
            }

            // Completing the stream starts the controller's finish; nulling the list stops every
            // later fill change.
            _fillAmountSubject.OnCompleted();
            _tapTimes.Clear();
            _tapTimes = null;

            // Fades the alpha of both sprites to 0 over 2 s.
            DOTween.To(() => _backSprite.color.a,
                value => {
                    _backSprite.color = 
                        new Color(_backSprite.color.r, _backSprite.color.g, _backSprite.color.b, value);
                    _progressSprite.color = 
                        new Color(_progressSprite.color.r, _progressSprite.color.g, _progressSprite.color.b, value);
                },
                0,
                2f);
        }
    }
}
