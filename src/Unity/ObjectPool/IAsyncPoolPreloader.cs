/*
 * Preloads a pool through an IEnumerator, in the form Unity coroutines use.
 */
using System.Collections;

namespace DRARITEC.Unity.ObjectPool
{
	public interface IAsyncPoolPreloader
	{
		IEnumerator Preload();
	}
}
