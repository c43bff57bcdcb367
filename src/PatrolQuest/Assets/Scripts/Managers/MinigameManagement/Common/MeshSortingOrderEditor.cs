/*
 * On Start, gives every Renderer on this object and its children the configured sorting layer and
 * order, so they draw together on that layer.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Common
{
    public class MeshSortingOrderEditor : MonoBehaviour
    {
        [SerializeField]
        private string _layerName = "Near";
        [SerializeField]
        private int _sortingOrder = 1;

        public void Start()
        {
            // Without includeInactive, renderers on children that are inactive at Start are not
            // returned and keep their settings.
            var particleSystemRenderers = GetComponentsInChildren<Renderer>();
            Array.ForEach(particleSystemRenderers, (x) =>
            {
                x.sortingLayerName = _layerName;
                x.sortingOrder = _sortingOrder;
            });
        }
    }
}
