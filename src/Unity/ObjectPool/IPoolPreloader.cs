/*
 * Preloads a pool synchronously through one parameterless method.
 */
namespace DRARITEC.Unity.ObjectPool
{
	public interface IPoolPreloader
	{
		void Preload();
	}
}
