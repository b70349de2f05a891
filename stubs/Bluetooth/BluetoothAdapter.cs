/*
 * Stand-in for the WinRT Windows.Devices.Bluetooth.BluetoothAdapter, which is not served for net48:
 * GetDefaultAsync gives an adapter whose BluetoothAddress is the 48-bit hardware address of this
 * machine's first network interface that has one (0 when it has none).
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Windows.Devices.Bluetooth
{
    public class BluetoothAdapter
    {
        public ulong BluetoothAddress { get; private set; }

        public static Task<BluetoothAdapter> GetDefaultAsync()
        {
            return Task.Run(() =>
            {
                byte[] mac = NetworkInterface.GetAllNetworkInterfaces()
                    .Select(n => n.GetPhysicalAddress().GetAddressBytes())
                    .FirstOrDefault(b => b.Length == 6 && b.Any(x => x != 0)) ?? new byte[6];
                return new BluetoothAdapter { BluetoothAddress = mac.Aggregate(0UL, (a, b) => (a << 8) | b) };
            });
        }
    }
}
