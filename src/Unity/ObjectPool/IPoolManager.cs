/*
 * Declares an object pool of originals. Pop returns a PoolObject for an original, and Push gives
 * back either a GameObject or a PoolObject. Clear empties the pool, and stacks can be preloaded
 * either synchronously or through an enumerator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.Unity.ObjectPool
{
	public interface IPoolManager
	{
		/// <summary>
		/// Only this overload sets local position and parent; parent defaults to null and activate
		/// defaults to true.
		/// </summary>
		PoolObject Pop(GameObject original, Vector3 localPosition, Transform parent = null, bool activate = true);
		PoolObject Pop(GameObject original);
		PoolObject Pop(GameObject original, bool activate);
		void Push(GameObject gameObject, bool moveToHeap = true, bool moveToScrapyardLocation = false);
		void Push(PoolObject poolObject, bool moveToHeap = true, bool moveToScrapyardLocation = false);
		void Clear(bool destroyObjectsInHeap = false);
		bool IsObjectRegistered(GameObject original);
		void PreloadStacks(
			IEnumerable<PoolPreloadData> preloadData,
			bool moveToHeap = true,
			bool addDontDestroyOnLoad = false,
			bool moveToScrapyardLocation = false);

		IEnumerator PreloadStacksAsync(
			IEnumerable<PoolPreloadData> preloadData,
			bool moveToHeap = true,
			bool addDontDestroyOnLoad = false,
			bool moveToScrapyardLocation = false);
	}
}
