// Stand-in for FairyGUI's UIPackage (FairyGUI): reads a package description, a plain XML file `<path>_fui.bytes`, and builds its components.
using System;
using System.Collections.Generic;
using System.IO;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI {
    /// <summary>
    /// Loads a package from a plain XML description and builds components from it. Only text,
    /// button, list, progress, graph and nested component children are made, and any other element
    /// throws, where FairyGUI supports many more kinds.
    /// </summary>
    public class UIPackage {
        public delegate object LoadResource(string name, string extension, Type type);

        static readonly Dictionary<string, UIPackage> _byPath = new Dictionary<string, UIPackage>();
        static readonly Dictionary<string, UIPackage> _byName = new Dictionary<string, UIPackage>();

        public string name;
        readonly Dictionary<string, XML> _components = new Dictionary<string, XML>();

        public static UIPackage AddPackage(string assetPath) =>
            AddPackage(assetPath, (name, extension, type) => Resources.Load(name, type));

        public static UIPackage AddPackage(string assetPath, LoadResource loadFunc) {
            if (_byPath.TryGetValue(assetPath, out UIPackage pkg)) return pkg;
            TextAsset asset = loadFunc(assetPath + "_fui", ".bytes", typeof(TextAsset)) as TextAsset;
            if (asset == null) throw new Exception("FairyGUI: package description not found: " + assetPath);
            XML desc = new XML(new StreamReader(new MemoryStream(asset.bytes)).ReadToEnd());
            pkg = new UIPackage { name = desc.GetAttribute("name") };
            foreach (XML c in desc.Elements("component")) pkg._components[c.GetAttribute("name")] = c;
            _byPath[assetPath] = pkg;
            _byName[pkg.name] = pkg;
            return pkg;
        }

        public static GObject CreateObjectFromURL(string url) {
            string[] parts = url != null && url.StartsWith("ui://") ? url.Substring(5).Split('/') : null;
            if (parts == null || parts.Length != 2 || !_byName.TryGetValue(parts[0], out UIPackage pkg)
                || !pkg._components.TryGetValue(parts[1], out XML desc)) return null;
            GComponent com = new GComponent();
            SetBasics(com, desc);
            foreach (XML e in desc.Elements()) {
                if (e.name == "controller") {
                    com.AddController(new Controller(e.GetAttribute("name"), e.GetAttributeArray("pages")));
                } else {
                    GObject child = e.name switch {
                        "text" => new GTextField(),
                        "button" => new GButton(),
                        "list" => new GList { defaultItem = e.GetAttribute("item") },
                        "progress" => new GProgressBar(),
                        "graph" => new GGraph(),
                        "component" => CreateObjectFromURL(e.GetAttribute("url"))
                            ?? throw new Exception("FairyGUI: unknown component " + e.GetAttribute("url")),
                        _ => throw new Exception("FairyGUI: unknown element " + e.name)
                    };
                    SetBasics(child, e);
                    com.AddChild(child);
                }
            }
            return com;
        }

        /// <summary>
        /// Reads only name, position and size, while FairyGUI also applies gears, relations and
        /// other properties.
        /// </summary>
        static void SetBasics(GObject obj, XML e) {
            obj.name = e.GetAttribute("name") ?? obj.name;
            obj.x = e.GetAttributeFloat("x", obj.x);
            obj.y = e.GetAttributeFloat("y", obj.y);
            obj.width = e.GetAttributeFloat("width", obj.width);
            obj.height = e.GetAttributeFloat("height", obj.height);
        }
    }
}
