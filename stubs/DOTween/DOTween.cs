// Stand-in for DOTween's Ease and Tweener (DG.Tweening): a tweener hands an eased 0..1 progress to its owner
// each frame, after its delay and over its duration; a hidden component's Update advances the running ones.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    public enum Ease {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash
    }

    public class Tweener {
        readonly float _delay, _duration;
        readonly Ease _ease;
        readonly Action<float> _onUpdate;
        readonly Action _onComplete;
        float _elapsed;

        internal Tweener(float delay, float duration, Ease ease, Action<float> onUpdate, Action onComplete) {
            (_delay, _duration, _ease, _onUpdate, _onComplete) = (delay, duration, ease, onUpdate, onComplete);
            DOTweenComponent.Add(this);
        }

        public void Kill() { DOTweenComponent.Remove(this); }

        internal void Update(float deltaTime) {
            _elapsed += deltaTime;
            if (_elapsed < _delay) return;
            float t = _duration > 0 ? Math.Min(1, (_elapsed - _delay) / _duration) : 1;
            _onUpdate(Evaluate(_ease, t));
            if (t < 1) return;
            Kill();
            _onComplete();
        }

        // Out and InOut curves are mirrored from the In curve of their family; Linear, Unset and Flash stay linear.
        internal static float Evaluate(Ease ease, float t) {
            string n = ease.ToString();
            if (n.StartsWith("InOut")) return t < 0.5f ? In(n.Substring(5), 2 * t) / 2 : 1 - In(n.Substring(5), 2 - 2 * t) / 2;
            if (n.StartsWith("Out")) return 1 - In(n.Substring(3), 1 - t);
            // Unset stays linear here, while DOTween uses its default ease for it.
            return In(n.StartsWith("In") ? n.Substring(2) : n, t);
        }

        static float In(string family, float t) {
            switch (family) {
                case "Sine": return 1 - (float)Math.Cos(t * Math.PI / 2);
                case "Quad": return t * t;
                case "Cubic": return t * t * t;
                case "Quart": return t * t * t * t;
                case "Quint": return t * t * t * t * t;
                case "Expo": return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case "Circ": return 1 - (float)Math.Sqrt(1 - t * t);
                case "Back": return t * t * (2.70158f * t - 1.70158f);
                case "Elastic": return t == 0 || t == 1 ? t : -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3));
                case "Bounce": return 1 - OutBounce(1 - t);
                default: return t;
            }
        }

        static float OutBounce(float t) {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }

    class DOTweenComponent : MonoBehaviour {
        static DOTweenComponent _inst;
        readonly List<Tweener> _tweens = new List<Tweener>();

        internal static void Add(Tweener tweener) {
            if (_inst == null || _inst.destroyed) _inst = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            _inst._tweens.Add(tweener);
        }

        internal static void Remove(Tweener tweener) { _inst?._tweens.Remove(tweener); }

        void Update() {
            foreach (Tweener tweener in _tweens.ToArray()) tweener.Update(Time.deltaTime);
        }
    }
}
