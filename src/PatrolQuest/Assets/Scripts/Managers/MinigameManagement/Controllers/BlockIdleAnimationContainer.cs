/*
 * Fires the BlockIdle trigger on every animator in the serialized list, so all of them react
 * together.
 */
using System.Collections.Generic;
using UnityEngine;


namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers
{
	public class BlockIdleAnimationContainer : MonoBehaviour
	{
		public void PlayBlockAnimation()
		{
			this._animators.ForEach(delegate(Animator x)
			{
				x.SetTrigger("BlockIdle");
			});
		}

		[SerializeField]
		private List<Animator> _animators;
	}
}
