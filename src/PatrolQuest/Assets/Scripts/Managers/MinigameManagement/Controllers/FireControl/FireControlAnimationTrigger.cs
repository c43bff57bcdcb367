using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl
{
	/// <summary>
	/// Its private methods are meant to be called by animation events. Each one throws if its event
	/// has no subscriber.
	/// </summary>
	public class FireControlAnimationTrigger : MonoBehaviour
	{
		public delegate void EndHaloTrigger();
		public delegate void StartHaloTrigger();
		/// <summary>
		/// Occurs when the trail animation starts.
		/// </summary>
		public event System.Action StartTrailAnimation;

		/// <summary>
		/// Occurs when the trail animation ends.
		/// </summary>
		public event System.Action EndTrailAnimation;

		public event EndHaloTrigger onEndHalo;

		public event StartHaloTrigger onStartHalo;
        

		void StartHalo()
		{
			onStartHalo();
		}

		void EndHalo()
		{
			onEndHalo();
		}

		/// <summary>
		/// Raises the start trail event.
		/// </summary>
		private void OnStartTrail()
		{
			StartTrailAnimation();
		}

		/// <summary>
		/// Raises the end trail event.
		/// </summary>
		private void OnEndTrail()
		{
			EndTrailAnimation();
		}
	}
}
