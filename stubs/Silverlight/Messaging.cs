// Stand-in for Silverlight's local messaging (System.Windows.Messaging): a sender's message goes on the
// UI thread to the receiver of that name that listens, and to nothing when none does.
using System.Collections.Generic;
using System.Windows.Threading;

namespace System.Windows.Messaging
{
    public class MessageReceivedEventArgs : EventArgs
    {
        internal MessageReceivedEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public class LocalMessageReceiver
    {
        internal static readonly Dictionary<string, LocalMessageReceiver> Listening = new Dictionary<string, LocalMessageReceiver>();

        private readonly string _receiverName;

        public LocalMessageReceiver(string receiverName)
        {
            _receiverName = receiverName;
        }

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// A second receiver of the same name replaces the first here, whereas Silverlight's Listen
        /// throws ListenFailedException when the name is already in use.
        /// </summary>
        public void Listen() => Listening[_receiverName] = this;

        internal void Receive(string message) => MessageReceived?.Invoke(this, new MessageReceivedEventArgs(message));
    }

    public class LocalMessageSender
    {
        private readonly string _receiverName;

        public LocalMessageSender(string receiverName)
        {
            _receiverName = receiverName;
        }

        public void SendAsync(string message)
        {
            Dispatcher.UIThread.BeginInvoke(() =>
            {
                if (LocalMessageReceiver.Listening.TryGetValue(_receiverName, out LocalMessageReceiver receiver))
                {
                    receiver.Receive(message);
                }
            });
        }
    }
}
