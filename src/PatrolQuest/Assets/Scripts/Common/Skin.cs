using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
    /// <summary>
    /// Applies a skin material (from Characters/Skins/&lt;type&gt;) to the character's skinned meshes.
    /// </summary>
    public class Skin : SceneObjectDependant, ISkin
    {
        public Skin(ExtendedSceneObject sceneObject) : base(sceneObject)
        {
        }

        public string Name => SceneObject.name;

        public void SetSkin(Material material)
        {
            foreach (SkinnedMeshRenderer meshRenderer in SceneObject.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                meshRenderer.material = material;
            }
        }
    }
}
