using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Controllers
{
	/// <summary>
	/// Parallax scrolling of one location layer. Its settings are
	/// GlobalConfig.LocationsSettings[location ID][layer object name]: each frame the layer moves by
	/// Speed times Direction, scaled by SpeedFactor. A looping layer moves a child that has gone
	/// behind the camera and out of its view to the far end of the row.
	/// </summary>
	public class ScrollingScript : ExtendedSceneObject
	{
		[Dependency]
		public GlobalConfig GlobalConfig { private get; set; }

		private ScrollingScriptSettings _settings;
		private readonly List<Renderer> _loopedRenderers = new List<Renderer>();
		private bool _isMoving = true;

		public float SpeedFactor { private get; set; }

		/// <summary>
		/// The distance moved since the movement last started.
		/// </summary>
		public float MovementDistance { get; private set; }

		private void Start()
		{
			// The location object is named after its location ID (LocationFactory).
			LocationController location = GetComponentInParent<LocationController>();
			LocationSettings locationSettings = location != null ? GlobalConfig.LocationsSettings[location.name] : null;
			_settings = locationSettings != null ? locationSettings[name] : null;
			if (_settings == null)
			{
				Debug.LogWarning("[ScrollingScript::Start] No scrolling settings for layer " + name);
			}

			foreach (Transform child in transform)
			{
				Renderer childRenderer = child.GetComponent<Renderer>();
				if (childRenderer != null)
				{
					_loopedRenderers.Add(childRenderer);
				}
			}
		}

		private void Update()
		{
			if (_settings == null)
			{
				return;
			}

			Vector2 speed = _settings.Speed;
			Vector2 direction = _settings.Direction;
			Vector3 movement = new Vector3(speed.x * direction.x, speed.y * direction.y, 0f) * (SpeedFactor * Time.deltaTime);
			transform.position += movement;
			// The layer always scrolls; only its distance measure stops between StopMovement and StartMovement.
			if (_isMoving)
			{
				MovementDistance += movement.magnitude;
			}

			if (_settings.IsLinkedToCamera)
			{
				Camera.main.transform.position += movement;
			}

			if (_settings.IsLooping)
			{
				Loop(movement.x);
			}
		}

		private void Loop(float movementX)
		{
			if (movementX == 0f || _loopedRenderers.Count == 0)
			{
				return;
			}

			// Moving left, the leftmost child goes after the rightmost one; moving right, the reverse.
			float side = movementX < 0f ? 1f : -1f;
			Camera camera = Camera.main;
			List<Renderer> row = _loopedRenderers.OrderBy(item => side * item.transform.position.x).ToList();
			Renderer first = row[0];
			Renderer last = row[row.Count - 1];
			if (side * first.transform.position.x >= side * camera.transform.position.x || first.IsVisibleFrom(camera))
			{
				return;
			}

			Vector3 position = first.transform.position;
			position.x = last.transform.position.x + side * last.bounds.size.x;
			first.transform.position = position;
		}

		public void StartMovement()
		{
			_isMoving = true;
			MovementDistance = 0f;
		}

		public void StopMovement()
		{
			_isMoving = false;
		}

		public void SwitchVisibility(bool isVisible)
		{
			foreach (Renderer layerRenderer in GetComponentsInChildren<Renderer>())
			{
				layerRenderer.enabled = isVisible;
			}
		}
	}
}
