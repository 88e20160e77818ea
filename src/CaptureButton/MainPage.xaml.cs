/*
 * A Silverlight capture button that asks a peer, over local messaging, for a snapshot and saves
 * the returned image to a file the user picks. A click shows a save dialog after sending
 * "GetImage" and, once a file is chosen, sends "JPEGSnapshotRequest". The peer answers with Base64
 * text chunks ending in "EOS". The receiver joins and decodes the chunks, writes them to the
 * chosen file on the UI thread, then re-enables the button and sends "SaveEnd". Host init
 * parameters pick the channel names and whether the small playback button set (pl_ images) or the
 * normal set is shown, and page script can enable or disable the playback button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.IO;
using System.Windows.Browser;
using System.Text;
using System.Windows.Messaging;
using System.Diagnostics;
using System.Windows.Threading;
using System.Threading;
using CaptureButton.Resources;

namespace CaptureButton
{
    [ScriptableType]
    public partial class MainPage : UserControl
    {
        AutoResetEvent _waitData = new AutoResetEvent(false);
        /// <summary>
        /// Holds the last decoded image; it is filled only when "EOS" arrives and is read later by
        /// the queued write.
        /// </summary>
        private byte[] _bmpImage = null;
        /// <summary>
        /// The sender talks on the snapUUID channel and the receiver listens on the jpegUUID
        /// channel, so the peer must use the same two names the other way round.
        /// </summary>
        LocalMessageSender _localMessageSender;
        LocalMessageReceiver _localMessageReceiver;
        /// <summary>
        /// Gathers the Base64 chunks received since the last "EOS"; it is emptied after each
        /// decode.
        /// </summary>
        StringBuilder _sb = new StringBuilder();
        /// <summary>
        /// Kept as a field because the file is opened only when the image arrives, after the
        /// handler that showed the dialog has returned.
        /// </summary>
        SaveFileDialog _saveFileDialog;
        /// <summary>
        /// Set when the user confirms the dialog; an "EOS" that arrives while it is false is
        /// decoded but not written.
        /// </summary>
        private bool _writeOK = false;
        /// <summary>
        /// Default channel names, used unless the host passes snapUUID or jpegUUID init parameters.
        /// </summary>
        private string _snapUUID = "SnapshotMessageReceive";
        private string _jpegUUID = "JPEGFrameReceive";
        private bool _isPlayback = false;

        public int tempcnt = 0;

        public MainPage()
        {
            InitializeComponent();

            // Marking right-clicks handled keeps Silverlight's own context menu from opening over
            // the button.
            MouseRightButtonDown += (sender, e) => e.Handled = true;

            // Exposes the [ScriptableMember] methods to page script under the name
            // "CaptureButtonControl".
            HtmlPage.RegisterScriptableObject("CaptureButtonControl", this);
            // Channel setup waits for Loaded, which reads the init parameters that can change the
            // channel names.
            Loaded += MainPage_Loaded;
        }

        /// <summary>
        /// Shows only the dimmed playback image, so the playback button looks disabled; callable
        /// from page script.
        /// </summary>
        [ScriptableMember]
        public void DisableButton()
        {
            pl_imageCaptureDim.Opacity = 1;
            imageCaptureDim.Visibility = System.Windows.Visibility.Collapsed;
            imageCaptureClick.Visibility = System.Windows.Visibility.Collapsed;
            imageCaptureNormal.Visibility = System.Windows.Visibility.Collapsed;
            pl_imageCaptureDim.Visibility = System.Windows.Visibility.Visible;
            pl_imageCaptureClick.Visibility = System.Windows.Visibility.Collapsed;
            pl_imageCaptureNormal.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the playback click and normal images, which stack on top of each other; the normal
        /// image's opacity decides which one is seen.
        /// </summary>
        [ScriptableMember]
        public void EnableButton()
        {
            pl_imageCaptureClick.Opacity = 1;
            imageCaptureDim.Visibility = System.Windows.Visibility.Collapsed;
            imageCaptureClick.Visibility = System.Windows.Visibility.Collapsed;
            imageCaptureNormal.Visibility = System.Windows.Visibility.Collapsed;
            pl_imageCaptureDim.Visibility = System.Windows.Visibility.Collapsed;
            pl_imageCaptureClick.Visibility = System.Windows.Visibility.Visible;
            pl_imageCaptureNormal.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Applies host init parameters to the look and the channel names, then opens both local
        /// message channels.
        /// </summary>
        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            if(Application.Current.Host.InitParams.ContainsKey("level"))
            {
                // Compares the text exactly, so only the value "3" starts the normal set dimmed;
                // pl_imageCaptureDim is left as it is.
                if (Application.Current.Host.InitParams["level"].Equals("3"))
                {
                    imageCaptureDim.Visibility = System.Windows.Visibility.Visible;
                    imageCaptureClick.Visibility = System.Windows.Visibility.Collapsed;
                    imageCaptureNormal.Visibility = System.Windows.Visibility.Collapsed;

                    pl_imageCaptureClick.Visibility = System.Windows.Visibility.Collapsed;
                    pl_imageCaptureNormal.Visibility = System.Windows.Visibility.Collapsed;
                }
            }

            // These overrides must run before the sender and receiver are built below, because the
            // channel names are fixed when they are built.
            if (Application.Current.Host.InitParams.ContainsKey("jpegUUID")) _jpegUUID = Application.Current.Host.InitParams["jpegUUID"];
            if (Application.Current.Host.InitParams.ContainsKey("snapUUID")) _snapUUID = Application.Current.Host.InitParams["snapUUID"];
            Debug.WriteLine("capture jpegUUID : " + _jpegUUID + " snapUUID : " + _snapUUID);

            if (Application.Current.Host.InitParams.ContainsKey("isPlayback"))
            {
                // Case-sensitive: only the exact text "true" switches to playback mode.
                if (Application.Current.Host.InitParams["isPlayback"].Equals("true"))
                {
                    // _isPlayback chooses which image set SetButtonStatus updates for the rest of
                    // the control's life.
                    _isPlayback = true;
                    this.Width = 61;
                    this.Height = 28;
                    LayoutRoot.Width = 61;
                    LayoutRoot.Height = 28;
                    imageCaptureClick.Visibility = System.Windows.Visibility.Collapsed;
                    imageCaptureNormal.Visibility = System.Windows.Visibility.Collapsed;

                    pl_imageCaptureClick.Visibility = System.Windows.Visibility.Visible;
                    pl_imageCaptureNormal.Visibility = System.Windows.Visibility.Visible;

                    // In playback mode the button starts disabled until page script calls
                    // EnableButton.
                    DisableButton();
                }
            }

            _localMessageSender = new LocalMessageSender(_snapUUID);
            _localMessageReceiver = new LocalMessageReceiver(_jpegUUID);
            _localMessageReceiver.MessageReceived += _localMessageReceiver_MessageReceived;
            // Messages are delivered to the handler only after Listen is called.
            _localMessageReceiver.Listen();
        }

        void CaptureBitmap()
        {
            bool? dialogResult = false;

            SetButtonStatus(false);

            _saveFileDialog = new SaveFileDialog();

            _localMessageSender.SendAsync("GetImage");

            _saveFileDialog.DefaultExt = "*.bmp";
            _saveFileDialog.Filter = Strings.BITMAP_FILE + "(*.bmp)|*.bmp";
            _saveFileDialog.FilterIndex = 1;

            try
            {
                dialogResult = _saveFileDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("capture ShowDialog Error : " + ex.ToString());
            }

            if (dialogResult ?? true == true)
            {
                _writeOK = true;
                Debug.WriteLine("capture started");

                SetButtonStatus(false);

                Debug.WriteLine("capture success");
                _localMessageSender.SendAsync("JPEGSnapshotRequest");
            }
            else
            {
                Debug.WriteLine("capture cancelled");
                SetButtonStatus(true);
                _writeOK = false;
            }
        }

        /// <summary>
        /// Treats each message other than "EOS" as the next piece of Base64 text. For example,
        /// chunks of 4 and 8 characters followed by "EOS" join into 12 characters, which decode to
        /// 9 bytes.
        /// </summary>
        void _localMessageReceiver_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            if (e.Message != "EOS")
            {
                // append image tag
                _sb.Append(e.Message);
                Debug.WriteLine("capture message Received not EOS");
            }
            else
            {
                // finish image tag
                _bmpImage = Convert.FromBase64String(_sb.ToString());
                // The decode must run before Clear, because the StringBuilder holds the only copy
                // of the joined text.
                _sb.Clear();

                // A cancelled dialog leaves this false, so the image is dropped and nothing is
                // written.
                if (_writeOK)
                {
                    // The file write and the button updates are queued on the UI thread through
                    // the Dispatcher.
                    Dispatcher.BeginInvoke(() =>
                        {
                            try
                            {
                                // OpenFile opens the file the user chose in the dialog; any
                                // failure to open or write is shown to the user in a message box.
                                Stream stream = _saveFileDialog.OpenFile();
                                stream.Write(_bmpImage, 0, _bmpImage.Length);
                                stream.Flush();
                                stream.Close();
                            }
                            catch (System.Exception ex)
                            {
                                MessageBox.Show(Strings.MESSAGEBOX_SAVEFAIL + " " + ex.Message);
                            }
                            finally
                            {
                                // Runs whether or not the write worked, so the button is always
                                // enabled again and the peer always gets "SaveEnd".
                                SetButtonStatus(true);
                                Debug.WriteLine("capture Received Success");
                                _localMessageSender.SendAsync("SaveEnd");
                            }
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Switches between the disabled look (false: dimmed image at full opacity) and the enabled
        /// look (true: normal and click images visible, normal at full opacity). It touches only
        /// the playback set or only the normal set, depending on _isPlayback, and hides the other
        /// set.
        /// </summary>
        private void SetButtonStatus(bool val)
        {
            Debug.WriteLine("capture SetButtonStatus Start: " + val);
            if (val == false)
            {
                if (_isPlayback == true)
                {
                    imageCaptureDim.Visibility = System.Windows.Visibility.Collapsed;
                    imageCaptureClick.Visibility = System.Windows.Visibility.Collapsed;
                    imageCaptureNormal.Visibility = System.Windows.Visibility.Collapsed;

                    pl_imageCaptureDim.Visibility = System.Windows.Visibility.Visible;
                    pl_imageCaptureClick.Visibility = System.Windows.Visibility.Collapsed;
                    pl_imageCaptureNormal.Visibility = System.Windows.Visibility.Collapsed;

                    pl_imageCaptureNormal.Opacity = 0;
                    pl_imageCaptureDim.Opacity = 1;
                }
                else
                {
                    imageCaptureDim.Visibility = System.Windows.Visibility.Visible;
                    imageCaptureClick.Visibility = System.Windows.Visibility.Collapsed;
                    imageCaptureNormal.Visibility = System.Windows.Visibility.Collapsed;

                    pl_imageCaptureDim.Visibility = System.Windows.Visibility.Collapsed;
                    pl_imageCaptureClick.Visibility = System.Windows.Visibility.Collapsed;
                    pl_imageCaptureNormal.Visibility = System.Windows.Visibility.Collapsed;

                    imageCaptureNormal.Opacity = 0;
                    imageCaptureDim.Opacity = 1;
                }
            }
            else
            {
                if (_isPlayback == true)
                {
                    imageCaptureDim.Visibility = System.Windows.Visibility.Collapsed;
                    imageCaptureClick.Visibility = System.Windows.Visibility.Collapsed;
                    imageCaptureNormal.Visibility = System.Windows.Visibility.Collapsed;

                    pl_imageCaptureDim.Visibility = System.Windows.Visibility.Collapsed;
                    pl_imageCaptureClick.Visibility = System.Windows.Visibility.Visible;
                    pl_imageCaptureNormal.Visibility = System.Windows.Visibility.Visible;

                    pl_imageCaptureNormal.Opacity = 1;
                    pl_imageCaptureDim.Opacity = 0;
                }
                else
                {
                    imageCaptureDim.Visibility = System.Windows.Visibility.Collapsed;
                    imageCaptureClick.Visibility = System.Windows.Visibility.Visible;
                    imageCaptureNormal.Visibility = System.Windows.Visibility.Visible;

                    pl_imageCaptureDim.Visibility = System.Windows.Visibility.Collapsed;
                    pl_imageCaptureClick.Visibility = System.Windows.Visibility.Collapsed;
                    pl_imageCaptureNormal.Visibility = System.Windows.Visibility.Collapsed;

                    imageCaptureNormal.Opacity = 1;
                    imageCaptureDim.Opacity = 0;
                }
            }
            Debug.WriteLine("capture SetButtonStatus End: " + val);
        }

        /// <summary>
        /// Shows the pressed look by hiding the normal image and showing the click image under it.
        /// </summary>
        private void imageCaptureNormal_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            imageCaptureNormal.Opacity = 0;
            imageCaptureClick.Opacity = 1;

            Debug.WriteLine("capture imageCaptureNormal_MouseLeftButtonDown ");
        }

        /// <summary>
        /// Restores the unpressed look, then runs the capture flow: disable the button, ask the
        /// peer to prepare, show the save dialog, and then request the snapshot or re-enable the
        /// button.
        /// </summary>
        private void imageCaptureNormal_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Debug.WriteLine("capture imageCaptureNormal_MouseLeftButtonUp Start");
            imageCaptureNormal.Opacity = 1;
            imageCaptureClick.Opacity = 0;

            bool? dialogResult = false;

            SetButtonStatus(false);

            // A new dialog is made for each click, so the file chosen now is the one the later
            // "EOS" write opens.
            _saveFileDialog = new SaveFileDialog();

            // "GetImage" is sent before the dialog opens, so the peer can prepare while the user
            // picks a file.
            _localMessageSender.SendAsync("GetImage");

            _saveFileDialog.DefaultExt = "*.bmp";
            _saveFileDialog.Filter = Strings.BITMAP_FILE + "(*.bmp)|*.bmp";
            _saveFileDialog.FilterIndex = 1;

            // Silverlight lets SaveFileDialog.ShowDialog run only from a user-started handler like
            // this one. If it throws, dialogResult stays false and the click counts as cancelled.
            try
            {
                dialogResult = _saveFileDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("capture ShowDialog Error : " + ex.ToString());
            }

            // The expression reads as dialogResult ?? true, so true and null both continue and
            // only false cancels.
            if (dialogResult ?? true == true)
            {
                _writeOK = true;
                Debug.WriteLine("capture started");

                SetButtonStatus(false);

                Debug.WriteLine("capture success");
                // The snapshot is requested only after a file is chosen; its chunks arrive later
                // in the message handler.
                _localMessageSender.SendAsync("JPEGSnapshotRequest");
            }
            else
            {
                Debug.WriteLine("capture cancelled");
                // On cancel the button is enabled again at once, because no "SaveEnd" round trip
                // will follow.
                SetButtonStatus(true);
                _writeOK = false;
            }

            Debug.WriteLine("capture imageCaptureNormal_MouseLeftButtonUp End");
        }

        /// <summary>
        /// Pressed look for the playback button, using the same opacity swap as the normal set.
        /// </summary>
        private void pl_imageCaptureNormal_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            pl_imageCaptureNormal.Opacity = 0;
            pl_imageCaptureClick.Opacity = 1;

            Debug.WriteLine("capture pl_imageCaptureNormal_MouseLeftButtonDown ");
        }

        /// <summary>
        /// Playback-mode copy of the capture flow; it follows the same steps as the normal button's
        /// mouse-up handler.
        /// </summary>
        private void pl_imageCaptureNormal_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            pl_imageCaptureNormal.Opacity = 1;
            pl_imageCaptureClick.Opacity = 0;

            bool? dialogResult = false;

            SetButtonStatus(false);

            _saveFileDialog = new SaveFileDialog();

            _localMessageSender.SendAsync("GetImage");

            _saveFileDialog.DefaultExt = "*.bmp";
            _saveFileDialog.Filter = Strings.BITMAP_FILE + "(*.bmp)|*.bmp";
            _saveFileDialog.FilterIndex = 1;

            try
            {
                dialogResult = _saveFileDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("capture ShowDialog Error : " + ex.ToString());
            }

            // As in the normal handler, a null result counts as confirmed and only false cancels.
            if (dialogResult ?? true == true)
            {
                _writeOK = true;
                Debug.WriteLine("capture started");

                SetButtonStatus(false);

                Debug.WriteLine("capture success");
                _localMessageSender.SendAsync("JPEGSnapshotRequest");
            }
            else
            {
                Debug.WriteLine("capture cancelled");
                SetButtonStatus(true);
                _writeOK = false;
            }

            Debug.WriteLine("capture pl_imageCaptureNormal_MouseLeftButtonUp ");
        }
    }
}
