/*
 * Fills a scene object's dependencies and resolves registered objects, optionally by name.
 */
namespace UnityDI.SceneObjectBinding
{
	public interface ISceneObjectBuilder
	{
		void BuildUpSceneObject(ExtendedSceneObject sceneObject);

		T Resolve<T>(string name = null);
	}
}
