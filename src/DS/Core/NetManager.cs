using System.Collections.Generic;

namespace DS.Core {
    /// <summary>
    /// Keeps the live connections; hands their queued events to the listeners on the main thread.
    /// </summary>
    public static class NetManager {
        /// <summary>
        /// Seconds a connect may take.
        /// </summary>
        public static int TIMEOUT_TIME = 10;

        private static readonly List<NetClient> _clients = new List<NetClient>();

        internal static void Add(NetClient client) {
            lock (_clients) {
                _clients.Add(client);
            }
        }

        /// <summary>
        /// Called every frame by the app.
        /// </summary>
        public static void ProcessEvents() {
            NetClient[] clients;
            lock (_clients) {
                clients = _clients.ToArray();
            }
            foreach (NetClient client in clients) {
                client.ProcessEvents();
            }
        }

        public static void KillConnection(int id) {
            lock (_clients) {
                NetClient client = _clients.Find(c => c.Id == id);
                if (client != null) {
                    client.Kill();
                    _clients.Remove(client);
                }
            }
        }

        public static void KillAllConnection() {
            lock (_clients) {
                foreach (NetClient client in _clients) {
                    client.Kill();
                }
                _clients.Clear();
            }
        }
    }
}
