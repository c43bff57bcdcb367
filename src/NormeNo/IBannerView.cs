/*
 * Contract for the visual banner: show a texture, hide, and report clicks on the banner and on
 * close.
 */
using System;
using UnityEngine;

namespace NormeNo
{
    public interface IBannerView
    {
        void Show(Texture texture);

        void Hide();

        event Action BannerClicked;

        event Action CloseClicked;
    }
}
