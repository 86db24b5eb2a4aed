using System;

namespace BusinessCardReaderCommandLibrary
{
    public static class Helpers
    {
        /// <summary>
        /// Returns a reversed copy; the array passed in is left as it is.
        /// </summary>
        public static byte[] ReverseByteArray(byte[] bytes)
        {
            var reversed = (byte[]) bytes.Clone();
            Array.Reverse(reversed);
            return reversed;
        }

        internal static byte[] SubArray(byte[] bytes, int offset, int count)
        {
            var part = new byte[count];
            Array.Copy(bytes, offset, part, 0, count);
            return part;
        }
    }
}
