/*
 * Checks that calls made through TccpLibHelper come back as events on TccpLibCallbackHelper, with
 * raw values turned into the program's constants. Each test subscribes handlers to the shared
 * callback helper, makes its calls and unsubscribes in a finally block, so later tests don't
 * receive its events. The session test records events as strings to check both their order and
 * their arguments. The hotspot test waits on a TaskCompletionSource because its answer arrives
 * later. The storage test compares the reported total with what df prints for the phone folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using ObreRen.Constant;
using ObreRen.Utils;
using VelroRen.Module;
using Windows.Devices.Bluetooth;
using Xunit;

namespace VelroRen.Tests
{
    /// <summary>
    /// The library's answers reach the callback helper's events, with their codes mapped.
    /// </summary>
    public class TccpCallbackTests : IDisposable
    {
        /// <summary>
        /// Its constructor sets the phone folder, whose disk the storage test measures.
        /// </summary>
        private readonly TestFolder folder = new TestFolder();

        public void Dispose()
        {
            folder.Dispose();
        }

        [Fact]
        public void TheSessionAnswersReachTheirEventsInOrder()
        {
            List<string> events = new List<string>();
            TccpLibCallbackHelper helper = TccpLibCallbackHelper.Instance;
            // Each handler appends a short tag, so a single list captures both the order of events
            // and their arguments.
            TccpLibCallbackHelper.OnTccpConnectSuccessCallbackEvent connected = () => events.Add("connected");
            TccpLibCallbackHelper.OnVideoPreviewCallbackEvent video = (port, eventPort, width, height, type, rotation, extra, navMode) => events.Add($"video {port} {width}x{height} {navMode}");
            TccpLibCallbackHelper.OnAudioPlayCallbackEvent audio = port => events.Add($"audio {port}");
            TccpLibCallbackHelper.OnStopPlayCallbackEvent stopped = port => events.Add($"stopped {port}");
            TccpLibCallbackHelper.OnTearDownCallbackEvent tornDown = () => events.Add("torn down");
            helper.OnTccpConnectSuccessCallback += connected;
            helper.OnVideoPreviewCallback += video;
            helper.OnAudioPlayCallback += audio;
            helper.OnStopPlayCallback += stopped;
            helper.OnTearDownCallback += tornDown;
            try
            {
                // The four calls run back to back with no waits, and the assertion expects every
                // event to have been raised by the time TearDown returns.
                TccpLibHelper.Instance.Connect("127.0.0.1", 9452);
                TccpLibHelper.Instance.OpenMainScreen();
                TccpLibHelper.Instance.NotifyStreamClosed(9453);
                TccpLibHelper.Instance.TearDown();
            }
            finally
            {
                helper.OnTccpConnectSuccessCallback -= connected;
                helper.OnVideoPreviewCallback -= video;
                helper.OnAudioPlayCallback -= audio;
                helper.OnStopPlayCallback -= stopped;
                helper.OnTearDownCallback -= tornDown;
            }
            // Expected order: connect; video on 9453 and audio on 9454 after opening the main
            // screen; a second video event and then the stop for 9453 after the stream is closed;
            // then teardown.
            Assert.Equal(new[] { "connected", "video 9453 1080x2400 EMBBED", "audio 9454", "video 9453 1080x2400 EMBBED", "stopped 9453", "torn down" }, events);
        }

        [Fact]
        public void ARotationReachesItsEventAsTheMappedOrientation()
        {
            object[] received = null;
            // Boxes the three arguments so that one Assert.Equal checks the id, the mapped
            // orientation and the window flag together.
            TccpLibCallbackHelper.OnRotateScreenCallbackEvent record = (id, orientation, rotationWindow) => received = new object[] { id, orientation, rotationWindow };
            TccpLibCallbackHelper.Instance.OnRotateScreenCallback += record;
            try
            {
                TccpLibHelper.Instance.RotateScreen(7, 3);
            }
            finally
            {
                TccpLibCallbackHelper.Instance.OnRotateScreenCallback -= record;
            }
            // The raw rotation value 3 must arrive as SCREEN_ORIENTATION_REVERSE_PORTRAIT, and the
            // window flag is expected to be true.
            Assert.Equal(new object[] { 7, TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_REVERSE_PORTRAIT, true }, received);
        }

        [Fact]
        public async Task TheHotspotAnswersReachTheirEventWithTheirState()
        {
            TaskCompletionSource<Tuple<string, TccpLibConstant.OPEN_AP_STATE>> opened = new TaskCompletionSource<Tuple<string, TccpLibConstant.OPEN_AP_STATE>>();
            // TrySetResult keeps only the first answer and ignores any later ones on the same
            // source.
            TccpLibCallbackHelper.OnOpenApResultCallbackEvent record = (ssid, password, bssid, state) => opened.TrySetResult(Tuple.Create(bssid, state));
            TccpLibCallbackHelper.Instance.OnOpenApResultCallback += record;
            try
            {
                TccpLibHelper.Instance.OpenAP();
                // Fails after ten seconds instead of hanging if no answer comes.
                Assert.Same(opened.Task, await Task.WhenAny(opened.Task, Task.Delay(10000)));
                ulong address = (await BluetoothAdapter.GetDefaultAsync()).BluetoothAddress;
                // The bssid must be the default Bluetooth adapter's address, turned into bytes and
                // formatted by BitConverter as hex pairs separated by dashes.
                Assert.Equal(Tuple.Create(BitConverter.ToString(BluetoothUtil.GetBluetoothAddressInByte(address)), TccpLibConstant.OPEN_AP_STATE.SUCCESS), await opened.Task);

                // A new source is needed because the first one has already completed. After
                // CloseAP, QueryApInfo must report FAILED.
                opened = new TaskCompletionSource<Tuple<string, TccpLibConstant.OPEN_AP_STATE>>();
                TccpLibHelper.Instance.CloseAP();
                TccpLibHelper.Instance.QueryApInfo();
                Assert.Equal(TccpLibConstant.OPEN_AP_STATE.FAILED, (await opened.Task).Item2);
            }
            finally
            {
                TccpLibCallbackHelper.Instance.OnOpenApResultCallback -= record;
            }
        }

        [Fact]
        public void TheStorageAnswerReachesItsEventWithTheDiskFigures()
        {
            long used = -1;
            long total = -1;
            TccpLibCallbackHelper.OnGetStorageSizeCallbackEvent record = (u, t) => { used = u; total = t; };
            TccpLibCallbackHelper.Instance.OnGetStorageSizeCallback += record;
            try
            {
                TccpLibHelper.Instance.RequestStorageSize();
            }
            finally
            {
                TccpLibCallbackHelper.Instance.OnGetStorageSizeCallback -= record;
            }
            // df -B1 --output=size prints a header line and then the size in bytes of the file
            // system holding the phone folder, so the last line is parsed.
            Process df = Process.Start(new ProcessStartInfo("df", "-B1 --output=size \"" + folder.Phone + "\"") { RedirectStandardOutput = true, UseShellExecute = false });
            string[] lines = df.StandardOutput.ReadToEnd().Trim().Split('\n');
            df.WaitForExit();
            Assert.Equal(long.Parse(lines[lines.Length - 1].Trim()), total);
            // Used space is only checked to lie between 1 and the total, because it can change
            // between the answer and this check.
            Assert.InRange(used, 1, total);
        }
    }
}
