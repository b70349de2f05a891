namespace ObreRen.Utils
{
    public static class BluetoothUtil
    {
        /// <summary>
        /// The six bytes of a Bluetooth address, most significant first.
        /// </summary>
        public static byte[] GetBluetoothAddressInByte(ulong address)
        {
            byte[] bytes = new byte[6];
            for (int i = 0; i < 6; i++)
            {
                bytes[i] = (byte)(address >> (8 * (5 - i)));
            }
            return bytes;
        }
    }
}
