// Stand-in for DOTween's value plug-ins (DG.Tweening.Plugins) and their options
// (DG.Tweening.Plugins.Options): how each value type is read and interpolated.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { public AxisConstraint axisConstraint; }
    /// <summary>
    /// ColorOptions has no fields here, unlike DOTween's, which has alphaOnly so that only the
    /// alpha is tweened.
    /// </summary>
    public struct ColorOptions { }
    public struct QuaternionOptions { public RotateMode rotateMode; }
}

namespace DG.Tweening.Plugins
{
    public abstract class TweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct
    {
        public virtual T2 ConvertToStartValue(TweenerCore<T1, T2, TPlugOptions> t, T1 value) => (T2)(object)value;
        public abstract T1 Evaluate(TPlugOptions options, TweenerCore<T1, T2, TPlugOptions> t, T2 from, T2 to, float k);
        protected static float Lerp(float a, float b, float k) => a + (b - a) * k;
    }

    public class FloatPlugin : TweenPlugin<float, float, FloatOptions>
    {
        public static readonly FloatPlugin Instance = new FloatPlugin();
        public override float Evaluate(FloatOptions o, TweenerCore<float, float, FloatOptions> t, float a, float b, float k)
            => Lerp(a, b, k);
    }

    /// <summary>With an axis constraint, only that axis moves; the others keep their current value.</summary>
    public class Vector2Plugin : TweenPlugin<Vector2, Vector2, VectorOptions>
    {
        public static readonly Vector2Plugin Instance = new Vector2Plugin();
        public override Vector2 Evaluate(VectorOptions o, TweenerCore<Vector2, Vector2, VectorOptions> t, Vector2 a, Vector2 b, float k)
        {
            Vector2 cur = o.axisConstraint == AxisConstraint.None ? default(Vector2) : t.getter();
            return new Vector2(o.axisConstraint == AxisConstraint.Y ? cur.x : Lerp(a.x, b.x, k),
                               o.axisConstraint == AxisConstraint.X ? cur.y : Lerp(a.y, b.y, k));
        }
    }

    public class Vector3Plugin : TweenPlugin<Vector3, Vector3, VectorOptions>
    {
        public static readonly Vector3Plugin Instance = new Vector3Plugin();
        /// <summary>
        /// Unlike DOTween, this stub ignores VectorOptions.axisConstraint for Vector3, so a tween
        /// set to one axis, as DOMoveX makes, moves all three axes towards the end value.
        /// </summary>
        public override Vector3 Evaluate(VectorOptions o, TweenerCore<Vector3, Vector3, VectorOptions> t, Vector3 a, Vector3 b, float k)
            => new Vector3(Lerp(a.x, b.x, k), Lerp(a.y, b.y, k), Lerp(a.z, b.z, k));
    }

    public class ColorPlugin : TweenPlugin<Color, Color, ColorOptions>
    {
        public static readonly ColorPlugin Instance = new ColorPlugin();
        public override Color Evaluate(ColorOptions o, TweenerCore<Color, Color, ColorOptions> t, Color a, Color b, float k)
            => new Color(Lerp(a.r, b.r, k), Lerp(a.g, b.g, k), Lerp(a.b, b.b, k), Lerp(a.a, b.a, k));
    }

    /// <summary>Euler angles; RotateMode.Fast takes the shortest way round on each axis.</summary>
    public class QuaternionPlugin : TweenPlugin<Quaternion, Vector3, QuaternionOptions>
    {
        public static readonly QuaternionPlugin Instance = new QuaternionPlugin();
        public override Vector3 ConvertToStartValue(TweenerCore<Quaternion, Vector3, QuaternionOptions> t, Quaternion value) => value.eulerAngles;
        public override Quaternion Evaluate(QuaternionOptions o, TweenerCore<Quaternion, Vector3, QuaternionOptions> t, Vector3 a, Vector3 b, float k)
        {
            bool fast = o.rotateMode == RotateMode.Fast;
            return Quaternion.Euler(Angle(a.x, b.x, k, fast), Angle(a.y, b.y, k, fast), Angle(a.z, b.z, k, fast));
        }

        static float Angle(float a, float b, float k, bool fast)
        {
            float d = b - a;
            if (fast) { d %= 360; if (d > 180) d -= 360; else if (d < -180) d += 360; }
            return a + d * k;
        }
    }
}
