/*
 * MonoBehaviour hub for the running game, reachable through the static Instance set in Awake.
 * Awake configures logging, screen, frame rate and saved volumes. StartGame creates the
 * full-screen root panel and attaches DSLuaClient, which runs the Lua scripts. Update then
 * processes NetManager events, keeps background music in step with the volume and StopMusic, and
 * opens or closes the debug console according to printLog. Lua calls the public methods for
 * platform features, asset version updates and audio, and one-shot platform replies are forwarded
 * to stored Lua functions.
 */
using UnityEngine;
using System.Collections;
using DS.Unity;
using FairyGUI;
using DS.Core;
using DS.Extension;
using LuaInterface;
using System.Collections.Generic;
using System;
using DS.Product;
using Game;

/// <summary>
/// 运行框架将会在Awake中实例化
/// </summary>

public class GameApplication : MonoBehaviour {
    public static GameApplication Instance;

    //----初始化参数
    public bool buildApp;
    public bool printLog;
	public bool accountTest;

    //----根节点

    public GComponent   panel;

    //----游戏客户端属性

	public int StopMusic {
		get;
		set;
	}

	public string GameInfo {
		get;
		set;
	}

    //----资源句柄
    public AudioSource musicSource;
    public AudioSource voiceSource;

    //游戏运行框架
	private DSLuaClient _luaClient;

	[NoToLua]	//版本控制
	public const int AppMaxVersion = 3;
	[NoToLua]	//版本控制
	public const int AppMinVersion = 0;
	[NoToLua]	//版本控制
	public static int PackVersion = 0;
	//SDK控制
	public static bool HideSdk = false;

    //----声音属性
	private int 	_musicValue = 0;
	private int 	_soundValue = 0;

	//----SDK回调
	private LuaFunction	_share_callback;
	private LuaFunction	_wxlogin_callback;

	private TestConsole _console = new TestConsole ();

    void Awake() {
	
		// Maps Debugger levels to Unity logs: 0 is a log, 1 a warning, and 2 and 3 errors. Any
		// other level is dropped.
		DS.Core.Debugger.DebuggerPrint = (int level, string str) => {
			switch (level) {
			case 0:
				Debug.Log (str);
				break;
			case 1:
				Debug.LogWarning (str);
				break;
			case 2:
			case 3:
				Debug.LogError (str);
				break;
			}
		};
		UIConfig.defaultFont = "fzzhunyuan";

        // Overrides the inspector value, so the branches below that test buildApp take their build
        // path.
        buildApp = true;
        Instance = this;
        Screen.sleepTimeout = -1;
        Application.targetFrameRate = 30;
        Application.runInBackground = true;
        Input.multiTouchEnabled = false;

		// Volume is zeroed first because SoundValue's setter writes only when the value differs
		// from the field's initial 0. A saved 0 would otherwise leave the stage volume untouched.
		Stage.inst.soundVolume = 0;
		MusicValue = PlayerPrefs.GetInt ("music", 50);
		SoundValue = PlayerPrefs.GetInt ("sound", 50);
		NetManager.TIMEOUT_TIME = 5;
    }

    void Start() {

		SDKCallBack.Instance.AuthCallback = __OnWXCallBack;
		SDKCallBack.Instance.ShareCallback = _OnSharecallback;
    }

	internal void StartGame() {

		UIPackage.AddPackage ("base/ui/Common");
		panel = UIPackage.CreateObjectFromURL ("ui://Common/UIPanel").asCom;
		// Adding the component starts the Lua client. The panel sits at child index 0 of GRoot and
		// follows its size.
		_luaClient = gameObject.AddComponent<DSLuaClient> ();
		GRoot.inst.AddChildAt (panel, 0);
		panel.MakeFullScreen ();
		panel.AddRelation (GRoot.inst, RelationType.Size);



	}


    /// <summary>
    /// 重载游戏
    /// </summary>
	public void RestartGame() {
		_luaClient = null;
		panel.Dispose ();
		VerCheck.Instance.ResetGame ();
	}

    void Update() {
		// NetManager events are processed once per frame here, on the main thread.
		NetManager.ProcessEvents ();

		__PlayMusic ();

		if (printLog) {
			_console.Open();
		} else {
			_console.Close();
		}
    }

