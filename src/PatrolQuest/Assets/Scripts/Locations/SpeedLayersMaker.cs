/*
 * Exposes a Create Speed Layers entry in this component's Inspector context menu, which invokes
 * CreateSpeedLayers.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Locations
{
	public class SpeedLayersMaker : MonoBehaviour
	{
		[ContextMenu("Create Speed Layers")]
		public void CreateSpeedLayers()
		{
		}
	}
}
