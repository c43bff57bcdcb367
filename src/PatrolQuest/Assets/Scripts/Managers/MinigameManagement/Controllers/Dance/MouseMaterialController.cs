/*
 * Gives each instance a copy of the mesh material with a texture picked at random from the
 * serialized list, and can later switch that texture to a stone one.
 */
using DRARITEC.Generic.Extensions;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Dance
{
	public class MouseMaterialController : MonoBehaviour
	{
		[SerializeField] private SkinnedMeshRenderer mesh;
		[SerializeField] private Texture[] textures;
		[SerializeField] private Texture stone;
        									
		private void Start()
		{
			var newMaterial = new Material(mesh.material);
			newMaterial.mainTexture = textures.RandomElement(); 
										
			mesh.material = newMaterial;
		}

		/// <summary>
		/// Changes the texture on the renderer's current material, which after Start is the copy
		/// made there.
		/// </summary>
		public void SetStone()
		{
			mesh.material.mainTexture = stone;
		}
	}
}