    /// <summary>
    /// A true state means the app is going to the background: pending BestHTTP requests are cleared
    /// before Lua is told. A false state tells Lua the app is active again.
    /// </summary>
    void OnApplicationPause(bool state) {
        if (!state) {
            if (_luaClient != null) {
                _luaClient.OnApplicationActive();
            }
        } else {
            BestHTTP.HTTPManager.ClearRequestQueue();
            if (_luaClient != null) {
                _luaClient.OnApplicationPaused();
            }
        }
    }

    void OnApplicationQuit() {
        NetManager.KillAllConnection();

    }

	public void AddChild(GObject child) {
		child.MakeFullScreen ();
		child.AddRelation (GRoot.inst, RelationType.Size);
		panel.AddChild (child);
	}

	public void AddChildAt(GObject child, int index) {
		child.MakeFullScreen ();
		child.AddRelation (GRoot.inst, RelationType.Size);
		panel.AddChildAt (child, index);
	}

	public void ShareLink(int id, string json_data,LuaFunction callback) {
        if (!buildApp)
            return;
		// Only one share callback is held, so a new share replaces the pending one.
		_share_callback = callback;
		PlatformAndroid.Instance.ShareLink (id, json_data);
	}

	/// <summary>
	/// Always reports 1 to Lua, once per share.
	/// </summary>
	private void _OnSharecallback() {
		if (_share_callback != null) {
			_share_callback.Call (1);
			_share_callback.Dispose ();
			_share_callback = null;
		}
	}

	/// <summary>
	/// 复制文字到剪切板
	/// </summary>
	public void CopyToClipboard(string input) {
		PlatformAndroid.Instance.CopyTextToClipboard (input);
	}

    public int GetBatteryLevel() {
        if (!buildApp)
            return 100;
        return PlatformAndroid.Instance.GetBatteryLevel();
    }

	private void __OnWXCallBack(int result,string json) {
		if (_wxlogin_callback != null) {
			_wxlogin_callback.Call (result, json);
			// Result 10 keeps the login callback for further calls. Any other result calls it a
			// final time, then disposes and clears it. E.g. results 10 then 0 reach Lua twice, and
			// the function is released after the 0.
			if (result != 10) {
				_wxlogin_callback.Dispose ();
			}
		}
		if (result != 10) {
			_wxlogin_callback = null;
		}
	}

	public void WXLogin(LuaFunction callback) {
        if (!buildApp)
            return;
		_wxlogin_callback = callback;
		PlatformAndroid.Instance.WeChatLogin ();
	}

	public string GetRoomID() {
		return PlatformAndroid.Instance.GetRoomID ();
	}

	/// <summary>
	/// 获得GPS
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void GetGPS(LuaFunction callback) {
		GPSAddress.LocalAddress (callback);
	}



    #region 资源更新相关
    /// <summary>
    /// 版本更新检测
    /// </summary>
    public void UpdateGameAssetView(LuaTable data, LuaFunction callback) {
        // Outside builds, the callback runs at once with no update.
        if (!Instance.buildApp) {
			callback.Call ();
			callback.Dispose ();
            return;
        }

		GComponent _version_view = UIPackage.CreateObjectFromURL ("ui://Logo/Version").asCom;
		// Shows e.g. "版本：3.0.5" for PackVersion 5, centred horizontally on GRoot.
		_version_view.GetChild("tex_version").text = string.Format("版本：{0}.{1}.{2}",AppMaxVersion,AppMinVersion,PackVersion);
        GRoot.inst.AddChild(_version_view);
        _version_view.x = (GRoot.inst.width - _version_view.width) / 2;
        _version_view.GetChild("tex_info").text = "正在检查资源。。。";
		GProgressBar _progress_bar = _version_view.GetChild ("pb_progress").asProgress;
		_progress_bar.value =0;

		StartCoroutine (VersionUpdateCheck (data,(float progress, bool finish) => {

			// progress arrives as 0 to 1 and is multiplied by 100 for the bar. On finish, Lua is
			// called once, then the callback is released and the view removed.
			_progress_bar.value = progress*100;
			if (finish) {
				callback.Call ();
				callback.Dispose ();
				_version_view.Dispose ();
			}
		},_version_view.GetChild("tex_info")));

    }

