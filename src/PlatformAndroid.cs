/*
 * Passes game calls to Java methods on the current Android activity. Start looks up UnityPlayer's
 * currentActivity only when running on Android. Every other method checks that reference first, so
 * on other platforms, or before Start has run, calls do nothing or return a default. Awake
 * publishes the component through the static Instance.
 */
using UnityEngine;
using System.IO;

public class PlatformAndroid : MonoBehaviour {

    public static PlatformAndroid Instance;
    private AndroidJavaClass _player;
    private AndroidJavaObject _activity;

    void Awake()
    {
        Instance = this;
    }

	void Start ()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			_player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			_activity = _player.GetStatic<AndroidJavaObject>("currentActivity");
		}
	}

	public void UpdateApp(string url){
		if(_activity == null)
		{
			return;
		}
		// The Java method is found by name at run time, so renaming it on the Java side breaks
		// this call without a compile error.
		_activity.Call("_installApk",url);
	}
    /// <summary>
    /// 分享URL
    /// 与平台相关 暂无法共用方法
    /// </summary>
    /// <param name="id"></param>
    /// <param name="json_data"></param>
    public void ShareLink(int id, string json_data)
    {
        if (_activity == null)
        {
            return;
        }
        // The third argument is the string "OnShareAction", which matches the name of
        // SDKCallBack's share handler.
        _activity.Call("__shareLink", id, json_data, "OnShareAction");
    }

    public void WeChatLogin()
    {
        if (_activity == null)
        {
            return;
        }
        _activity.Call("__auth",1,string.Empty);
    }

    public void CopyTextToClipboard(string input)
    {
        if (_activity == null)
        {
            return;
        }
        _activity.Call("_copyTextToClipboard", input);
	}

    /// <summary>
    /// 获取电池电量百分比
    /// </summary>
    /// <returns></returns>
    public int GetBatteryLevel()
    {
        // Outside Android the level is always reported as full (100).
        if (_activity == null)
        {
            return 100;
        }
        try
        {
            // Reads the kernel's battery capacity file directly; any read or parse failure falls
            // through to the default of 100.
            string levelString = File.ReadAllText("/sys/class/power_supply/battery/capacity");
            return int.Parse(levelString);
        }
        catch(System.Exception)
        {
            
        }
        return 100;
    }

    public string GetRoomID()
    {
        if (_activity == null)
        {
            return string.Empty;
        }
        return _activity.Call<string>("_getRoomID");
    }
}
