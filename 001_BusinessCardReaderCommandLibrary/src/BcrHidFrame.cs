using System;
using System.Collections.Generic;

namespace BusinessCardReaderCommandLibrary
{
    /// <summary>
    /// One command or reply frame: sync bytes 0x42 0x43, command, acknowledge byte, data length
    /// (4 bytes), data section, CRC32 of command through data section (4 bytes), end byte 0x03.
    /// Multi-byte fields are big-endian.
    /// </summary>
    public class BcrHidFrame
    {
        private const byte SyncByte1 = 0x42;
        private const byte SyncByte2 = 0x43;
        private const byte EndByte = 0x03;
        private const byte AcknowledgeByte = 0x06;
        private const int HeaderSize = 8;
        private const int MinimumFrameSize = 13;

        public byte[] DataSectionBytes { get; private set; }

        /// <summary>
        /// The whole frame as it goes over the wire.
        /// </summary>
        public byte[] Bytes { get; private set; }

        /// <summary>
        /// True when the device answered with ACK (0x06); frames sent to the device carry 0x00.
        /// </summary>
        public bool IsAcknowledged
        {
            get { return Bytes[3] == AcknowledgeByte; }
        }

        public BcrHidFrame(BcrOperations.Command command, byte[] data)
            : this(command, 0x00, data)
        {
        }

        private BcrHidFrame(BcrOperations.Command command, byte acknowledge, byte[] data)
        {
            DataSectionBytes = data;

            var bytes = new List<byte> {SyncByte1, SyncByte2, (byte) command, acknowledge};
            bytes.AddRange(Helpers.ReverseByteArray(BitConverter.GetBytes(data.Length)));
            bytes.AddRange(data);
            bytes.AddRange(Helpers.ReverseByteArray(new Crc32().ComputeHash(bytes.ToArray(), 2, bytes.Count - 2)));
            bytes.Add(EndByte);
            Bytes = bytes.ToArray();
        }

        /// <summary>
        /// Cuts the frame into output reports of a report byte (0) and packetSize frame bytes, the
        /// last one zero padded.
        /// </summary>
        public List<byte[]> GetBcrHidFramePackets(int packetSize)
        {
            var packets = new List<byte[]>();
            for (var offset = 0; offset < Bytes.Length; offset += packetSize)
            {
                var packet = new byte[packetSize + 1];
                Array.Copy(Bytes, offset, packet, 1, Math.Min(packetSize, Bytes.Length - offset));
                packets.Add(packet);
            }
            return packets;
        }

        /// <summary>
        /// Parses a frame from the bytes received so far; bytes after the end byte are ignored.
        /// Returns null while the frame is incomplete or when it does not check out.
        /// </summary>
        public static BcrHidFrame CreateFrameFromFullData(byte[] bytes)
        {
            if (bytes.Length < MinimumFrameSize || bytes[0] != SyncByte1 || bytes[1] != SyncByte2)
                return null;

            var dataLength = BitConverter.ToInt32(Helpers.ReverseByteArray(Helpers.SubArray(bytes, 4, 4)), 0);
            if (dataLength < 0 || bytes.Length - MinimumFrameSize < dataLength)
                return null;

            var crc = Helpers.ReverseByteArray(new Crc32().ComputeHash(bytes, 2, HeaderSize - 2 + dataLength));
            for (var i = 0; i < 4; i++)
                if (bytes[HeaderSize + dataLength + i] != crc[i])
                    return null;

            if (bytes[HeaderSize + dataLength + 4] != EndByte)
                return null;

            return new BcrHidFrame((BcrOperations.Command) bytes[2], bytes[3], Helpers.SubArray(bytes, HeaderSize, dataLength));
        }
    }
}
