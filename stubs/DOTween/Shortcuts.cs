// Stand-in for DOTween's shortcut extension methods (DG.Tweening.ShortcutExtensions and the UI
// module): DOScale, DORotate, DOAnchorPosX/Y, DOColor.
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static T Tw<T>(T t, object target) where T : Tween { t.target = target; return TweenManager.Add(t); }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => Tw(new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.localScale, x => target.localScale = x, endValue, duration, Vector3Plugin.Instance), target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(() => target.rotation, x => target.rotation = x, endValue, duration, QuaternionPlugin.Instance);
            t.plugOptions.rotateMode = mode;
            return Tw(t, target);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration)
            => Anchor(target, new Vector2(endValue, 0), duration, AxisConstraint.X);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration)
            => Anchor(target, new Vector2(0, endValue), duration, AxisConstraint.Y);

        static TweenerCore<Vector2, Vector2, VectorOptions> Anchor(RectTransform target, Vector2 end, float duration, AxisConstraint axis)
        {
            var t = new TweenerCore<Vector2, Vector2, VectorOptions>(() => target.anchoredPosition, x => target.anchoredPosition = x, end, duration, Vector2Plugin.Instance);
            t.plugOptions.axisConstraint = axis;
            return Tw(t, target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
            => Tw(new TweenerCore<Color, Color, ColorOptions>(() => target.color, x => target.color = x, endValue, duration, ColorPlugin.Instance), target);
    }
}
