/*
 * Picks a random spline from a serialized set while avoiding the two most recently returned ones.
 * Each read of the property makes a new pick.
 */
using DRARITEC.Generic.Extensions;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using FluffyUnderware.Curvy;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Dance
{
	public class DanceCurvyContainer : MonoBehaviour
	{
		public CurvySpline GetRandomCurvySpline
		{
			get
			{
				CurvySpline item;
				if (this._lastCurvySpline.Count > 0)
				{
					// Every spline in the recent list is left out of the random choice.
					item = this.splines.Where((CurvySpline spline) => !this._lastCurvySpline.Exists((CurvySpline lastSpline) => lastSpline.Equals(spline))).RandomElement<CurvySpline>();
				}
				else
				{
					item = this.splines.RandomElement<CurvySpline>();
				}
				this._lastCurvySpline.Add(item);
				// Only the last two picks are kept: after picks A, B and C the list holds B and C.
				if (this._lastCurvySpline.Count > 2)
				{
					this._lastCurvySpline.RemoveAt(0);
				}
				return item;
			}
		}

		[SerializeField]
		private CurvySpline[] splines;

		private List<CurvySpline> _lastCurvySpline = new List<CurvySpline>();
	}
}
