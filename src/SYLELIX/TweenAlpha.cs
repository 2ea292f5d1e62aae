using UnityEngine;

namespace SYLELIX
{
    /// <summary>
    /// Tweens the CanvasGroup's alpha.
    /// </summary>
    public class TweenAlpha : UITweener
    {
        #region Inspector
        public float from;
        public float to;
        #endregion

        #region Static Methods
        /// <summary>
        /// Tweens go's CanvasGroup from its alpha now to alpha over duration.
        /// </summary>
        public static TweenAlpha Begin(GameObject go, float duration, float alpha)
        {
            var tween = go.GetOrAddComponent<TweenAlpha>();
            tween.from = go.GetOrAddComponent<CanvasGroup>().alpha;
            tween.to = alpha;
            tween.Play(duration);
            return tween;
        }
        #endregion

        protected override void Sample(float factor)
        {
            GetComponent<CanvasGroup>().alpha = from + (to - from) * factor;
        }
    }
}
