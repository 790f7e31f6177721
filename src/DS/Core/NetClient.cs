/*
 * Keeps one TCP connection. A background task connects, sends the hello frame and reads replies.
 * Everything meant for game code is queued and runs only when NetManager calls ProcessEvents on
 * the main thread. All outgoing frames pass through Write's send chain, and replies find their
 * request by id. Set Session before Connect, which copies it into the hello frame; a frame written
 * before the stream opens is skipped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace DS.Core {
    /// <summary>
    /// A connection to a game server. Frames are a big-endian int length and a payload; the first frame
    /// names the game and the session, a request carries its id, the session, cmd and data, and the server
    /// answers with the id, a return code, cmd and data (id 0: a pushed event). Socket work runs off the main
    /// thread; listeners and reply handlers run only from NetManager.ProcessEvents.
    /// </summary>
    public class NetClient {
        /// <summary>
        /// Shared by every client so each Id is distinct, which NetManager.KillConnection relies on
        /// to find one client.
        /// </summary>
        private static int _lastId;

        private readonly string _host;
        private readonly int _port;
        private readonly string _game;
        private readonly Dictionary<string, List<Action<DSEvent>>> _listeners = new Dictionary<string, List<Action<DSEvent>>>();
        private readonly ConcurrentQueue<Action> _actions = new ConcurrentQueue<Action>();
        private readonly ConcurrentDictionary<int, Request> _requests = new ConcurrentDictionary<int, Request>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private TcpClient _tcp;
        private NetworkStream _stream;
        /// <summary>
        /// Tail of the send chain. Each Write continues from it, so frames go out one at a time in
        /// the order Write was called.
        /// </summary>
        private Task _sending = Task.CompletedTask;
        private int _lastRequestId;
        private long _pingTotal;
        private int _pingCount;
        /// <summary>
        /// Volatile because Kill sets it on one thread while the socket task and the send chain
        /// read it on others.
        /// </summary>
        private volatile bool _killed;

        private class Request {
            public Message Message;
            public Action<MessageResponse> Callback;
            public long SentAt;
        }

        public int Id { get; private set; }
        public string Session { get; set; }
        public int AveragePingTime { get; private set; }

        public NetClient(string host, string game, ConnectionProtocol protocol) {
            int colon = host.LastIndexOf(':');
            _host = host.Substring(0, colon);
            _port = int.Parse(host.Substring(colon + 1));
            _game = game;
            Session = string.Empty;
            Id = System.Threading.Interlocked.Increment(ref _lastId);
            NetManager.Add(this);
        }

        public void AddEventListener(string type, Action<DSEvent> listener) {
            if (!_listeners.ContainsKey(type)) {
                _listeners[type] = new List<Action<DSEvent>>();
            }
            _listeners[type].Add(listener);
        }

        public void Connect() {
            // Session is copied here, on the caller's thread, so the hello frame carries its value
            // at the moment of Connect.
            string session = Session;
            Task.Run(() => Run(session));
        }

        /// <summary>
        /// Sends a request; the callback gets the reply through ProcessEvents.
        /// </summary>
        public Message SendText(string cmd, string data, Action<MessageResponse> callback) {
            Message message = new Message { Command = cmd, TextData = data };
            // Request ids start at 1 for each client; 0 is left for server pushes, which Receive
            // tells apart by it.
            int id = System.Threading.Interlocked.Increment(ref _lastRequestId);
            // The entry is registered before the frame is queued, so a quick reply always finds
            // it.
            _requests[id] = new Request { Message = message, Callback = callback, SentAt = _clock.ElapsedTicks };
            ByteArray frame = new ByteArray();
            frame.WriteInt(id);
            frame.WriteUTF(Session);
            frame.WriteUTF(cmd);
            frame.WriteUTF(data);
            Write(frame.ToArray());
            return message;
        }

        /// <summary>
        /// Drops what is queued and not yet handed to the listeners.
        /// </summary>
        public void ClearActionQueue() {
            Action action;
            while (_actions.TryDequeue(out action)) {
            }
        }

        internal void ProcessEvents() {
            Action action;
            // Checking _killed on each step stops handing out events as soon as Kill runs, even
            // within one batch.
            while (!_killed && _actions.TryDequeue(out action)) {
                action();
            }
        }

        internal void Kill() {
            _killed = true;
            // Closing the socket makes the read loop in Run throw; since _killed is already set,
            // no Closed event follows.
            ClearActionQueue();
            if (_tcp != null) {
                _tcp.Close();
            }
        }

        private void Dispatch(string type, params object[] args) {
            // Listeners are looked up when the action runs on the main thread, not when it is
            // queued. Each listener gets its own DSEvent over the same args array.
            _actions.Enqueue(() => {
                List<Action<DSEvent>> listeners;
                if (_listeners.TryGetValue(type, out listeners)) {
                    foreach (Action<DSEvent> listener in listeners.ToArray()) {
                        listener(new DSEvent(args));
                    }
                }
            });
        }

        private void Write(byte[] payload) {
            // Prefix and payload are written in one continuation, so two frames never interleave.
            // A failed write is only logged, and the chain goes on.
            _sending = _sending.ContinueWith(t => {
                if (_stream == null || _killed) {
                    return;
                }
                try {
                    ByteArray length = new ByteArray();
                    length.WriteInt(payload.Length);
                    _stream.Write(length.ToArray(), 0, 4);
                    _stream.Write(payload, 0, payload.Length);
                } catch (Exception e) {
                    Debugger.LogError(e.Message);
                }
            });
        }

        private async Task Run(string session) {
            TcpClient tcp = new TcpClient { NoDelay = true };
            _tcp = tcp;
            try {
                Task connect = tcp.ConnectAsync(_host, _port);
                // Fails when the delay wins the race (TIMEOUT_TIME seconds, 10 by default, so
                // 10000 ms), when the connect faulted, or when Kill ran meanwhile.
                if (await Task.WhenAny(connect, Task.Delay(NetManager.TIMEOUT_TIME * 1000)) != connect || connect.IsFaulted || _killed) {
                    tcp.Close();
                    Dispatch("connect", SocketCode.Failed);
                    return;
                }
                _stream = tcp.GetStream();
            } catch (Exception) {
                Dispatch("connect", SocketCode.Failed);
                return;
            }
            // The hello frame joins the send chain before Connected is queued, so it goes ahead of
            // any request a connect listener sends.
            ByteArray hello = new ByteArray();
            hello.WriteUTF(_game);
            hello.WriteUTF(session);
            Write(hello.ToArray());
            Dispatch("connect", SocketCode.Connected);
            try {
                // Ends when a read or parse throws, such as ReadExactlyAsync at the end of the
                // stream or after the socket is closed.
                while (true) {
                    Receive(new ByteArray(await ReadFrame()));
                }
            } catch (Exception) {
            }
            if (!_killed) {
                Dispatch("connect", SocketCode.Closed);
            }
        }

        private void Receive(ByteArray frame) {
            int id = frame.ReadInt();
            int code = frame.ReadInt();
            string cmd = frame.ReadUTF();
            string data = frame.ReadUTF();
            if (id == 0) {
                Dispatch("onevent", new Message { Command = cmd, TextData = data });
                return;
            }
            Request request;
            // A reply whose id is unknown or already answered is ignored.
            if (!_requests.TryRemove(id, out request)) {
                return;
            }
            if (request.Callback != null) {
                // The reply text is put into the original Message, so the object SendText returned
                // holds the reply once the callback runs.
                _actions.Enqueue(() => {
                    request.Message.TextData = data;
                    request.Callback(new MessageResponse { MessageData = request.Message, ReturnCode = code });
                });
            }
            // Measured even without a callback. Replies after 30 ms and 45 ms give 75 ms over 2,
            // and Ceiling turns 37.5 into 38.
            _pingTotal += _clock.ElapsedTicks - request.SentAt;
            _pingCount++;
            AveragePingTime = (int)Math.Ceiling(_pingTotal * 1000.0 / Stopwatch.Frequency / _pingCount);
        }

        private async Task<byte[]> ReadFrame() {
            byte[] head = new byte[4];
            await _stream.ReadExactlyAsync(head);
            byte[] payload = new byte[new ByteArray(head).ReadInt()];
            await _stream.ReadExactlyAsync(payload);
            return payload;
        }
    }
}
