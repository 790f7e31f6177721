namespace DS.Core {
    public enum ConnectionProtocol {
        Tcp = 0
    }

    public enum SocketCode {
        Connected = 0,
        Failed = 1,
        Closed = 2
    }

    public class Message {
        public string Command;
        public string TextData;
        /// <summary>
        /// Whatever the sender keeps with the message until its reply.
        /// </summary>
        public object Parm;
    }

    public class MessageResponse {
        /// <summary>
        /// The sent message, its TextData now the reply's.
        /// </summary>
        public Message MessageData;
        public int ReturnCode;
    }

    public class DSEvent {
        public object[] Args;

        public DSEvent(params object[] args) {
            Args = args;
        }
    }
}
