using System.Security.Cryptography;

namespace BusinessCardReaderCommandLibrary
{
    /// <summary>
    /// CRC-32 (IEEE 802.3) as a HashAlgorithm, handed on to System.IO.Hashing. The hash comes
    /// low byte first.
    /// </summary>
    public class Crc32 : HashAlgorithm
    {
        private readonly System.IO.Hashing.Crc32 _crc = new System.IO.Hashing.Crc32();

        public Crc32()
        {
            HashSizeValue = 32;
        }

        public override void Initialize()
        {
            _crc.Reset();
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            _crc.Append(new System.ReadOnlySpan<byte>(array, ibStart, cbSize));
        }

        protected override byte[] HashFinal()
        {
            return _crc.GetHashAndReset();
        }
    }
}
