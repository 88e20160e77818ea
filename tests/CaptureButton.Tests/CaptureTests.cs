using System;
using System.IO;
using System.Windows;
using Silverlight;
using Stubs;
using Xunit;

namespace CaptureButton.Tests
{
    // One plug-in runs in a process, as for a page: these tests, in one class, load it one after another.
    public class CaptureTests : IDisposable
    {
        /// <summary>
        /// Seen text of the enabled, resting button: no size is set, so both stay NaN, the click
        /// image shows at opacity 0 and the normal image at 1.
        /// </summary>
        private const string Enabled = "NaNxNaN: imageCaptureClick 0, imageCaptureNormal 1";

        /// <summary>
        /// 25000 bytes encode to 33336 base64 characters, so the player answers with pieces of
        /// 10000, 10000, 10000 and 3336, then EOS.
        /// </summary>
        private readonly byte[] _frame = new byte[25000];
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private readonly StringWriter _console = new StringWriter();
        private VideoPlayer _player;

        public CaptureTests()
        {
            new Random(1).NextBytes(_frame);
            Console.SetOut(_console);
        }

        public void Dispose() => Directory.Delete(_folder, true);

        private void Load(string initParams)
        {
            PlugIn.Load<App>(initParams);
            // The player is made after Load, which clears the listening receivers and sets the
            // InitParams from which the player takes its channel names.
            _player = new VideoPlayer(_frame, Application.Current.Host.InitParams);
        }

        // Presses and releases the image; the save dialog, if it opens, gets the answer given.
        private void Click(string name, string answer)
        {
            // The save dialog reads one line; an empty answer is Cancel.
            Console.SetIn(new StringReader(answer + "\n"));
            PlugIn.Press(name);
            PlugIn.Release(name);
        }

        [Fact]
        public void LiveCaptureSavesTheFrame()
        {
            Load("jpegUUID=cam1JPEG,snapUUID=cam1Snap");
            string file = Path.Combine(_folder, "frame.bmp");
            Console.SetIn(new StringReader(file + "\n"));
            PlugIn.Press("imageCaptureNormal");
            // While pressed, the click image is at opacity 1 and the normal one at 0.
            Assert.Contains("imageCaptureClick 1, imageCaptureNormal 0", PlugIn.Seen());
            PlugIn.Release("imageCaptureNormal");
            Assert.Contains("Save as Bitmap file(*.bmp)|*.bmp", _console.ToString());
            Assert.Equal(_frame, File.ReadAllBytes(file));
            Assert.Equal(new[] { "GetImage", "JPEGSnapshotRequest", "SaveEnd" }, _player.Received);
            Assert.Equal(Enabled, PlugIn.Seen());
        }

        [Fact]
        public void CancelSendsNoSnapshotRequest()
        {
            Load("");
            Click("imageCaptureNormal", "");
            Assert.Equal(new[] { "GetImage" }, _player.Received);
            Assert.Equal(Enabled, PlugIn.Seen());
        }

        [Fact]
        public void FailedSaveShowsTheMessageBox()
        {
            Load("");
            // The subfolder missing is never created, so the save fails, yet the player still gets
            // the request and SaveEnd.
            Click("imageCaptureNormal", Path.Combine(_folder, "missing", "frame.bmp"));
            Assert.Contains("MessageBox: Fail bitmap file save. ", _console.ToString());
            Assert.Equal(new[] { "GetImage", "JPEGSnapshotRequest", "SaveEnd" }, _player.Received);
            Assert.Equal(Enabled, PlugIn.Seen());
        }

        [Fact]
        public void LevelThreeShowsTheDimmedButtonThatNoPressReaches()
        {
            Load("level=3");
            Assert.Equal("NaNxNaN: imageCaptureDim 1, pl_imageCaptureDim 1", PlugIn.Seen());
            Click("imageCaptureNormal", Path.Combine(_folder, "frame.bmp"));
            Assert.Empty(_player.Received);
            Assert.DoesNotContain("Save as", _console.ToString());
        }

        [Fact]
        public void PlaybackCapturesOnlyWhilePageScriptEnablesIt()
        {
            Load("isPlayback=true");
            string file = Path.Combine(_folder, "frame.bmp");
            Assert.Equal("61x28: pl_imageCaptureDim 1", PlugIn.Seen());
            Click("pl_imageCaptureNormal", file);
            Assert.Empty(_player.Received);
            PlugIn.Call("CaptureButtonControl", "EnableButton");
            Click("pl_imageCaptureNormal", file);
            Assert.Equal(_frame, File.ReadAllBytes(file));
            Assert.Equal("61x28: pl_imageCaptureClick 0, pl_imageCaptureNormal 1", PlugIn.Seen());
            PlugIn.Call("CaptureButtonControl", "DisableButton");
            Assert.Equal("61x28: pl_imageCaptureDim 1", PlugIn.Seen());
        }

        [Fact]
        public void RightClickOpensNoPlugInMenu()
        {
            Load("");
            Assert.False(PlugIn.RightClick());
            Assert.False(PlugIn.RightClick("imageCaptureNormal"));
        }
    }
}
