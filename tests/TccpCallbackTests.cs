using System;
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
    /// Job 9: the library's answers reach the callback helper's events, with their codes mapped.
    /// </summary>
    public class TccpCallbackTests : IDisposable
    {
        private readonly TestFolder folder = new TestFolder();

        public void Dispose()
        {
            folder.Dispose();
        }

        [Fact]
        public void ARotationReachesItsEventAsTheMappedOrientation()
        {
            object[] received = null;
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
            Assert.Equal(new object[] { 7, TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_REVERSE_PORTRAIT, true }, received);
        }

        [Fact]
        public async Task TheHotspotAnswersReachTheirEventWithTheirState()
        {
            TaskCompletionSource<Tuple<string, TccpLibConstant.OPEN_AP_STATE>> opened = new TaskCompletionSource<Tuple<string, TccpLibConstant.OPEN_AP_STATE>>();
            TccpLibCallbackHelper.OnOpenApResultCallbackEvent record = (ssid, password, bssid, state) => opened.TrySetResult(Tuple.Create(bssid, state));
            TccpLibCallbackHelper.Instance.OnOpenApResultCallback += record;
            try
            {
                TccpLibHelper.Instance.OpenAP();
                Assert.Same(opened.Task, await Task.WhenAny(opened.Task, Task.Delay(10000)));
                ulong address = (await BluetoothAdapter.GetDefaultAsync()).BluetoothAddress;
                Assert.Equal(Tuple.Create(BitConverter.ToString(BluetoothUtil.GetBluetoothAddressInByte(address)), TccpLibConstant.OPEN_AP_STATE.SUCCESS), opened.Task.Result);

                opened = new TaskCompletionSource<Tuple<string, TccpLibConstant.OPEN_AP_STATE>>();
                TccpLibHelper.Instance.CloseAP();
                TccpLibHelper.Instance.QueryApInfo();
                Assert.Equal(TccpLibConstant.OPEN_AP_STATE.FAILED, opened.Task.Result.Item2);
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
            Process df = Process.Start(new ProcessStartInfo("df", "-B1 --output=size \"" + folder.Phone + "\"") { RedirectStandardOutput = true, UseShellExecute = false });
            string[] lines = df.StandardOutput.ReadToEnd().Trim().Split('\n');
            df.WaitForExit();
            Assert.Equal(long.Parse(lines[lines.Length - 1].Trim()), total);
            Assert.InRange(used, 1, total);
        }
    }
}
