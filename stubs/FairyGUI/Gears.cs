// Stand-in for FairyGUI's gears (FairyGUI.GearBase, GearDisplay, GearColor, GearLook, GearSize, GearText): per-page state,
// applied at once or, with tween on, moved there by a Tweener.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI {
    /// <summary>
    /// Gears keep one value per controller page plus a default; Apply writes the selected page's
    /// value to the owner, and UpdateState saves the owner's current value back under that page.
    /// </summary>
    public abstract class GearBase {
        public static bool disableAllTweenEffect;
        public bool tween;
        public Ease easeType = Ease.OutQuad;
        public float tweenTime = 0.3f;
        public float delay;
        protected readonly GObject _owner;
        Controller _controller;

        protected GearBase(GObject owner) { _owner = owner; }

        public Controller controller {
            get => _controller;
            set {
                if (value == _controller) return;
                _controller = value;
                Init();
            }
        }

        public virtual void Setup(XML xml) {
            controller = _owner.parent?.GetController(xml.GetAttribute("controller"));
            if (_controller == null) return;
            Init();
            string[] pages = xml.GetAttributeArray("pages");
            string[] values = xml.GetAttribute("values")?.Split('|');
            if (pages != null)
                for (int i = 0; i < pages.Length; i++) AddStatus(pages[i], values != null && i < values.Length ? values[i] : null);
            string def = xml.GetAttribute("default");
            if (def != null) AddStatus(null, def);
            tween = xml.GetAttributeBool("tween");
            if (Enum.TryParse(xml.GetAttribute("ease"), true, out Ease ease)) easeType = ease;
            tweenTime = xml.GetAttributeFloat("duration", tweenTime);
            delay = xml.GetAttributeFloat("delay");
        }

        public virtual void UpdateFromRelations(float dx, float dy) { }

        protected abstract void Init();
        protected abstract void AddStatus(string pageId, string value);
        public abstract void Apply();
        public abstract void UpdateState();

        protected static float ParseFloat(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        protected static float Mix(float from, float to, float t) => from + (to - from) * t;
    }

    public class GearDisplay : GearBase {
        public string[] pages;
        uint _token = 1;
        int _locks;

        public GearDisplay(GObject owner) : base(owner) { }

        public bool connected => controller == null || _locks > 0 || pages == null || pages.Length == 0
            || Array.IndexOf(pages, controller.selectedPageId) >= 0;

        public override void Setup(XML xml) {
            base.Setup(xml);
            pages = xml.GetAttributeArray("pages");
        }

        protected override void Init() { pages = null; }
        protected override void AddStatus(string pageId, string value) { }

        /// <summary>
        /// Renews the token so older locks stop counting, and drops the count to zero. FairyGUI's
        /// GearDisplay instead sets the count to one when the selected page is listed and to zero
        /// otherwise, and its connected reads only that count. Here connected checks the selected
        /// page itself on every read.
        /// </summary>
        public override void Apply() {
            _token++;
            _locks = 0;
        }

        public override void UpdateState() { }

        public uint AddLock() {
            _locks++;
            return _token;
        }

        public void ReleaseLock(uint token) {
            if (token == _token && _locks > 0) _locks--;
        }
    }

    public abstract class GearValues<T> : GearBase {
        protected readonly Dictionary<string, T> _storage = new Dictionary<string, T>();
        protected T _default;

        protected GearValues(GObject owner) : base(owner) { _default = Read(); }

        protected abstract T Read();
        protected abstract void Write(T value);
        protected abstract T Parse(string value);

        protected override void Init() {
            _default = Read();
            _storage.Clear();
        }

        protected override void AddStatus(string pageId, string value) {
            if (pageId == null) _default = Parse(value);
            else _storage[pageId] = Parse(value);
        }

        protected T Target() {
            string page = controller?.selectedPageId;
            return page != null && _storage.TryGetValue(page, out T v) ? v : _default;
        }

        public override void Apply() { Write(Target()); }

        public override void UpdateState() {
            string page = controller?.selectedPageId;
            if (page == null) _default = Read();
            else _storage[page] = Read();
        }
    }

    /// <summary>With tween on (and not disabled for all), Apply moves the owner's value from where it is to the
    /// page's value over tweenTime seconds after delay, eased by easeType; tweener runs meanwhile.</summary>
    public abstract class GearTweened<T> : GearValues<T> {
        public Tweener tweener { get; private set; }

        protected GearTweened(GObject owner) : base(owner) { }

        protected abstract T Lerp(T from, T to, float t);

        public override void Apply() {
            T from = Read(), to = Target();
            tweener?.Kill();
            tweener = null;
            if (!tween || disableAllTweenEffect || Equals(from, to)) {
                Write(to);
                return;
            }
            Write(Lerp(from, to, 0));
            tweener = new Tweener(delay, tweenTime, easeType, t => Write(Lerp(from, to, t)), () => tweener = null);
        }
    }

    public class GearColor : GearTweened<Color> {
        public GearColor(GObject owner) : base(owner) { }

        protected override Color Read() => _owner is IColorGear c ? c.color : Color.white;
        protected override void Write(Color value) { if (_owner is IColorGear c) c.color = value; }
        protected override Color Lerp(Color from, Color to, float t) => Color.Lerp(from, to, t);

        /// <summary>
        /// Keeps only the first colour of the value, while FairyGUI's GearColor also reads a
        /// second, outline colour for text owners.
        /// </summary>
        protected override Color Parse(string value) {
            string hex = value.Split(',')[0].TrimStart('#');
            uint c = Convert.ToUInt32(hex, 16);
            if (hex.Length <= 6) c |= 0xFF000000;
            return new Color((c >> 16 & 255) / 255f, (c >> 8 & 255) / 255f, (c & 255) / 255f, (c >> 24) / 255f);
        }
    }

    public class GearLook : GearTweened<(float alpha, float rotation, bool grayed, bool touchable)> {
        public GearLook(GObject owner) : base(owner) { }

        protected override (float alpha, float rotation, bool grayed, bool touchable) Read() =>
            (_owner.alpha, _owner.rotation, _owner.grayed, _owner.touchable);

        protected override void Write((float alpha, float rotation, bool grayed, bool touchable) v) {
            (_owner.alpha, _owner.rotation, _owner.grayed, _owner.touchable) = v;
        }

        protected override (float alpha, float rotation, bool grayed, bool touchable) Parse(string value) {
            string[] p = value.Split(',');
            return (ParseFloat(p[0]), ParseFloat(p[1]), p[2] == "1" || p[2] == "true", p.Length < 4 || p[3] == "1" || p[3] == "true");
        }

        protected override (float alpha, float rotation, bool grayed, bool touchable) Lerp(
            (float alpha, float rotation, bool grayed, bool touchable) from, (float alpha, float rotation, bool grayed, bool touchable) to, float t) =>
            (Mix(from.alpha, to.alpha, t), Mix(from.rotation, to.rotation, t), to.grayed, to.touchable);
    }

    public class GearSize : GearTweened<(float width, float height, float scaleX, float scaleY)> {
        public GearSize(GObject owner) : base(owner) { }

        protected override (float width, float height, float scaleX, float scaleY) Read() =>
            (_owner.width, _owner.height, _owner.scaleX, _owner.scaleY);

        protected override void Write((float width, float height, float scaleX, float scaleY) v) {
            (_owner.width, _owner.height, _owner.scaleX, _owner.scaleY) = v;
        }

        protected override (float width, float height, float scaleX, float scaleY) Parse(string value) {
            float[] p = value.Split(',').Select(ParseFloat).ToArray();
            return (p[0], p[1], p.Length > 2 ? p[2] : 1, p.Length > 3 ? p[3] : 1);
        }

        protected override (float width, float height, float scaleX, float scaleY) Lerp(
            (float width, float height, float scaleX, float scaleY) from, (float width, float height, float scaleX, float scaleY) to, float t) =>
            (Mix(from.width, to.width, t), Mix(from.height, to.height, t), Mix(from.scaleX, to.scaleX, t), Mix(from.scaleY, to.scaleY, t));

        public override void UpdateFromRelations(float dx, float dy) {
            foreach (string page in _storage.Keys.ToList()) {
                var v = _storage[page];
                _storage[page] = (v.width + dx, v.height + dy, v.scaleX, v.scaleY);
            }
            _default = (_default.width + dx, _default.height + dy, _default.scaleX, _default.scaleY);
        }
    }

    public class GearText : GearValues<string> {
        public GearText(GObject owner) : base(owner) { }

        protected override string Read() => _owner.text;
        protected override void Write(string value) { _owner.text = value; }
        protected override string Parse(string value) => value;
    }
}
