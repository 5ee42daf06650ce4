// Stand-in for Photon Chat's ChatClient: channels live in this process; callbacks arrive when Service is called.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.Chat
{
    public class ChatClient
    {
        static readonly List<ChatClient> online = new List<ChatClient>();
        static readonly Dictionary<string, List<KeyValuePair<string, object>>> history = new Dictionary<string, List<KeyValuePair<string, object>>>();
        readonly IChatClientListener listener;
        readonly Queue<Action> incoming = new Queue<Action>();
        readonly HashSet<string> channels = new HashSet<string>();
        ChatState state;
        AuthenticationValues auth;

        /// <summary>
        /// The protocol argument is ignored; Photon's client uses it to choose the transport.
        /// </summary>
        public ChatClient(IChatClientListener listener, ConnectionProtocol protocol = ConnectionProtocol.Udp)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Stored but never read; Photon's client uses it to send from a background thread.
        /// </summary>
        public bool UseBackgroundWorkerForSending { get; set; }

        public string UserId
        {
            get { return auth == null ? null : auth.UserId; }
        }

        bool CanChat
        {
            get { return state == ChatState.ConnectedToFrontEnd; }
        }

        /// <summary>
        /// appId and appVersion are ignored and no server is contacted: the states a real client
        /// reaches over the network are queued at once, so the next Service call runs them
        /// together, ending with OnConnected.
        /// </summary>
        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            auth = authValues ?? auth;
            if (auth == null)
            {
                listener.DebugReturn(DebugLevel.ERROR, "Connect failed: no authentication values specified");
                return false;
            }
            Drop();
            state = ChatState.ConnectingToNameServer;
            for (var next = ChatState.ConnectedToNameServer; next <= ChatState.ConnectedToFrontEnd; next++)
            {
                var step = next;
                incoming.Enqueue(() =>
                {
                    state = step;
                    if (step == ChatState.ConnectedToFrontEnd)
                        online.Add(this);
                    listener.OnChatStateChange(step);
                });
            }
            incoming.Enqueue(listener.OnConnected);
            return true;
        }

        public void Service()
        {
            for (int n = incoming.Count; n > 0 && incoming.Count > 0; n--)
                incoming.Dequeue()();
        }

        public void Disconnect()
        {
            if (state == ChatState.Uninitialized || state == ChatState.Disconnecting || state == ChatState.Disconnected)
                return;
            Drop();
            state = ChatState.Disconnecting;
            incoming.Enqueue(() =>
            {
                state = ChatState.Disconnected;
                listener.OnChatStateChange(state);
                listener.OnDisconnected();
            });
        }

        public bool Subscribe(string[] channels, int messagesFromHistory)
        {
            if (!Check("Subscribe", channels))
                return false;
            var names = channels.ToArray();
            var past = names.Select(c => Messages(c).Skip(messagesFromHistory < 0 ? 0 : Math.Max(0, Messages(c).Count - messagesFromHistory)).ToArray()).ToArray();
            this.channels.UnionWith(names);
            incoming.Enqueue(() =>
            {
                listener.OnSubscribed(names, names.Select(c => true).ToArray());
                for (int i = 0; i < names.Length; i++)
                    if (past[i].Length > 0)
                        listener.OnGetMessages(names[i], past[i].Select(m => m.Key).ToArray(), past[i].Select(m => m.Value).ToArray());
            });
            return true;
        }

        public bool Unsubscribe(string[] channels)
        {
            if (!Check("Unsubscribe", channels))
                return false;
            var names = channels.ToArray();
            this.channels.ExceptWith(names);
            incoming.Enqueue(() => listener.OnUnsubscribed(names));
            return true;
        }

        /// <summary>
        /// Receivers are only clients in this process, and they get the published object itself,
        /// not a serialized copy as over Photon.
        /// </summary>
        public bool PublishMessage(string channelName, object message)
        {
            if (!Check("PublishMessage", new[] { channelName }))
                return false;
            if (message == null || !channels.Contains(channelName))
            {
                listener.DebugReturn(DebugLevel.WARNING, "PublishMessage needs a message and a subscribed channel, not " + channelName);
                return false;
            }
            var sender = UserId;
            Messages(channelName).Add(new KeyValuePair<string, object>(sender, message));
            foreach (var client in online.Where(c => c.channels.Contains(channelName)).ToArray())
                client.incoming.Enqueue(() => client.listener.OnGetMessages(channelName, new[] { sender }, new[] { message }));
            return true;
        }

        internal static void Reset()
        {
            online.Clear();
            history.Clear();
        }

        bool Check(string operation, string[] names)
        {
            if (!CanChat)
                listener.DebugReturn(DebugLevel.ERROR, operation + " called while not connected to front end server.");
            else if (names == null || names.Length == 0 || names.Any(string.IsNullOrEmpty))
                listener.DebugReturn(DebugLevel.WARNING, operation + " needs channel names that are not null or empty.");
            else
                return true;
            return false;
        }

        void Drop()
        {
            online.Remove(this);
            channels.Clear();
            incoming.Clear();
        }

        static List<KeyValuePair<string, object>> Messages(string channel)
        {
            List<KeyValuePair<string, object>> messages;
            if (!history.TryGetValue(channel, out messages))
                history[channel] = messages = new List<KeyValuePair<string, object>>();
            return messages;
        }
    }
}
