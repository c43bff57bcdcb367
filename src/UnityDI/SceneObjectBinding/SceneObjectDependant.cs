namespace UnityDI.SceneObjectBinding
{
	/// <summary>
	/// Base of the objects that a scene-object type registration builds around the scene object
	/// they are injected into.
	/// </summary>
	public abstract class SceneObjectDependant
	{
		protected SceneObjectDependant(ExtendedSceneObject sceneObject)
		{
			SceneObject = sceneObject;
		}

		protected ExtendedSceneObject SceneObject { get; private set; }
	}
}
