/*
 * Fades a set of particle systems in or out by tweening the alpha of their start color with
 * DOTween. Each system's object is activated before a fade-in and deactivated once a fade-out
 * ends. Awake zeroes every alpha, so the trails start invisible until SetVisibilityState(true) is
 * called.
 */
using UnityEngine;
using DG.Tweening;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
    public class MagicTrail : MonoBehaviour
    {
        #region Public Methods

        public void SetVisibilityState(bool isVisible)
        {
            foreach(ParticleSystem particle in _particles)
            {
                if(isVisible)
                    FadeIn(particle);
                else
                    FadeOut(particle);
            }
        }

        #endregion // Public Methods



        #region Unity Methods

        private void Awake()
        {
            foreach(ParticleSystem particle in _particles)
            {
                Color color = particle.startColor;
                color = new Color(color.r, color.g, color.b, 0);
                particle.startColor = color;
            }
        }

        #endregion // Unity Methods


        #region Private Methods

        private void FadeIn(ParticleSystem particle)
        {
            // This kills a fade-out still running on this particle, since FadeOut tags its tween
            // with the particle as target; otherwise its OnComplete could deactivate the object
            // after the fade-in has started.
            DOTween.Kill(particle);
            particle.gameObject.SetActive(true);
            // Alpha rises to 1 over 0.5 seconds.
            DOTween.ToAlpha(() => particle.startColor, x => particle.startColor = x, 1, 0.5f);
        }

        private void FadeOut(ParticleSystem particle)
        {
            // Alpha drops to 0 over 0.1 seconds, and the object is deactivated only when the tween
            // completes.
            DOTween.ToAlpha(() => particle.startColor, x => particle.startColor = x, 0, 0.1f)
            .SetTarget(particle)
            .OnComplete(() =>
            {
                particle.gameObject.SetActive(false);
            });
        }

        #endregion // Private Methods



        #region Private Variables

        [SerializeField] private ParticleSystem[] _particles;

        #endregion // Private Variables
    }
}
