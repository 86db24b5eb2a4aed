// Stand-in for the business card reader, a device: a simulated reader in a folder. A card waits in
// it while a *.card file lies there (oldest first); it answers each complete command frame at once
// with a reply frame in 64-byte input reports, and NAK where it can't serve the command.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Hashing;
using System.Linq;

namespace UsbLibrary
{
    public class SpecifiedDevice
    {
        private const int ReportSize = 64;
        private const int SegmentSize = 512;
        private const byte Ack = 0x06;
        private const byte Nak = 0x15;
        private const byte GetStatus = 0x01, SysInfo = 0x02, SetSystemStatus = 0x03, ReadCard = 0x10, FirmwareUpdate = 0x20;

        private readonly UsbHidDevice _device;
        private readonly string _folder;
        private readonly List<byte> _received = new List<byte>();
        private byte _systemState = 0x01;
        private byte[] _firmwareInfo;
        private int _nextSegment;

        internal SpecifiedDevice(UsbHidDevice device, string folder)
        {
            _device = device;
            _folder = folder;
        }

        private string FirmwareFile
        {
            get { return Path.Combine(_folder, "firmware.bin"); }
        }

        /// <summary>
        /// Takes one output report (report byte first); a frame (sync 0x42 0x43, command, ack,
        /// length (4), data, CRC32 (4), end 0x03, big-endian) is answered once it is complete.
        /// </summary>
        public void SendData(byte[] report)
        {
            _received.AddRange(report.Skip(1));
            _device.RaiseDataSend();

            var frame = _received.ToArray();
            if (frame[0] != 0x42 || frame[1] != 0x43)
            {
                _received.Clear();
                return;
            }
            var length = (int) Number(frame, 4, 4);
            if (frame.Length < 13 + length) return;

            _received.Clear();
            if (Crc(frame.Skip(2).Take(6 + length).ToArray()) != Number(frame, 8 + length, 4)) return;
            Reply(frame[2], Answer(frame[2], frame.Skip(8).Take(length).ToArray()));
        }

        private byte[] Answer(byte command, byte[] data)
        {
            switch (command)
            {
                case GetStatus:
                    return new[] {(byte) (NextCard() != null ? 0x01 : 0x00)};
                case SysInfo:
                    return new[] {_systemState}.Concat(Bytes(_device.VendorId, 2)).Concat(Bytes(_device.ProductId, 2)).ToArray();
                case SetSystemStatus:
                    _systemState = data[0];
                    return new byte[0];
                case ReadCard:
                    return data[0] == 0x01 ? CardInfo() : Segment((int) Number(data, 2, 2));
                case FirmwareUpdate:
                    return data[0] == 0x01 ? SetFileInfo(data) : FlashSegment(data);
                default:
                    return null;
            }
        }

        private string NextCard()
        {
            return Directory.GetFiles(_folder, "*.card").OrderBy(File.GetLastWriteTimeUtc).ThenBy(f => f).FirstOrDefault();
        }

        /// <summary>
        /// Format (0x01 gzip, else 0x00) and length; the reader gives back a card it can't read.
        /// </summary>
        private byte[] CardInfo()
        {
            var card = NextCard();
            if (card == null) return null;
            var bytes = File.ReadAllBytes(card);
            var recognised = bytes.Length >= 2 && bytes[0] == 0x1F && bytes[1] == 0x8B;
            if (!recognised) File.Delete(card);
            return new[] {(byte) (recognised ? 0x01 : 0x00)}.Concat(Bytes(bytes.Length, 4)).ToArray();
        }

        /// <summary>
        /// Segment number and its slice of the card; the card leaves the reader after its last one.
        /// </summary>
        private byte[] Segment(int segment)
        {
            var card = NextCard();
            if (card == null) return null;
            var bytes = File.ReadAllBytes(card);
            if (segment * SegmentSize >= bytes.Length) return null;
            if ((segment + 1) * SegmentSize >= bytes.Length) File.Delete(card);
            return Bytes(segment, 2).Concat(bytes.Skip(segment * SegmentSize).Take(SegmentSize)).ToArray();
        }

        /// <summary>
        /// Keeps file size, start address and CRC32 for the segments that follow.
        /// </summary>
        private byte[] SetFileInfo(byte[] data)
        {
            _firmwareInfo = data.Skip(2).Take(12).ToArray();
            _nextSegment = 0;
            File.WriteAllBytes(FirmwareFile, new byte[0]);
            return new byte[] {data[0], 0x00};
        }

        /// <summary>
        /// Error 0x01 for a segment out of order, 0x02 when the whole file's CRC32 does not match.
        /// </summary>
        private byte[] FlashSegment(byte[] data)
        {
            if (_firmwareInfo == null) return null;
            var segment = (int) Number(data, 2, 2);
            byte error = 0x01;
            if (segment == _nextSegment)
            {
                using (var file = new FileStream(FirmwareFile, FileMode.Append))
                    file.Write(data, 4, data.Length - 4);
                _nextSegment++;
                var written = File.ReadAllBytes(FirmwareFile);
                var complete = written.Length >= Number(_firmwareInfo, 0, 4);
                error = (byte) (complete && Crc(written) != Number(_firmwareInfo, 8, 4) ? 0x02 : 0x00);
            }
            return new[] {data[0], error}.Concat(Bytes(segment, 2)).ToArray();
        }

        private void Reply(byte command, byte[] data)
        {
            var body = new[] {command, data == null ? Nak : Ack}.Concat(Bytes((data ?? new byte[0]).Length, 4)).Concat(data ?? new byte[0]).ToArray();
            var frame = new byte[] {0x42, 0x43}.Concat(body).Concat(Bytes(Crc(body), 4)).Concat(new byte[] {0x03}).ToArray();
            for (var offset = 0; offset < frame.Length; offset += ReportSize)
            {
                var report = new byte[ReportSize + 1];
                Array.Copy(frame, offset, report, 1, Math.Min(ReportSize, frame.Length - offset));
                _device.RaiseDataRecieved(report);
            }
        }

        private static uint Crc(byte[] bytes)
        {
            return Crc32.HashToUInt32(bytes);
        }

        private static uint Number(byte[] bytes, int offset, int count)
        {
            uint value = 0;
            for (var i = 0; i < count; i++) value = (value << 8) | bytes[offset + i];
            return value;
        }

        private static byte[] Bytes(long value, int count)
        {
            var bytes = new byte[count];
            for (var i = count - 1; i >= 0; i--, value >>= 8) bytes[i] = (byte) value;
            return bytes;
        }
    }
}
