using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
    /// <summary>
    /// The attacher of non-UI objects such as characters: the object is parented keeping its
    /// prefab pose as its local pose under the parent.
    /// </summary>
    public class SimpleAttacher : SceneObjectDependant, IAttacher
    {
        public SimpleAttacher(ExtendedSceneObject sceneObject) : base(sceneObject)
        {
        }

        public void AttachTo(Transform parentTransform)
        {
            SceneObject.transform.SetParent(parentTransform, false);
        }
    }
}
