// Stand-in for FairyGUI's Controller, Transition and TransitionItem (FairyGUI): page state and curve slots, nothing plays.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI {
    public class Controller {
        public string name;
        public GComponent parent;
        readonly List<string> _pageIds;
        int _selectedIndex;

        public Controller(string name, IEnumerable<string> pageIds) {
            this.name = name;
            _pageIds = new List<string>(pageIds ?? new string[0]);
        }

        public int pageCount => _pageIds.Count;

        public string GetPageId(int index) => _pageIds[index];

        public string selectedPageId => _selectedIndex < _pageIds.Count ? _pageIds[_selectedIndex] : null;

        public int selectedIndex {
            get => _selectedIndex;
            set {
                if (value == _selectedIndex) return;
                // A negative index throws here; FairyGUI rejects only indexes past the last page
                // and takes -1 as no selection.
                if (value < 0 || value >= _pageIds.Count) throw new ArgumentOutOfRangeException(nameof(value));
                _selectedIndex = value;
                if (parent == null) return;
                for (int i = 0; i < parent.numChildren; i++) parent.GetChildAt(i).HandleControllerChanged(this);
            }
        }
    }

    public class TransitionItem {
        public string label;
        public AnimationCurve curve;
    }

    public class Transition {
        public string name;
        public readonly List<TransitionItem> items = new List<TransitionItem>();

        public Transition(string name) { this.name = name; }

        public TransitionItem GetItem(string label) => items.Find(i => i.label == label);
    }
}
