using System;

namespace DS.Core {
    /// <summary>
    /// Framework log; the app decides where each level goes through DebuggerPrint (0 log, 2 error).
    /// </summary>
    public static class Debugger {
        public static Action<int, string> DebuggerPrint;

        public static void Log(object message) {
            Print(0, message);
        }

        public static void LogError(object message) {
            Print(2, message);
        }

        private static void Print(int level, object message) {
            if (DebuggerPrint != null) {
                DebuggerPrint(level, message == null ? "null" : message.ToString());
            }
        }
    }
}
