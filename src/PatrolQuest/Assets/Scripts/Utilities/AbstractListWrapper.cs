/*
 * An empty abstract base class marked serializable, with no members of its own.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Utilities
{
	[Serializable]
	public abstract class AbstractListWrapper
	{
	}
}
