/*
 * Supplies pool preload data entries as an enumerable.
 */
using System.Collections.Generic;

namespace DRARITEC.Unity.ObjectPool
{
	public interface IPreloadDataSource
	{
		IEnumerable<PoolPreloadData> PoolPreloadData { get; }
	}
}
