/*
 * Reparents the scene object's RectTransform under a given transform and resets its local
 * rotation, scale and anchored position, so it sits unrotated at unit scale on the parent's
 * anchor.
 */
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
    public class UIAttacher : SceneObjectDependant, IAttacher
    {
        public UIAttacher(ExtendedSceneObject sceneObject) : base(sceneObject)
        {
        }

        public void AttachTo(Transform parentTransform)
        {
            RectTransform rectTransform = SceneObject.GetComponent<RectTransform>();

            // Passing false keeps local values as they are rather than adjusting them to preserve
            // the world position, so the resets below apply directly.
            rectTransform.SetParent(parentTransform, false);
            rectTransform.localRotation = Quaternion.identity;
            rectTransform.localScale = Vector3.one;
            rectTransform.anchoredPosition = Vector2.zero;
        }
    }
}
