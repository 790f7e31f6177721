/*
 * Lua client subclass that picks the script loader and adjusts which native libraries are opened.
 * After scripts load, it fetches the global Lua functions that GameApplication calls on pause and
 * resume.
 */
using UnityEngine;
using LuaInterface;
using DS.Core;
using DS.Unity;
using Game;
using FairyGUI;
using DS.Extension;

/// <summary>
/// 客户端初始化加载
/// </summary>
public class DSLuaClient : LuaClient {
    
    private LuaFunction _applicationPause;
    private LuaFunction _applicationActive;

	protected override LuaFileUtils InitLoader() {
        // GameApplication.Awake forces buildApp to true before StartGame adds this component, so
        // LuaResLoader is used unless the flag is changed in between.
        if (GameApplication.Instance.buildApp) {
            return new LuaResLoader();
        }else
            return base.InitLoader();
    }
    
	protected override void OpenLibs() {

        // The flag is cleared before base.OpenLibs is called, and mime.core is registered
        // afterwards as a preloaded module.
        LuaConst.openLuaSocket = false;

        base.OpenLibs();
        luaState.BeginPreLoad();
        luaState.RegFunction("mime.core",LuaClient.LuaOpen_Mime_Core);
        luaState.EndPreLoad ();

        OpenCJson();
    }

    /// <summary>
    /// 初始化脚本管理器
    /// </summary>
    protected override void OnLoadFinished() {
        base.OnLoadFinished();

        _applicationPause = luaState.GetFunction("OnApplicationPause", true);
        _applicationActive = luaState.GetFunction("OnApplicationActive", true);


    }

    /// <summary>
    /// 程序暂停
    /// </summary>
    public void OnApplicationPaused() {
        // A null function means nothing was fetched, and the call is then skipped.
        if (_applicationPause != null) {
            _applicationPause.BeginPCall();
            _applicationPause.PCall();
            _applicationPause.EndPCall();
        }
    }

    /// <summary>
    /// 程序激活
    /// </summary>
    public void OnApplicationActive() {
        if (_applicationActive != null) {
            _applicationActive.BeginPCall();
            _applicationActive.PCall();
            _applicationActive.EndPCall();
        }
    }



}
