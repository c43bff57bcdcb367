/*
 * Picks one of the serialized confusion effect objects at Start, hides all of them, and then lets
 * callers show or hide only the picked one.
 */
using System;
using DRARITEC.Generic.Extensions;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Dance
{
	public class RandomFxConfusion : MonoBehaviour
	{
		[SerializeField] private GameObject[] confussionFx;
		private GameObject currenConfussion;
        									
		private void Start()
		{
			if (confussionFx.Length == 0)
			{
				Debug.LogError("confussionFx not found");
				return;
			}

			// The pick happens before the loop, so the picked object is hidden too and stays
			// hidden until ShowCurrenConfusion(true) is called.
			currenConfussion = confussionFx.RandomElement();

			foreach (var go in confussionFx)
			{
				go.SetActive(false);
			}
		}
		
		public void ShowCurrenConfusion(bool show)
		{
			// This stays null if the array was empty at Start, and calls then only log an error.
			if (currenConfussion == null)
			{
				Debug.LogError("confussionFx not found");
				return;
			}

			currenConfussion.gameObject.SetActive(show);
		}

		void DeactivateConfussion()
		{
			ShowCurrenConfusion(false);
		}
	}
}
