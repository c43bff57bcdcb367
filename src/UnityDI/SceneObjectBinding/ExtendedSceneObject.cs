/*
 * Scene component that has the static Builder inject its dependencies once, on Awake or on its
 * first reparenting, then calls OnInitialized. Builder must be set before any such object awakes.
 */
using UnityEngine;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers;

namespace UnityDI.SceneObjectBinding
{
	public class ExtendedSceneObject : MonoBehaviour
	{
		public static ISceneObjectBuilder Builder
		{
			set;
			get;
		}

		
		private bool _initialized;

		public virtual void Awake()
		{
			Initialize();
		}

		private void OnTransformParentChanged()
		{
			Initialize();
		}


		public void Initialize()
		{
			if (!_initialized)
			{
				 Builder.BuildUpSceneObject(this);
				OnInitialized();
				_initialized = true;
			}
		}

		protected virtual void OnInitialized()
		{}
	}
}
