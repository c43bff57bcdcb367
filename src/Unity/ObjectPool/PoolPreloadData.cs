using System;

namespace DRARITEC.Unity.ObjectPool
{
	/// <summary>
	/// One entry of a pool preload list.
	/// </summary>
	[Serializable]
	public class PoolPreloadData
	{
	}
}
