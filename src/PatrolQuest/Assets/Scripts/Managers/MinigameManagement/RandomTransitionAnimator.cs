/*
 * Drives an Animator through random transitions. StartTransition sets the "RandomTransition"
 * integer parameter to a random index. It then keeps re-picking one after a random 2 to 5 second
 * delay, until the animator is disabled or becomes invalid.
 */
using System;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    public class RandomTransitionAnimator : MonoBehaviour
    {
        private const float MinRandomBound = 2f;
        private const float MaxRandomBound = 5f;

        [SerializeField]
        private string _nameValue = "RandomTransition";

        [SerializeField]
        private int _transitionCount = 3;

        private Animator _animator;
        private IDisposable _timer;

        /// <summary>
        /// Caches the Animator from this GameObject; StartTransition does nothing if it is missing.
        /// </summary>
        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        public void StartTransition()
        {
            if (_animator != null)
            {
                SetRandomAnimation();
            }
        }

        private void SetRandomAnimation()
        {
            if (IsAnimatorValid(_animator))
            {
                GotoRandomState();

                // The delay is re-drawn on each repeat. Repetition stops when the animator's
                // component is disabled, or when TakeWhile sees an invalid animator.
                CreateRandomTimer()
                    .RepeatUntilDisable(_animator)
                    .TakeWhile(_ => IsAnimatorValid(_animator))
                    .Subscribe(_ => GotoRandomState());
            }
        }

        /// <summary>
        /// Logs and returns false if the animator is destroyed, has no controller, or is not
        /// initialized.
        /// </summary>
        private bool IsAnimatorValid(Animator animator)
        {
            if (!animator)
            {
                Debug.LogError("Animator reference is missing");
                return false;
            }

            if (!animator.runtimeAnimatorController)
            {
                Debug.LogError("Runtime animator controller reference is missing");
                return false;
            }

            if (!animator.isInitialized)
            {
                Debug.LogError("Animator not initialized");
                return false;
            }

            return true;
        }

        private void GotoRandomState()
        {
            // Integer Random.Range excludes its upper bound, so with 3 transitions the index is 0,
            // 1 or 2.
            var transitionIndex = UnityEngine.Random.Range(0, _transitionCount);
            _animator.SetInteger("RandomTransition", transitionIndex);
        }

        private IObservable<long> CreateRandomTimer()
        {
            // The delay is picked inside the subscribe function, not once, so each resubscription
            // from RepeatUntilDisable waits a new time between 2 and 5 seconds.
            return Observable.Create<long>(observer =>
            {
                var randomTime = UnityEngine.Random.Range(MinRandomBound, MaxRandomBound);
                var timer = Observable.Timer(TimeSpan.FromSeconds(randomTime)).Subscribe(observer);
                return Disposable.Create(() =>
                {
                    timer.Dispose();
                });
            });
        }
    }
}
