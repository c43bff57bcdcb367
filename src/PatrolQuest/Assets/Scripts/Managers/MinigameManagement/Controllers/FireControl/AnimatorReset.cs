using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl
{
	public class AnimatorReset : MonoBehaviour
	{
		private const string defaultStateName = "DefaultState";
		private Animator _animator;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake()
		{
			_animator = GetComponent<Animator>();
		}

		/// <summary>
		/// Raises the enable event.
		/// </summary>
		private void OnEnable()
		{
			if (_animator == null)
				return;
			
			this._animator.Play(defaultStateName);
		}
	}
}
