// Stand-in for UniRx.Triggers: renderer visibility and animator state-enter events as observables.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> OnBecameVisibleAsObservable(this Component component) =>
            VisibilityTrigger.Of(component.gameObject).Visible;

        public static IObservable<Unit> OnBecameInvisibleAsObservable(this Component component) =>
            VisibilityTrigger.Of(component.gameObject).Invisible;
    }

    internal sealed class VisibilityTrigger : MonoBehaviour
    {
        private readonly Subject<Unit> _visible = new Subject<Unit>();
        private readonly Subject<Unit> _invisible = new Subject<Unit>();

        public IObservable<Unit> Visible => _visible;
        public IObservable<Unit> Invisible => _invisible;

        public static VisibilityTrigger Of(GameObject gameObject)
        {
            var trigger = gameObject.GetComponent<VisibilityTrigger>();
            return trigger ? trigger : gameObject.AddComponent<VisibilityTrigger>();
        }

        private void OnBecameVisible() => _visible.OnNext(Unit.Default);
        private void OnBecameInvisible() => _invisible.OnNext(Unit.Default);

        private void OnDestroy()
        {
            _visible.OnCompleted();
            _invisible.OnCompleted();
        }
    }

    public class ObservableStateMachineTrigger : StateMachineBehaviour
    {
        private readonly Subject<OnStateInfo> _stateEnter = new Subject<OnStateInfo>();

        /// <summary>
        /// Only the state info is kept and the animator and layer index are dropped, whereas
        /// UniRx's OnStateInfo also carries Animator and LayerIndex.
        /// </summary>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) =>
            _stateEnter.OnNext(new OnStateInfo(stateInfo));

        public IObservable<OnStateInfo> OnStateEnterAsObservable() => _stateEnter;

        public class OnStateInfo
        {
            public OnStateInfo(AnimatorStateInfo stateInfo)
            {
                StateInfo = stateInfo;
            }

            public AnimatorStateInfo StateInfo { get; }
        }
    }
}
