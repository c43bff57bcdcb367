/*
 * Declares a banner view that is shown with a texture, can be hidden, and raises click events.
 */
using System;
using UnityEngine;

namespace NormeNo
{
	public interface IBannerView
	{
		event Action BannerClicked;
		event Action CloseClicked;

		void Show( Texture2D texture );
		void Hide();
	}
}
