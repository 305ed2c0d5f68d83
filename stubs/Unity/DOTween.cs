// Stand-in for the DOTween plug-in (DG.Tweening): tweens and delayed calls run on the stand-in clock via Engine.OnUpdate, ease OutQuad (DOTween's default).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        static readonly List<Tween> _active = new List<Tween>();
        static Tween() { Engine.OnUpdate += UpdateAll; }

        public TweenCallback onComplete;
        readonly object _target;
        readonly float _duration;
        readonly Func<Action<float>> _startup;
        Action<float> _apply;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool unscaled;
        float _elapsed;
        bool _started;

        internal Tween(object target, float duration, Func<Action<float>> startup)
        {
            _target = target; _duration = duration; _startup = startup;
            _active.Add(this);
        }

        static void UpdateAll()
        {
            foreach (Tween t in _active.ToArray())
            {
                bool alive;
                try { alive = t.Step(); }
                catch (Exception e) { Debug.LogWarning("DOTween safe mode captured an error: " + e); alive = false; }
                if (!alive) _active.Remove(t);
            }
        }

        /// <summary>Advances the tween one frame; false once it has completed or its target is destroyed.</summary>
        bool Step()
        {
            if (_target is UnityEngine.Object && (UnityEngine.Object)_target == null) return false;
            _elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            float pos = _elapsed - delay;
            if (pos < 0) return true;
            if (!_started) { _started = true; if (_startup != null) _apply = _startup(); }
            bool done = _duration <= 0 || (loops >= 0 && pos >= _duration * loops);
            if (_apply != null)
            {
                float k;
                if (done) k = loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1;
                else
                {
                    int i = (int)(pos / _duration);
                    k = pos / _duration - i;
                    if (loopType == LoopType.Yoyo && i % 2 == 1) k = 1 - k;
                }
                _apply(k * (2 - k));
            }
            if (done && onComplete != null) onComplete();
            return !done;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration, Func<Action<float>> startup) : base(target, duration, startup) { }
    }

    public sealed class Sequence : Tween
    {
        internal Sequence(float duration) : base(null, duration, null) { }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return new Sequence(delay) { onComplete = callback, unscaled = ignoreTimeScale };
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return k => target.localScale = Vector3.LerpUnclamped(from, endValue, k);
            });
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(target, duration, () =>
            {
                Vector3 from = target.localEulerAngles;
                Vector3 d = new Vector3(Shortest(from.x, endValue.x), Shortest(from.y, endValue.y), Shortest(from.z, endValue.z));
                return k => target.localEulerAngles = from + d * k;
            });
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(target, duration, () =>
            {
                Vector2 from = target.anchoredPosition;
                return k => target.anchoredPosition = from + (endValue - from) * k;
            });
        }

        static float Shortest(float from, float to)
        {
            float d = (to - from) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        internal TweenerCore(object target, float duration, Func<Action<float>> startup) : base(target, duration, startup) { }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
    public struct QuaternionOptions { }
}