	IEnumerator VersionUpdateCheck(LuaTable data, Action<float,bool> onback,GObject tip) {

		Hashtable game_map = data.ToDictTable().ToHashtable();

		int with_pack = HideSdk?1:2;
		with_pack = 1;
		with_pack |= (int)VersionWithPack.Other;

		// Games are updated one after another. Each VersionUpdate runs as its own coroutine while
		// this loop polls Done every frame, forwarding its progress and tip text. The bundle
		// folder is extend/<asset_path>/, the local version comes from table_data.version and the
		// remote version from the entry's version.
		foreach (DictionaryEntry obj in game_map) {
			LuaTable game_data = (LuaTable)obj.Value;
			LuaTable game_table = (LuaTable)game_data["table_data"];

			Version local_version = new Version((string)game_table["version"]);
			VersionUpdate version_update = new VersionUpdate ("extend/"+(string)game_table["asset_path"]+"/",local_version, new Version((string)game_data["version"]), with_pack);
			version_update.AssetName = game_table["name"] as string;
			StartCoroutine (version_update.LoadAsset ());
			while (!version_update.Done) {
				onback (version_update.Progress, false);
				tip.text = version_update.TextTip;
				yield return null;
			}
			// Once the update is done, the game's asset config is merged so ResourcesManager can
			// load its paths. Progress then resets to 0 for the next game.
			ResourcesManager.ReadAssetConfig ("extend/"+(string)game_table["asset_path"]);
			onback (0, false);

			yield return null;
		}



		onback (1,true);
	}

	public static bool CheckVersion(string server_version, LuaTable game_data) {
		// Returns false outside builds and true when no game data is given. Otherwise
		// VersionUpdate compares server_version against the game's extend/<asset_path>/ folder.
		if (!Instance.buildApp)
			return false;

		if (game_data == null) return true;

		LuaTable game_table = (LuaTable)game_data["table_data"];

		return VersionUpdate.CheckVersion (server_version, "extend/"+(string)game_table["asset_path"]+"/");
	}

    #endregion

    #region Game Music Voice

    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="path"></param>
    public void PlayMuisc(string path) {
        AudioClip clip = ResourcesManager.LoadObject<AudioClip>(path);
        // Only swaps the clip; __PlayMusic starts playback on a later frame when the source isn't
        // playing.
        musicSource.clip = clip;
    }

    public void PlayVoice(AudioClip clip) {
        voiceSource.PlayOneShot(clip);
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="path"></param>
    public void PlaySound(string path) {
        // Values under 5 count as muted for effects.
        if (_soundValue < 5) {
            return;
        }
        AudioClip clip = ResourcesManager.LoadObject<AudioClip>(path);
        Stage.inst.PlayOneShotSound(clip);
    }

	private void __PlayMusic() {
		// Uses the same threshold of 5 as sounds. At 5 or above, StopMusic > 0 pauses so playback
		// can resume where it was, otherwise music is kept playing; below 5 it is stopped.
		if (_musicValue >= 5) {
			if (StopMusic > 0) {
				if (musicSource.isPlaying) {
					musicSource.Pause ();
				}
			} else {
				if (!musicSource.isPlaying) {
					musicSource.Play ();
				}
			}
		} else {
			if (musicSource.isPlaying) {
				musicSource.Stop ();
			}
		}
	}

    public int MusicValue {
        get {
            return _musicValue;
        }
        set {
            // Stored as 0 to 100 and applied as a fraction, e.g. 50 gives volume 0.5. Each change
            // is saved to PlayerPrefs under "music" at once.
            if (_musicValue != value) {
                _musicValue = value;
                musicSource.volume = _musicValue / 100.0f;
                PlayerPrefs.SetInt("music", _musicValue);
                PlayerPrefs.Save();
            }
        }
    }

    public int SoundValue {
        get {
            return _soundValue;
        }
        set {
            if (_soundValue != value) {
                _soundValue = value;
                Stage.inst.soundVolume = _soundValue / 100.0f;
                PlayerPrefs.SetInt("sound", _soundValue);
                PlayerPrefs.Save();
            }
        }
    }

    #endregion

	[NoToLua]
	public static string PackUrl = string.Empty;

}
