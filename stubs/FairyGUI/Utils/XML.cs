// Stand-in for FairyGUI's XML reader (FairyGUI.Utils.XML), over System.Xml.Linq.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace FairyGUI.Utils {
    public class XML {
        readonly XElement _e;

        public XML(string text) : this(XElement.Parse(text)) { }
        XML(XElement e) { _e = e; }

        public string name => _e.Name.LocalName;

        public string GetAttribute(string attr) => _e.Attribute(attr)?.Value;

        public float GetAttributeFloat(string attr, float def = 0) =>
            float.TryParse(GetAttribute(attr), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : def;

        public bool GetAttributeBool(string attr, bool def = false) => bool.TryParse(GetAttribute(attr), out bool v) ? v : def;

        public string[] GetAttributeArray(string attr) => GetAttribute(attr)?.Split(',');

        public IEnumerable<XML> Elements(string name = null) =>
            (name == null ? _e.Elements() : _e.Elements(name)).Select(e => new XML(e));
    }
}
