using System.Collections.Generic;
using UnityEngine;

namespace DS.Unity {
    /// <summary>
    /// One asset of a pack, as listed in asset_config.bytes.
    /// </summary>
    public class AssetConfig {
        public string Name;
        public string Path;
        public string PackPath;

        /// <summary>
        /// The pack's file, relative to ResourcesManager.PACK_PATH.
        /// </summary>
        public string GetFullPath() {
            return PackPath;
        }
    }

    /// <summary>
    /// The assets of one pack and how many of them are loaded.
    /// </summary>
    public class AssetPack {
        public int AlreadyNum;
        public List<AssetConfig> AssetList;
    }

    public class DSAnimationCurve : ScriptableObject {
        public AnimationCurve animationCurve = new AnimationCurve();
    }
}
