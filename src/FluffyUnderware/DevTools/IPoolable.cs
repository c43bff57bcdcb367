/*
 * Declares two callbacks, OnBeforePush and OnAfterPop, for pooled objects to implement.
 */
using UnityEngine;

namespace FluffyUnderware.DevTools
{
	public interface IPoolable
	{
		void OnBeforePush();
		void OnAfterPop();
	}
}
