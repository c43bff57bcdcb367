using UnityEngine;

namespace DRARITEC.Unity.ObjectPool
{
	/// <summary>
	/// Marks an instance that an IPoolManager hands out and takes back.
	/// </summary>
	public class PoolObject : MonoBehaviour
	{
	}
}
