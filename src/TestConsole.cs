/*
 * In-game log viewer: while open, it subscribes to Unity's logMessageReceived, keeps the most
 * recent messages and redraws them into a FairyGUI list. GameApplication calls Open or Close every
 * frame, and both return early when already in that state. The UI is built from the
 * Resources-backed DebugLog package on the first Open only and reused afterwards.
 */
using System;
using UnityEngine;
using FairyGUI;
using System.Collections.Generic;
using DS.Core;

public class TestConsole{

	private string m_logs;

	public bool errorAutoOpen;
	private bool isOn;


	private GComponent _log_view;
    private GButton buttonClear;
    private GButton buttonOpen;
    private GButton buttonFontSizeAdd;
    private GButton buttonFontSizeSub;
    private GButton buttonRangeColor;
    private GButton defaultRangeColor;

    private GList list;
    private Controller log_controller;

    /// <summary>
    /// Once the list exceeds this count, the oldest entry is dropped, e.g. the 21st message removes
    /// the first.
    /// </summary>
    public int maxLogCount = 20;  //最大日志数量

    private List<string> log_list = new List<string>();
    private Color currentColor = Color.white;
    private int currentFontSize = 30;
    private int changeFontSize = 2;
    //-----------控制台开启关闭------------
    private bool 	_open;
    private bool 	_init;
    public void Open() {
		if (_open)
			return;
        _open = true;
        Application.logMessageReceived += HandleLog;
        if (!_init) {
            UIPackage.AddPackage("UI/DebugLog",(string name,string extension,System.Type type) => {
                return Resources.Load(name,type);
            });
            _log_view = UIPackage.CreateObjectFromURL("ui://DebugLog/Main").asCom;
            _log_view.MakeFullScreen();
            buttonClear = _log_view.GetChild("btn_clear").asButton;
            buttonOpen = _log_view.GetChild("btn_open").asButton;
            buttonFontSizeAdd = _log_view.GetChild("font_size_add").asButton;
            buttonFontSizeSub = _log_view.GetChild("font_size_sub").asButton;
            buttonRangeColor = _log_view.GetChild("rangeColor").asButton;
            defaultRangeColor = _log_view.GetChild("default").asButton;
            list = _log_view.GetChild("list").asList;
			log_controller = _log_view.GetController("log");
          

            EventRegister();

            _init = true;
        }
        GRoot.inst.AddChild(_log_view);
		
        
    }

    public void Close() {
        if (!_open)
            return;
        _open = false;
        // Closing detaches the handler and removes the view from the stage but keeps it, so the
        // next Open re-adds the same view with the kept messages.
        Application.logMessageReceived -= HandleLog;
        if (!_init)
            return;
        _log_view.RemoveFromParent();
    }


    /// <summary>
    /// 填充日志内容
    /// </summary>
    private void FillList() {
        // The whole list is rebuilt from the item pool on every message.
        list.RemoveChildrenToPool();
        foreach (string str in log_list) {
            GComponent item = list.AddItemFromPool().asCom;
            GTextField tf = item.GetChild("n0").asTextField;
            tf.text = str;
        }
    }

    private void HandleLog(string logString, string stackTrace, LogType type) {
        log_list.Add(logString);
        // With errorAutoOpen set, an error switches the log controller to page 1, the same state
        // the open button toggles, and isOn follows it.
        if (type == LogType.Error &&  errorAutoOpen) {
            isOn = true;
            log_controller.selectedIndex = 1;
        }
        if (log_list.Count > maxLogCount) {
            log_list.RemoveAt(0);
        }
        FillList();

        
    }
    //-----------内部函数-----------
    private void Clear() {
        log_list.Clear();
        FillList();
    }

    private void FreeColorChange(Color color){
        currentColor = color;
        FillList();
    }

    //-----------UI初始化开始-------


    private void EventRegister() {
        buttonClear.onClick.Set(()=>{
            Clear();
        });

        buttonOpen.onClick.Set(()=>{
            isOn = !isOn;
            log_controller.selectedIndex = isOn?1:0;
            // Removing and re-adding moves the view to the top of GRoot's children, above anything
            // added since.
            _log_view.RemoveFromParent();
            GRoot.inst.AddChild(_log_view);
        });
    }
    //-----------UI初始化结束----------
}
