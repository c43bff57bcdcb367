using System;
using UnityEngine;
using UnityEngine.UI;

namespace NormeNo
{
    /// <summary>
    /// The banner's view on the banner prefab: the picture, a tap on it and its close button.
    /// </summary>
    public class BannerView : MonoBehaviour, IBannerView
    {
        [SerializeField]
        private RawImage _picture;
        [SerializeField]
        private Button _bannerButton;
        [SerializeField]
        private Button _closeButton;

        public event Action BannerClicked;
        public event Action CloseClicked;

        private void Awake()
        {
            _bannerButton.onClick.AddListener(() => BannerClicked?.Invoke());
            _closeButton.onClick.AddListener(() => CloseClicked?.Invoke());
        }

        public void Show(Texture texture)
        {
            _picture.texture = texture;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            Destroy(gameObject);
        }
    }
}
