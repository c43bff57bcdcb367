/*
 * Handles a device stage where fire is blown out. Init loads the fire effects into the colliders'
 * container and shows them. PlayFinishAnimation hides and discards them, then reports completion
 * at once without waiting for any animation.
 */
using System;
using DRARITEC.Generic.Monads;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.ResourceManagement;
using UniRx;
using UnityDI;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Wind
{
    public class DeviceWindMinigameInformer : WindMinigameInformer
    {
        [SerializeField] FireControlColliders _fireControlColliders;

        /// <summary>
        /// Must be injected before Init, which uses it to load the fire effect resource.
        /// </summary>
        [Dependency] public IResourceManager ResourceManager { protected get; set; }

        public override void Init() {
            _fireControlColliders.LoadEffectContainer(ResourceManager, "Minigames/Common/Fire");

            _fireControlColliders
                .Effects.Values.ForEach(x => x.SetActive(true));

            // base.Init runs last; it creates fresh subjects and hides the shot effect.
            base.Init();
        }

        public override void PlayFinishAnimation() {
            _fireControlColliders.Effects.Values.ForEach(x => x.SetActive(false));
            _fireControlColliders.ClearInstanceEffects();
            _animationFinishedSubject.OnNext(Unit.Default);
            _animationFinishedSubject.OnCompleted();
        }
    }
}
