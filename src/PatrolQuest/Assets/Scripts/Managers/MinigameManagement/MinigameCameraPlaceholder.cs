/*
 * Keeps the minigame camera anchor on the x axis, in edit mode too, and offers an editor menu
 * command that builds a child camera from a prefab camera's settings.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    [ExecuteInEditMode]
    public class MinigameCameraPlaceholder : MonoBehaviour
    {
        [SerializeField]
        private Camera _cameraPrefab;

        private void Update()
        {
            // Y and z are reset to 0 once their combined drift exceeds 0.001, while x is left
            // free.
            if (Math.Abs(transform.position.y) + Mathf.Abs(transform.position.z) > 0.001f)
            {
                transform.position = new Vector3(transform.position.x, 0, 0);
            }
        }

        [ContextMenu("Set Camera")]
        private void CloneCameraSettings()
        {
            // The new camera becomes a child at local zero, so it moves with the anchor.
            var camera = new GameObject("Minigame Camera").AddComponent<Camera>();
            camera.CopyFrom(this._cameraPrefab);
            camera.transform.SetParent(this.transform, true);
            camera.transform.localPosition = Vector3.zero;
        }
    }
}
