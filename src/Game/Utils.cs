/*
 * Static helpers for game code: instancing prefabs into FairyGUI graph nodes, formatting Unix
 * times, binding display gears to controllers, applying animation curves to transitions, and
 * keeping one text file per user id under persistentDataPath/UserData.
 */
using UnityEngine;
using FairyGUI;
using DS.Unity;
using System;
using System.IO;
using LuaInterface;

namespace Game {
	public static class Utils {

		/// <summary>
		/// Each user's data lives in a file named by the uid alone, e.g. uid 42 is
		/// &lt;persistentDataPath&gt;/UserData/42.
		/// </summary>
		private static readonly string _fileDir = Application.persistentDataPath + "/UserData/";

        public static GameObject CopyPrefab(GameObject prefab) {
            GameObject go = (GameObject)GameObject.Instantiate(prefab);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = new Vector3(100, 100, 100);
            return go;
        }


        public static void SetNativeObject(GObject node, string path) {
            // Only an empty graph is filled. The prefab is loaded through ResourcesManager,
            // instantiated with position and rotation reset and a scale of 100, and wrapped in a
            // GoWrapper; a node that already shows something is left alone.
            if (node.asGraph.displayObject == null) {
                GameObject res = ResourcesManager.LoadObject<GameObject>(path);
                GameObject go = CopyPrefab(res);
                node.asGraph.SetNativeObject(new GoWrapper(go));
            }
        }

        public static string GetTime(long time) {
            // Treats time as seconds since 1970-01-01 UTC and converts it to the device's zone,
            // e.g. 3600 at UTC+8 gives "1970-01-01 09:00:00".
            DateTime dtStart = new DateTime(1970, 1, 1);
            dtStart = dtStart.AddSeconds(time);
            dtStart = TimeZone.CurrentTimeZone.ToLocalTime(dtStart);
            return dtStart.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static bool IsDoubleClick(EventContext context) {
            return context.inputEvent.isDoubleClick;
		}

		/// <summary>
		/// 设置Controller
		/// </summary>
		/// <param name="root">Root.</param>
		/// <param name="controller_name">Controller name.</param>
		/// <param name="gear_display">Gear display.</param>
		/// <param name="selectedIndex">Selected index.</param>
		public static void SetController(GComponent root, string controller_name, GObject gear_display, int selectedIndex) {
			Controller controller = root.GetController(controller_name);
			// The gear at index 0 is cast to GearDisplay and made visible only on the page at
			// selectedIndex. HandleControllerChanged then applies that at once instead of waiting
			// for the controller to change.
			GearDisplay gear = (GearDisplay)gear_display.GetGear(0);
			gear.controller = controller;
			gear.pages = new string[]{controller.GetPageId(selectedIndex)};
			gear_display.HandleControllerChanged(controller);
		}

		/// <summary>
		/// 设置动画曲线
		/// </summary>
		/// <param name="trans">Trans.</param>
		/// <param name="curve_path">Curve path.</param>
		/// <param name="label">Label.</param>
		public static void SetAnimationCurve(Transition trans, string curve_path, string label) {
			DSAnimationCurve animationCurve = ResourcesManager.LoadObject<DSAnimationCurve> (curve_path);
			TransitionItem item = trans.GetItem(label);
			// A label with no transition item is ignored, though the curve asset has been loaded
			// either way.
			if (item != null) {
				item.curve = animationCurve.animationCurve;
			}
		}

		/// <summary>
		/// 存储本地数据
		/// </summary>
		/// <param name="uid">User ID.</param>
		/// <param name="data">Data.</param>
		public static void SaveLocalFile(long uid, string data) {

			// Creates the folder on the first save; WriteAllText replaces any earlier content.
			if (!Directory.Exists (_fileDir)) {
				Directory.CreateDirectory (_fileDir);
			}
			File.WriteAllText (_fileDir + uid, data);
		}

		/// <summary>
		/// 读取本地数据
		/// </summary>
		/// <returns>The local file.</returns>
		/// <param name="uid">User ID.</param>
		public static string LoadLocalFile(long uid) {
			string path = _fileDir + uid;

			// Returns null, not an empty string, when nothing was saved for this uid.
			if (!File.Exists (path)) {
				return null;
			}

			return File.ReadAllText (path);
		}

		/// <summary>
		/// 清理本地数据
		/// </summary>
		/// <param name="uid">User ID.</param>
		public static void ClearLocalFile(long uid) {
			string path = _fileDir + uid;

			if (File.Exists (path)) {
				File.Delete (path);
			}
		}

		/// <summary>
		/// 本地地址
		/// </summary>
		/// <param name="callback">Callback.</param>
		public static void LocalAddress(LuaFunction callback) {
			GPSAddress.LocalAddress (callback);
		}
    }

}
