using System;

namespace UnityDI
{
	/// <summary>
	/// Raised when a scene is left, so every cache of scene-bound objects forgets them.
	/// </summary>
	public static class SceneDependentCache
	{
		public static event Action ClearCacheNow;

		public static void Clear()
		{
			ClearCacheNow?.Invoke();
		}
	}
}
