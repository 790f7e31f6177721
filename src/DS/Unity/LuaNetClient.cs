/*
 * Bridges a NetClient connection to Lua. Connection status, server-pushed events and command
 * replies are forwarded to three Lua functions set by the script, and each is called with the Lua
 * context table as its first argument. Destroy closes the connection through NetManager and
 * disposes every held Lua reference.
 */
using DS.Core;
using LuaInterface;
using UnityEngine;
using DS.Unity;
using DS.Product;

namespace DS.Unity {
	public class LuaNetClient {

		private LuaFunction _eventFunc;
		private LuaFunction _connectFunc;
		private LuaFunction _callbackFunc;
		private LuaTable _obj;

		private NetClient _netClient;

		/// <summary>
		/// protocol is cast straight to ConnectionProtocol, so Lua passes the enum's integer value,
		/// with 0 as the default.
		/// </summary>
		public LuaNetClient(string host, string game, LuaTable obj, int protocol = 0) {
			_netClient = new NetClient(host,game,(ConnectionProtocol)protocol);
			_obj = obj;
			_netClient.AddEventListener("onevent",__OnEvent);
			_netClient.AddEventListener("connect",__OnConnect);
		}

		#region 公开方法

		public void Connect() {
			_netClient.Connect();
		}

		/// <summary>
		/// With a callback, the reply is routed to __OnNetData and the Lua function is stored in
		/// the message's Parm. With null, no reply handler is attached at all.
		/// </summary>
		public void Send(string cmd, string data,LuaFunction callback) {
			if (callback == null) {
				_netClient.SendText(cmd, data, null);
				return;
			}
			Message msg = _netClient.SendText (cmd, data, __OnNetData);
			msg.Parm = callback;
		}

		public void SetCallBackListener(LuaFunction func) {
			_callbackFunc = func;
		}

		public void SetNetEventListener(LuaFunction func) {
			_eventFunc = func;
		}

		public void SetNetConnectListener(LuaFunction func) {
			_connectFunc = func;
		}

		/// <summary>
		/// The per-request function from Send is not invoked here. It is passed as the last
		/// argument to the shared callback, after the context table, command, return code and reply
		/// text, so the script dispatches it itself. Replies are dropped while no shared callback
		/// is set.
		/// </summary>
		private void __OnNetData(MessageResponse msg) {
			if (_callbackFunc == null) {
				return;
			}
			if (msg.MessageData.Parm == null) {
				return;
			}
			LuaFunction handle = msg.MessageData.Parm as LuaFunction;
			_callbackFunc.BeginPCall ();
			_callbackFunc.Push (_obj);
			_callbackFunc.Push (msg.MessageData.Command);
			_callbackFunc.Push (msg.ReturnCode);
			_callbackFunc.Push (msg.MessageData.TextData);
			_callbackFunc.Push (handle);
			_callbackFunc.PCall ();
			if (_callbackFunc == null) {
				return;
			}
			_callbackFunc.EndPCall ();
		}

		private void __OnEvent(DSEvent evt) {
			if (_eventFunc == null) {
				return;
			}
			Message message = evt.Args [0] as Message;
			_eventFunc.BeginPCall ();
			_eventFunc.Push (_obj);
			_eventFunc.Push (message.Command);
			_eventFunc.Push (message.TextData);
			_eventFunc.PCall ();
			if (_eventFunc == null) {
				return;
			}
			_eventFunc.EndPCall ();
		}

		/// <summary>
		/// Args[0] carries a SocketCode, which is passed to Lua as its integer value.
		/// </summary>
		private void __OnConnect(DSEvent evt) {
			if (_connectFunc == null) {
				return;
			}
			SocketCode code = (SocketCode)evt.Args [0];
			_connectFunc.BeginPCall ();
			_connectFunc.Push (_obj);
			_connectFunc.Push ((int)code);
			_connectFunc.PCall ();
			if (_connectFunc == null) {
				return;
			}
			_connectFunc.EndPCall ();
		}

		/// <summary>
		/// 清空消息队列
		/// </summary>
		public void ClearActionQueue() {
			if (_netClient == null) {
				return;
			}
			_netClient.ClearActionQueue ();
		}

		/// <summary>
		/// _netClient is not cleared, so Session and AveragePingTime still read the killed client
		/// afterwards.
		/// </summary>
		public void Destroy() {
			NetManager.KillConnection (_netClient.Id);
			//释放函数
			if (_callbackFunc != null) {
				_callbackFunc.Dispose ();
			}
			_callbackFunc = null;

			if (_connectFunc != null) {
				_connectFunc.Dispose();
			}
			_connectFunc = null;

			if (_eventFunc != null) {
				_eventFunc.Dispose ();
			}
			_eventFunc = null;
			//释放table
			if (_obj != null) {
				_obj.Dispose ();
			}
			_obj = null;
		}

		#endregion

		#region 属性

		/// <summary>
		/// 唯一id
		/// </summary>
		public string Session {
			set {
				_netClient.Session = value;
			}
			get {
				return _netClient.Session;
			}
		}

		/// <summary>
		/// 平均延迟时间
		/// </summary>
		public int AveragePingTime {
			get {
				return _netClient.AveragePingTime;
			}
		}
		#endregion
	}
}
