using System;
using System.Collections.Generic;
using DRARITEC.Generic.Monads;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.ResourceManagement;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl
{
    /// <summary>
    /// Fire control colliders script.
    /// </summary>
    public class FireControlColliders : MonoBehaviour
    {
        /// <summary>
        /// The identifier contains a Cyrillic letter; text search with a Latin spelling will not
        /// find it.
        /// </summary>
        [SerializeField] private bool ifСhokeFire;

        /// <summary>
        /// On touch object event.
        /// </summary>
        public Action<ColliderProxy> OnClickElement;

        /// <summary>
        /// Maps each collider to its first child, the fire effect. Colliders with no children are
        /// left out, so they never raise OnClickElement.
        /// </summary>
        private readonly Dictionary<ColliderProxy, GameObject> effects = new Dictionary<ColliderProxy, GameObject>();
        private List<GameObject> _effectInstance = new List<GameObject>();
        private List<Animator> _effectAnimators = new List<Animator>();

        /// <summary>
        /// If we need to play a effect to choke fire.
        /// </summary>
        /// <value><c>true</c> true if if play choke effect; otherwise, <c>false</c>.</value>
        public bool IfСhokeFire
        {
            get { return ifСhokeFire; }
        }

        /// <summary>
        /// Gets the effect for each collider.
        /// </summary>
        /// <value>The effects.</value>
        public Dictionary<ColliderProxy, GameObject> Effects
        {
            get { return effects; }
        }

        /// <summary>
        /// Plays the choke fire effect.
        /// </summary>
        public void ChokeFireFX()
        {
            // Only covers instances made by LoadEffectContainer, and only if their prefab has an
            // Animator.
            this._effectAnimators.ForEach(x => x.SetTrigger("End"));
        }

        /// <summary>
        /// Destroys the instantiated effects.
        /// </summary>
        public void ClearInstanceEffects()
        {
            // The list is filled through an async callback, so a load that finishes after this
            // call puts new instances back.
            foreach (var sample in this._effectInstance)
            {
                Destroy(sample.gameObject);
            }

            this._effectInstance.Clear();
            this._effectAnimators.Clear();
        }

        /// <summary>
        /// Loads the effect containers.
        /// </summary>
        public void LoadEffectContainer(IResourceManager resourceManager, string prefabPart)
        {
            // Adds one instance of the prefab under every effect object. Calling this twice
            // without ClearInstanceEffects makes duplicates.
            resourceManager.LoadResourceAsync<GameObject>(prefabPart)
                .Subscribe(prefab =>
                {
                    if (prefab)
                    {
                        foreach (var effect in effects.Values)
                        {
                            var sample = Instantiate(prefab);
                            sample.transform.SetParent(effect.transform);
                            sample.transform.localScale = Vector3.one;
                            sample.transform.localPosition = Vector3.zero;

                            this._effectInstance.Add(sample);
                            this._effectAnimators.Add(sample.GetComponentInChildren<Animator>());
                        }
                    }
                    else
                    {
                        Debug.LogError("Fire effect prefab not found!");
                    }
                })
                .AddTo(this);
        }

        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            var colliders = transform.GetComponentsInChildren<ColliderProxy>();
            foreach (var currentCollider in colliders)
            {
                if (currentCollider.transform.childCount <= 0)
                    continue;

                currentCollider.OnMouseDownAction += () => { ResolveEffect(currentCollider); };
                effects[currentCollider] = currentCollider.transform.GetChild(0).gameObject;
            }
        }

        /// <summary>
        /// Raises the enable event.
        /// </summary>
        private void OnEnable()
        {
            // The effects start hidden every time the object is enabled; showing them is done
            // outside this class.
            HideAllFireEffects();
        }

        /// <summary>
        /// Hides all fire effects.
        /// </summary>
        private void HideAllFireEffects()
        {
            foreach (var effect in effects.Values)
            {
                effect.SetActive(false);
            }
        }

        /// <summary>
        /// Resolves the effect.
        /// </summary>
        /// <param name="collider">Collider.</param>
        private void ResolveEffect(ColliderProxy collider)
        {
            if (OnClickElement != null)
            {
                OnClickElement(collider);
            }
        }
    }
}
