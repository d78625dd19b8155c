// Stand-in for DOTween's internals (DG.Tweening.Core): the typed tweener, the getter/setter
// delegates, the list of playing tweens and the hidden object whose Update drives them.
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of a T1 property (read by getter, written by setter) towards a T2 end value.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue, endValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        readonly TweenPlugin<T1, T2, TPlugOptions> plugin;

        public TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, TweenPlugin<T1, T2, TPlugOptions> plugin)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue;
            this.duration = duration; this.plugin = plugin;
        }

        /// <summary>The start value is read when the tween first plays.</summary>
        protected override void Startup() { startValue = plugin.ConvertToStartValue(this, getter()); }

        internal override void Apply(float t) { setter(plugin.Evaluate(plugOptions, this, startValue, endValue, t)); }
    }

    /// <summary>The tweens playing on their own (not inside a sequence).</summary>
    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        public static int Count => tweens.Count;

        public static T Add<T>(T t) where T : Tween
        {
            DOTweenComponent.Ensure();
            tweens.Add(t);
            return t;
        }

        public static void Remove(Tween t) { tweens.Remove(t); }

        public static void Clear() { foreach (var t in tweens) t.active = false; tweens.Clear(); }

        public static int KillAll(bool complete)
        {
            var all = tweens.ToArray();
            foreach (var t in all) t.DoKill(complete);
            return all.Length;
        }

        public static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                try
                {
                    if (t.Advance(dt) && t.autoKill) t.DoKill(false);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode: a failing tween (destroyed target, throwing callback) is killed.
                    Debug.LogWarning("DOTween: a tween was killed after an error: " + e.Message);
                    t.active = false; Remove(t);
                }
            }
        }
    }

    /// <summary>The hidden object that DOTween creates on first use; kept across scenes.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent instance;

        internal static void Ensure()
        {
            if (instance != null) return;
            var go = new GameObject("[DOTween]");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<DOTweenComponent>();
        }

        void Update() { TweenManager.Update(Time.deltaTime); }

        /// <summary>When the hidden object goes (the host resets everything), its tweens go too.</summary>
        void OnDestroy() { if (instance == this || instance == null) TweenManager.Clear(); }
    }
}
