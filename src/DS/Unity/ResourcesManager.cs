/*
 * Loads Unity objects by configured asset path from AssetBundles under the persistent data folder,
 * caching both bundles and loaded objects in static maps. ReadAssetConfig (Init reads the "base"
 * folder) fills the path-to-config map and groups configs into packs by bundle. LoadObject
 * resolves a path to its config, opens or reuses the pack's bundle, caches the asset and counts
 * loaded assets per pack. UnLoad decrements that count and closes the bundle at zero, UnLoadBundle
 * evicts a whole pack, and DestroyAll resets everything. A separate Load reads from Resources into
 * the same object cache.
 */
using System;
using System.IO;
using System.Collections.Generic;
using DS.Core;
using LuaInterface;
using UnityEngine;

namespace DS.Unity {
    public static class ResourcesManager {

        /// <summary>
        /// Static initializers run in textual order, so OS_Dir must stay above RES_PATH and
        /// RES_PATH above PACK_PATH. With the values shown, PACK_PATH is persistentDataPath +
        /// "/Android/Pack/", and every bundle and asset_config.bytes is read relative to it.
        /// </summary>
        public static string OS_Dir = "Android";
        [NoToLua]
        public static string RES_PATH = string.Format("{0}/{1}/", Application.persistentDataPath, OS_Dir);
        [NoToLua]
        public static string PACK_PATH = string.Format("{0}Pack/", RES_PATH);
        /// <summary>
        /// Records which config folders ReadAssetConfig has already merged, so each folder is read
        /// once until DestroyAll clears this map.
        /// </summary>
        private static Dictionary<string, bool> config_load_map = new Dictionary<string, bool>();

        #region New Src

        // 资源配置文件
        private static Dictionary<string, AssetConfig> _assetConfigMapByPath;
        // 包map
        private static Dictionary<string, AssetPack> _packMap;
        // 资源map
        private static Dictionary<string,UnityEngine.Object> _resMap = new Dictionary<string, UnityEngine.Object>();
        //AB包map
        private static Dictionary<string,AssetBundle> _bundleMap = new Dictionary<string, AssetBundle>();

        static ResourcesManager() {
            _assetConfigMapByPath = new Dictionary<string, AssetConfig>();
            _packMap = new Dictionary<string, AssetPack>();
        }

        public static void Init() {
            ReadAssetConfig("base");
        }

        //-----------共有接口------------------

        /// <summary>
        /// 加载临时的AssetBundle
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assetPath"></param>
        /// <returns></returns>
        public static T LoadBundleTemp<T>(string assetPath,int type = 1) where T : UnityEngine.Object {
            return LoadObject<T>(assetPath);
        }

        /// <summary>
        /// 加载Object对象 AssetBundle
        /// </summary>
        /// <param name="path"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static UnityEngine.Object LoadObject(string path, Type type) {
            // Served from the cache first, which also holds objects loaded by the Resources-based
            // Load under the same key. A path with no config returns null instead of throwing.
            if(_resMap.ContainsKey(path)) {
                return _resMap[path];
            }
            UnityEngine.Object result = null;

            AssetConfig assetConfig;
            _assetConfigMapByPath.TryGetValue(path,out assetConfig);
            if(assetConfig != null) {
                result = __LoadObject(assetConfig,type);
            }
            return result;
        }

        /// <summary>
        /// 加载Common包文件 AssetBundle
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <returns></returns>
        public static T LoadObject<T>(string path) where T : UnityEngine.Object{
            AssetConfig assetConfig;
            _assetConfigMapByPath.TryGetValue(path,out assetConfig);
            UnityEngine.Object result = null;
            if(assetConfig == null) {
                return (T)result;
            } else {
                result =__LoadObject(assetConfig,typeof(T));
            }

            return (T)result;
        }

