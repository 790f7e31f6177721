// Stand-in for FairyGUI's GComponent, GRoot, GButton, GTextField (with IColorGear), GProgressBar, GList and GGraph (FairyGUI): plain object state.
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI {
    public class GComponent : GObject {
        readonly List<GObject> _children = new List<GObject>();
        public readonly List<Controller> controllers = new List<Controller>();

        public int numChildren => _children.Count;

        public GObject AddChild(GObject child) => AddChildAt(child, _children.Count);

        public GObject AddChildAt(GObject child, int index) {
            if (child.parent == this) {
                _children.Remove(child);
                if (index > _children.Count) index = _children.Count;
            } else {
                child.RemoveFromParent();
            }
            _children.Insert(index, child);
            child.parent = this;
            return child;
        }

        public GObject RemoveChild(GObject child) {
            if (_children.Remove(child)) child.parent = null;
            return child;
        }

        public GObject GetChild(string name) => _children.Find(c => c.name == name);

        public GObject GetChildAt(int index) => _children[index];

        public void AddController(Controller c) {
            c.parent = this;
            controllers.Add(c);
        }

        public Controller GetController(string name) => controllers.Find(c => c.name == name);

    }

    public class GRoot : GComponent {
        static GRoot _inst;
        public static GRoot inst => _inst ??= new GRoot();

        GRoot() {
            name = "GRoot";
            width = Screen.width;
            height = Screen.height;
        }
    }

    public interface IColorGear {
        Color color { get; set; }
    }

    public class GTextField : GObject, IColorGear {
        string _text = "";
        public Color color { get; set; } = Color.black;
        public override string text { get => _text; set => _text = value; }
    }

    public class GButton : GComponent {
        string _text = "";
        /// <summary>
        /// Only stores the string; FairyGUI's GButton also writes it to its title child.
        /// </summary>
        public override string text { get => _text; set => _text = value; }
    }

    public class GProgressBar : GComponent {
        public double value, max = 100;
    }

    public class GGraph : GObject {
        public void SetNativeObject(GoWrapper wrapper) { displayObject = wrapper; }
    }

    public class GList : GComponent {
        public string defaultItem;
        readonly Stack<GObject> _pool = new Stack<GObject>();

        public void RemoveChildrenToPool() {
            while (numChildren > 0) _pool.Push(RemoveChild(GetChildAt(numChildren - 1)));
        }

        /// <summary>
        /// One pool holds every returned item whatever its URL; FairyGUI's GList pools items by
        /// resource URL.
        /// </summary>
        public GObject AddItemFromPool() => AddChild(_pool.Count > 0 ? _pool.Pop() : UIPackage.CreateObjectFromURL(defaultItem));
    }
}
