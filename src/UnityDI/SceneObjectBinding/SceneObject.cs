using UnityEngine;

namespace UnityDI.SceneObjectBinding
{
	/// <summary>
	/// A scene component whose [Dependency] properties are filled from the builder created last
	/// when it wakes.
	/// </summary>
	public class SceneObject : MonoBehaviour
	{
		internal static SceneObjectBuilder Builder { get; set; }

		private void Awake()
		{
			Builder.BuildUp(this);
		}
	}
}
