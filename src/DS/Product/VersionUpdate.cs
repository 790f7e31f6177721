using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using DS.Core;
using DS.Unity;
using UnityEngine;

namespace DS.Product {
    [Flags]
    public enum VersionWithPack {
        Other = 4
    }

    /// <summary>
    /// Brings the pack under PACK_PATH + path up to the server version: downloads
    /// PackUrl + path + version + ".zip", unzips it there and writes its version file.
    /// Done only once the pack is in place; a failed download leaves the failure in TextTip.
    /// </summary>
    public class VersionUpdate {
        private const string VERSION_FILE = "version";

        private readonly string _path;
        private readonly Version _localVersion;
        private readonly Version _serverVersion;
        private readonly int _withPack;

        public string AssetName;
        public bool Done;
        public float Progress;
        public string TextTip = string.Empty;

        public VersionUpdate(string path, Version localVersion, Version serverVersion, int withPack) {
            _path = path;
            _localVersion = localVersion;
            _serverVersion = serverVersion;
            _withPack = withPack;
        }

        public IEnumerator LoadAsset() {
            if (CheckVersion(_serverVersion.ToString(), _path)) {
                Progress = 1;
                Done = true;
                yield break;
            }
            string url = GameApplication.PackUrl + _path + _serverVersion + ".zip?pack=" + _withPack;
            WWW www = new WWW(url);
            while (!www.isDone) {
                Progress = www.progress;
                TextTip = string.Format("正在更新{0}（{1} → {2}）：{3}%", AssetName, _localVersion, _serverVersion, (int)(Progress * 100));
                yield return null;
            }
            if (!string.IsNullOrEmpty(www.error)) {
                TextTip = "更新失败：" + www.error;
                Debugger.LogError(url + " " + www.error);
                yield break;
            }
            string dir = ResourcesManager.PACK_PATH + _path;
            Directory.CreateDirectory(dir);
            using (ZipArchive zip = new ZipArchive(new MemoryStream(www.bytes))) {
                zip.ExtractToDirectory(dir, true);
            }
            File.WriteAllText(dir + VERSION_FILE, _serverVersion.ToString());
            Progress = 1;
            TextTip = string.Empty;
            Done = true;
        }

        /// <summary>
        /// True when the pack under PACK_PATH + path is at least the server version.
        /// </summary>
        public static bool CheckVersion(string serverVersion, string path) {
            string file = ResourcesManager.PACK_PATH + path + VERSION_FILE;
            if (!File.Exists(file)) {
                return false;
            }
            return new Version(File.ReadAllText(file).Trim()) >= new Version(serverVersion);
        }
    }
}
