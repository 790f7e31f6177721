// Stand-in for Unity's AndroidJavaClass/AndroidJavaObject and the game's Android activity: answers the
// calls PlatformAndroid makes; answers reach the named GameObject by SendMessage on the main thread.
using System;

namespace UnityEngine {
    public class AndroidJavaObject {
        /// <summary>
        /// Unity's AndroidJavaObject calls the Java method through JNI. In this stub the base Call
        /// throws NotSupportedException for every method name, and only UnityPlayerActivity below
        /// answers some names.
        /// </summary>
        public virtual void Call(string methodName, params object[] args) {
            throw new NotSupportedException(methodName);
        }

        public virtual T Call<T>(string methodName, params object[] args) {
            throw new NotSupportedException(methodName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        readonly string _className;

        public AndroidJavaClass(string className) { _className = className; }

        public T GetStatic<T>(string fieldName) {
            if (_className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity") {
                return (T)(object)UnityPlayerActivity.current;
            }
            throw new NotSupportedException(_className + "." + fieldName);
        }
    }

    /// <summary>The device's activity. A run sets the room id it was opened with; the clipboard keeps what was copied.</summary>
    public class UnityPlayerActivity : AndroidJavaObject {
        public static readonly UnityPlayerActivity current = new UnityPlayerActivity();
        public string roomId = string.Empty;
        public string clipboard;

        static void UnitySendMessage(string gameObject, string method, string message) {
            PlayerLoop.Post(() => GameObject.Find(gameObject)?.SendMessage(method, message));
        }

        public override void Call(string methodName, params object[] args) {
            switch (methodName) {
            case "__shareLink":
                UnitySendMessage("SDKCallBack", (string)args[2], string.Empty);
                break;
            case "__auth":
                UnitySendMessage("SDKCallBack", "WXGetToken", Guid.NewGuid().ToString("N"));
                break;
            case "_copyTextToClipboard":
                clipboard = (string)args[0];
                break;
            case "_installApk":
                Debug.Log("install apk " + args[0]);
                break;
            default:
                base.Call(methodName, args);
                break;
            }
        }

        public override T Call<T>(string methodName, params object[] args) {
            if (methodName == "_getRoomID") return (T)(object)roomId;
            return base.Call<T>(methodName, args);
        }
    }
}