        /// <summary>
        /// 加载AB包 并且缓存资源到 _resMap
        /// </summary>
        /// <param name="config"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static UnityEngine.Object __LoadObject(AssetConfig config, Type type, bool scene = false) {
            // Bundles are cached by full path and shared by all assets of one pack, so the file is
            // opened only for the first asset taken from it. A failed LoadFromFile throws rather
            // than caching null.
            if(_resMap.ContainsKey(config.Path)) {
                return _resMap[config.Path];
            }
            UnityEngine.Object result = null;
            AssetBundle bundle = null;
            string fullPath = config.GetFullPath();
            if(_bundleMap.ContainsKey(fullPath)) {
                bundle = _bundleMap[fullPath];
            } else {
                bundle = AssetBundle.LoadFromFile(PACK_PATH + fullPath);
                if(bundle == null) {
                    throw new Exception(fullPath + " Not Find! ");
                }
                _bundleMap.Add(fullPath, bundle);
            }
            // For a scene load the bundle is opened and counted, but no asset is taken out or
            // cached and null is returned.
            if(!scene) { //非场景资源 
                result = bundle.LoadAsset(config.Name,type);
            }
            AssetPack assetPack = GetAssetPack(config);
            // AlreadyNum counts this pack's assets currently in _resMap; because a cached path
            // returns early above, each asset adds one until UnLoad removes it. Example: loading
            // two different assets from one pack gives 2, and unloading both brings it to 0 and
            // closes the bundle.
            assetPack.AlreadyNum++;

