/*
 * Base class for scene canvases. It exposes their Canvas, CanvasGroup and CanvasScaler through a
 * Get helper that receives each backing field by reference, and it lets subclasses register
 * themselves with UIManager.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement
{
	public abstract class MainCanvas : SceneObject
	{
		private Canvas _canvas;

		private CanvasGroup _canvasGroup;

		private CanvasScaler _canvasScaler;

		public Canvas Canvas
		{
			get { return this.Get(ref _canvas); }
		}

		public CanvasGroup CanvasGroup
		{
			get { return this.Get(ref _canvasGroup); }
		}

		public CanvasScaler CanvasScaler
		{
			get { return this.Get(ref _canvasScaler); }
		}

		/// <summary>
		/// The registry key is TCanvas, the static type of the argument, so a subclass that passes
		/// this registers under its own class.
		/// </summary>
		protected void Register<TCanvas>(TCanvas mainCanvas, UIManager UImanager) where TCanvas: MainCanvas
		{
			UImanager.RegisterCanvas(mainCanvas);
		}
	}
}
