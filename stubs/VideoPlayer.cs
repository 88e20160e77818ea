// Stand-in for the video player, the other Silverlight control on the page: it listens on the snapUUID
// and answers JPEGSnapshotRequest on the jpegUUID with its frame as base64 pieces, then EOS.
using System;
using System.Collections.Generic;
using System.Windows.Messaging;

namespace Stubs
{
    public class VideoPlayer
    {
        private const int PieceLength = 10000;

        private readonly byte[] _frame;
        private readonly LocalMessageSender _sender;
        private readonly LocalMessageReceiver _receiver;

        public VideoPlayer(byte[] frame, IDictionary<string, string> initParams)
        {
            _frame = frame;
            _sender = new LocalMessageSender(initParams.TryGetValue("jpegUUID", out string jpegUUID) ? jpegUUID : "JPEGFrameReceive");
            _receiver = new LocalMessageReceiver(initParams.TryGetValue("snapUUID", out string snapUUID) ? snapUUID : "SnapshotMessageReceive");
            _receiver.MessageReceived += Receiver_MessageReceived;
            _receiver.Listen();
        }

        public List<string> Received { get; } = new List<string>();

        void Receiver_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            Received.Add(e.Message);
            if (e.Message == "JPEGSnapshotRequest")
            {
                string frame = Convert.ToBase64String(_frame);
                for (int start = 0; start < frame.Length; start += PieceLength)
                {
                    _sender.SendAsync(frame.Substring(start, Math.Min(PieceLength, frame.Length - start)));
                }
                _sender.SendAsync("EOS");
            }
        }
    }
}