            if(scene) {
                return null;
            }
            // A null result from LoadAsset is cached as well, so later calls for this path return
            // null without retrying.
            _resMap.Add(config.Path,result);
            return result;
        }

        /// <summary>
        /// 通过资源配置 得到包对象
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        private static AssetPack GetAssetPack(AssetConfig config) {
            // The indexer throws KeyNotFoundException for an unknown pack; every config stored by
            // ReadAssetConfig has its pack created alongside it.
            return _packMap[config.PackPath];
        }

        //-----------释放接口------------------

        /// <summary>
        /// 释放单一资源 
        /// </summary>
        /// <param name="assetPath"></param>
        public static void UnLoad(string assetPath) {
            // Accepts a configured asset path or a key cached by the Resources-based Load. The
            // latter is just dropped from the cache, with no pack count to update.
            AssetConfig config = GetAssetConfig(assetPath);
            string path = assetPath;
            if(config != null) {
                path = config.Path;
            }
            UnityEngine.Object result = null;
            if(!_resMap.TryGetValue(path,out result)) {
                return;
            }
            if(config == null) {
                _resMap.Remove(path);
                return;
            }

            AssetPack pack = GetAssetPack(config);
            pack.AlreadyNum--;

            if(pack.AlreadyNum <= 0) {
                // Must run before the _resMap.Remove below, because UnLoadBundle returns without
                // unloading once the asset is no longer cached.
                UnLoadBundle(assetPath);
            }

            _resMap.Remove(path);
          
        }

        /// <summary>
        /// 释放单一一个AssetBundle包 资源 注意如果是共用的资源 这个一定要一次性释放
        /// </summary>
        /// <param name="assetPath"></param>
        /// <param name="unloadAllLoadedObjects"></param>
        public static void UnLoadBundle(string assetPath,bool unloadAllLoadedObjects = true) {
            // Unknown paths throw here, unlike UnLoad, which ignores them. An asset that is not
            // currently loaded returns without touching the bundle.
            AssetConfig config = GetAssetConfig(assetPath);
            if(config == null) {
                    throw new Exception("Asset :" + assetPath + " not find!") ;
            }
            if(!_resMap.ContainsKey(config.Path)) {
                return;
            }

            AssetPack pack = GetAssetPack(config);
            // Resets the pack count. With unloadAllLoadedObjects, every asset of the pack is
            // dropped from the cache so no entry points at objects destroyed by Unload(true). With
            // false, the cached objects stay usable after the bundle file is closed.
            pack.AlreadyNum = 0;

            // 先移除_resMap 中的资源
            if(unloadAllLoadedObjects) {
                foreach(AssetConfig cfg in pack.AssetList) {
                    _resMap.Remove(cfg.Path);
                }
            }
            UnLoadBundle1(config.GetFullPath(),unloadAllLoadedObjects);
        }

        public static void UnLoadBundle1(string packPath,bool unloadAllLoadedObjects = true) {
           
            // Keyed by the full path from AssetConfig.GetFullPath, the same key __LoadObject uses.
            // An unknown key does nothing.
            if(_bundleMap.ContainsKey(packPath)) {
                AssetBundle bundle = _bundleMap[packPath];
                bundle.Unload(unloadAllLoadedObjects);
                _bundleMap.Remove(packPath);
            }

        }
            

        #endregion

        #region 旧接口

        /// <summary>
        /// 加载资源
        /// </summary>
        /// <returns>The load.</returns>
        /// <param name="path">Path.</param>
        /// <typeparam name="T">资源类型</typeparam>
        public static T Load<T>(string path) where T:UnityEngine.Object
        {
            return (T)Load(path, typeof(T));
        }

        public static UnityEngine.Object Load(string path, Type type) {
            if(string.IsNullOrEmpty(path))
                throw new Exception("Path is null!");

            UnityEngine.Object result = null;
            if(_resMap.ContainsKey(path)) {
                return _resMap[path];
            }
            // The extension after the last dot is cut off because Resources.Load takes paths
            // without it, e.g. "sound/click.mp3" becomes "sound/click". The cache still uses the
            // full path as its key, and a missing resource throws.
            int indexOf = path.LastIndexOf('.');
            string key = path;
            if(indexOf != -1) {
                key = path.Substring(0, indexOf);
            }
            result = Resources.Load(key, type);
            if(result == null )
                throw new Exception(path + " Not Find! ");
            _resMap.Add(path, result);
            return result;
        }
			

        public static void DestroyAll() {
            // Unloads every bundle together with its loaded objects and empties all maps,
            // including the loaded-folder record. Init or ReadAssetConfig must run again before
            // LoadObject can find anything.
            foreach(AssetPack pack in _packMap.Values) {
                pack.AlreadyNum = 0;
            }
            foreach(KeyValuePair<string,AssetBundle> kp in _bundleMap) {
                kp.Value.Unload(true);
            }
            _assetConfigMapByPath.Clear();
            _packMap.Clear();
            config_load_map.Clear(); 
            _bundleMap.Clear();
            _resMap.Clear();

            Resources.UnloadUnusedAssets();
        }

        
        public static void ClearTempAsset(int type = 1) {
           
        }
        #endregion

        /// <summary>
        /// 得到资源配置
        /// </summary>
        /// <param name="assetPath"></param>
        /// <returns></returns>
        public static AssetConfig GetAssetConfig(string assetPath) {
            AssetConfig assetConfig = null;
            _assetConfigMapByPath.TryGetValue(assetPath, out assetConfig);
            return assetConfig;
        }
            

        /// <summary>
        /// 读取资源配置表
        /// </summary>
        /// <param name="base_path">输入路径</param>
        public static void ReadAssetConfig(string base_path = "base") {
            // Reads PACK_PATH + base_path + "/asset_config.bytes": an int count followed, per
            // entry, by the name, path and pack path as UTF strings. Example: "base" reads
            // <persistentDataPath>/Android/Pack/base/asset_config.bytes. A read failure throws
            // before the folder is recorded, so a later call tries again.
            if (config_load_map.ContainsKey(base_path)) {
                return;
            }
            byte[] bytes = File.ReadAllBytes(PACK_PATH + base_path + "/asset_config.bytes");
            ByteArray b_array = new ByteArray(bytes);
            int count = b_array.ReadInt();
            for (int i = 0; i < count; i++) {
                AssetConfig config = new AssetConfig();
                config.Name = b_array.ReadUTF();
                config.Path = b_array.ReadUTF();
                config.PackPath = b_array.ReadUTF();
                // A duplicate path is logged and skipped; the entries after it are still read.
                if (_assetConfigMapByPath.ContainsKey(config.Path)) {
                    DS.Core.Debugger.LogError(config.Path);
                    continue;
                }
                _assetConfigMapByPath.Add(config.Path, config);

                AssetPack pack;
                // Configs sharing a PackPath are grouped into one AssetPack, whose AssetList
                // UnLoadBundle uses to evict all of them at once.
                if (_packMap.ContainsKey(config.PackPath)) {
                    pack = _packMap[config.PackPath];
                    pack.AssetList.Add(config);
                } else {
                    pack = new AssetPack();
                    pack.AssetList = new List<AssetConfig>();
                    pack.AssetList.Add(config);
                    _packMap.Add (config.PackPath, pack);
                }
            }
            // The folder is recorded only after every entry has been read.
            config_load_map.Add(base_path, true);


        }

    }

}
