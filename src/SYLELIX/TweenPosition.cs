using UnityEngine;

namespace SYLELIX
{
    /// <summary>
    /// Tweens the RectTransform's anchoredPosition.
    /// </summary>
    public class TweenPosition : UITweener
    {
        #region Inspector
        public Vector3 from;
        public Vector3 to;
        #endregion

        #region Static Methods
        /// <summary>
        /// Tweens go from where it is now to pos over duration.
        /// </summary>
        public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
        {
            var tween = go.GetOrAddComponent<TweenPosition>();
            tween.from = ((RectTransform)go.transform).anchoredPosition;
            tween.to = pos;
            tween.Play(duration);
            return tween;
        }
        #endregion

        protected override void Sample(float factor)
        {
            ((RectTransform)transform).anchoredPosition = Vector3.LerpUnclamped(from, to, factor);
        }
    }
}
