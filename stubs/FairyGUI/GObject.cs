// Stand-in for FairyGUI's GObject, RelationType, DisplayObject and GoWrapper (FairyGUI): plain object state, no rendering.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI {
    public enum RelationType {
        Left_Left, Left_Center, Left_Right, Center_Center, Right_Left, Right_Center, Right_Right,
        Top_Top, Top_Middle, Top_Bottom, Middle_Middle, Bottom_Top, Bottom_Middle, Bottom_Bottom,
        Width, Height, LeftExt_Left, LeftExt_Right, RightExt_Left, RightExt_Right,
        TopExt_Top, TopExt_Bottom, BottomExt_Top, BottomExt_Bottom, Size
    }

    public class DisplayObject { }

    public class GoWrapper : DisplayObject {
        public GameObject wrapTarget;
        public GoWrapper(GameObject go) { wrapTarget = go; }
    }

    public class GObject {
        public string name = "";
        public float x, y, width, height, scaleX = 1, scaleY = 1, alpha = 1, rotation;
        public bool visible = true, grayed, touchable = true, isDisposed;
        public GComponent parent;
        public DisplayObject displayObject;
        public readonly EventListener onClick = new EventListener();
        public readonly List<(GObject target, RelationType type)> relations = new List<(GObject, RelationType)>();
        readonly GearBase[] _gears = new GearBase[8];

        public virtual string text { get => null; set { } }

        public GComponent asCom => this as GComponent;
        public GButton asButton => this as GButton;
        public GList asList => this as GList;
        public GTextField asTextField => this as GTextField;
        public GGraph asGraph => this as GGraph;
        public GProgressBar asProgress => this as GProgressBar;

        public void MakeFullScreen() {
            width = GRoot.inst.width;
            height = GRoot.inst.height;
        }

        /// <summary>
        /// Only records the pair; FairyGUI's relations move or resize this object when the target
        /// changes.
        /// </summary>
        public void AddRelation(GObject target, RelationType type) { relations.Add((target, type)); }

        public void RemoveFromParent() { parent?.RemoveChild(this); }

        public void Dispose() {
            RemoveFromParent();
            isDisposed = true;
        }

        public GearBase GetGear(int index) {
            // FairyGUI also creates the position, animation and icon gears at 1, 5 and 7; this
            // stub throws for them.
            return _gears[index] ??= index switch {
                0 => new GearDisplay(this),
                2 => new GearSize(this),
                3 => new GearLook(this),
                4 => new GearColor(this),
                6 => new GearText(this),
                _ => throw new NotSupportedException("gear " + index + " is not in this stand-in")
            };
        }

        public void HandleControllerChanged(Controller c) {
            foreach (GearBase gear in _gears)
                if (gear != null && gear.controller == c) gear.Apply();
            if (_gears[0] is GearDisplay display && display.controller != null) visible = display.connected;
        }
    }
}
