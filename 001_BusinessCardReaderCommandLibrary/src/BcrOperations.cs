/*
 * Holds the reader's command codes, the request types that become a frame's data section, and the
 * decoders that turn a reply frame's data section into typed responses. The encoders write the
 * firmware-update command byte and the error byte, then append the caller's byte arrays exactly as
 * given, with no length checks. The decoders read fixed offsets from DataSectionBytes and convert
 * multi-byte fields from big-endian. DecodeGetStatus is the one decoder that takes the raw data
 * array instead of a BcrHidFrame.
 */
using System;
using System.Collections.Generic;

namespace BusinessCardReaderCommandLibrary
{
    /// <summary>
    /// The reader's commands, and the encoding of their requests and decoding of their replies.
    /// </summary>
    public static class BcrOperations
    {
        /// <summary>
        /// This is the byte at offset 2 of every frame. A parsed reply casts whatever byte it
        /// received to this type, so the value may match none of these members.
        /// </summary>
        public enum Command : byte
        {
            GetStatus = 0x01,
            SysInfo = 0x02,
            SetSystemStatus = 0x03,
            ReadCard = 0x10,
            FirmwareUpdate = 0x20
        }

        /// <summary>
        /// This selects what a ReadCard request asks for: the card's format and length, or a single
        /// numbered segment.
        /// </summary>
        public enum SubCommandReadCard : byte
        {
            GetCardInfoFromCard = 0x01,
            GetSegmentFromCard = 0x02
        }

        /// <summary>
        /// This is the state set with SetSystemStatus and the first byte of a SysInfo reply.
        /// </summary>
        public enum SystemStates : byte
        {
            Application = 0x01,
            Bootloader = 0x02
        }

        public enum CardReadyInfo : byte
        {
            NotReady = 0x00,
            Ready = 0x01
        }

        public enum CardFormatInfo : byte
        {
            UnrecognizedFormat = 0x00,
            CompressedVCardRdf = 0x01
        }

        /// <summary>
        /// This is the first data byte of both firmware-update requests, and the matching replies
        /// carry it back as their first byte.
        /// </summary>
        public enum CommandFirmwareUpdate : byte
        {
            SetFileInfo = 0x01,
            FlashSegment = 0x02
        }

        public enum FirmwareUpdateErrorType : byte
        {
            None = 0x00,
            SegmentOutOfOrder = 0x01,
            CrcMismatch = 0x02
        }

        /// <summary>
        /// Multi-byte fields are given big-endian.
        /// </summary>
        public class RequestFirmwareUpdateSetFileInfo
        {
            public CommandFirmwareUpdate FirmwareUpdateCommand { get; set; }
            public FirmwareUpdateErrorType FirmwareUpdateError { get; set; }
            /// <summary>
            /// FileSize, StartApplicationAddress and Crc32 are appended in that order after the two
            /// leading bytes. They must already be big-endian and of the sizes the device expects.
            /// </summary>
            public byte[] FileSize { get; set; }
            public byte[] StartApplicationAddress { get; set; }
            public byte[] Crc32 { get; set; }
        }

        /// <summary>
        /// SegmentNumber is given big-endian.
        /// </summary>
        public class RequestFirmwareUpdateFlashSegment
        {
            public CommandFirmwareUpdate FirmwareUpdateCommand { get; set; }
            public FirmwareUpdateErrorType FirmwareUpdateError { get; set; }
            public byte[] SegmentNumber { get; set; }
            public byte[] SegmentData { get; set; }
        }

        public class ResponseGetStatus
        {
            public CardReadyInfo CardReady { get; set; }
        }

        public class ResponseReadCardGetCardInfo
        {
            public CardFormatInfo CardFormat { get; set; }
            public int Length { get; set; }
        }

        public class ResponseReadCardGetSegment
        {
            public ushort SegmentNumber { get; set; }
            public byte[] SegmentData { get; set; }
        }

        public class ResponseSysInfo
        {
            public SystemStates SystemState { get; set; }
            public ushort VendorId { get; set; }
            public ushort ProductId { get; set; }
        }

        public class ResponseFirmwareUpdateSetFileInfo
        {
            public CommandFirmwareUpdate FirmwareUpdateCommand { get; set; }
            public FirmwareUpdateErrorType FirmwareUpdateError { get; set; }
        }

        public class ResponseFirmwareUpdateFlashSegment
        {
            public CommandFirmwareUpdate FirmwareUpdateCommand { get; set; }
            public FirmwareUpdateErrorType FirmwareUpdateError { get; set; }
            public ushort SegmentNumber { get; set; }
        }

        /// <summary>
        /// Example: SetFileInfo, None and three 4-byte fields give 0x01 0x00 followed by 12 bytes,
        /// 14 bytes in all. A null array field makes AddRange throw ArgumentNullException.
        /// </summary>
        public static byte[] EncodeFirmwareUpdateSetFileInfo(RequestFirmwareUpdateSetFileInfo request)
        {
            var data = new List<byte> {(byte) request.FirmwareUpdateCommand, (byte) request.FirmwareUpdateError};
            data.AddRange(request.FileSize);
            data.AddRange(request.StartApplicationAddress);
            data.AddRange(request.Crc32);
            return data.ToArray();
        }

        /// <summary>
        /// The layout is command, error, the SegmentNumber bytes, then SegmentData. A 2-byte number
        /// and 512 data bytes give a 516-byte section.
        /// </summary>
        public static byte[] EncodeCommandFirmwareUpdateFlashSegment(RequestFirmwareUpdateFlashSegment request)
        {
            var data = new List<byte> {(byte) request.FirmwareUpdateCommand, (byte) request.FirmwareUpdateError};
            data.AddRange(request.SegmentNumber);
            data.AddRange(request.SegmentData);
            return data.ToArray();
        }

        /// <summary>
        /// Data section: card ready (1 byte).
        /// </summary>
        public static ResponseGetStatus DecodeGetStatus(byte[] data)
        {
            // An empty data section throws IndexOutOfRangeException here instead of returning a
            // default value.
            return new ResponseGetStatus {CardReady = (CardReadyInfo) data[0]};
        }

        /// <summary>
        /// Data section: card format (1 byte), card length (4 bytes).
        /// </summary>
        public static ResponseReadCardGetCardInfo DecodeReadCardGetCardInfo(BcrHidFrame frame)
        {
            var data = frame.DataSectionBytes;
            // Bytes 1 to 4 are reversed before BitConverter.ToInt32, so on a little-endian host
            // 0x00 0x00 0x02 0xBC reads as 700. A section shorter than 5 bytes makes SubArray
            // throw.
            return new ResponseReadCardGetCardInfo
                {
                    CardFormat = (CardFormatInfo) data[0],
                    Length = BitConverter.ToInt32(Helpers.ReverseByteArray(Helpers.SubArray(data, 1, 4)), 0)
                };
        }

        /// <summary>
        /// Data section: segment number (2 bytes), then the segment's bytes.
        /// </summary>
        public static ResponseReadCardGetSegment DecodeReadCardGetSegment(BcrHidFrame frame)
        {
            var data = frame.DataSectionBytes;
            // Everything after the 2-byte number is segment data. A section of exactly 2 bytes
            // gives an empty SegmentData, and a shorter one throws.
            return new ResponseReadCardGetSegment
                {
                    SegmentNumber = ToUInt16(data, 0),
                    SegmentData = Helpers.SubArray(data, 2, data.Length - 2)
                };
        }

        /// <summary>
        /// Data section: system state (1 byte), vendor id (2 bytes), product id (2 bytes).
        /// </summary>
        public static ResponseSysInfo DecodeSysInfo(BcrHidFrame frame)
        {
            var data = frame.DataSectionBytes;
            // The vendor id is bytes 1 and 2 and the product id bytes 3 and 4. For example, 0x23
            // 0x98 reads as 9112.
            return new ResponseSysInfo
                {
                    SystemState = (SystemStates) data[0],
                    VendorId = ToUInt16(data, 1),
                    ProductId = ToUInt16(data, 3)
                };
        }

        /// <summary>
        /// Data section: firmware update command (1 byte), error (1 byte).
        /// </summary>
        public static ResponseFirmwareUpdateSetFileInfo DecodeFirmwareUpdateSetFileInfo(BcrHidFrame frame)
        {
            var data = frame.DataSectionBytes;
            // No length check is made, so a data section under 2 bytes throws
            // IndexOutOfRangeException.
            return new ResponseFirmwareUpdateSetFileInfo
                {
                    FirmwareUpdateCommand = (CommandFirmwareUpdate) data[0],
                    FirmwareUpdateError = (FirmwareUpdateErrorType) data[1]
                };
        }

        /// <summary>
        /// Data section: firmware update command (1 byte), error (1 byte), segment number (2 bytes).
        /// </summary>
        public static ResponseFirmwareUpdateFlashSegment DecodeFirmwareUpdateFlashSegment(BcrHidFrame frame)
        {
            var data = frame.DataSectionBytes;
            // The segment number echoes the request's, which lets a caller pair each reply with
            // the segment it sent.
            return new ResponseFirmwareUpdateFlashSegment
                {
                    FirmwareUpdateCommand = (CommandFirmwareUpdate) data[0],
                    FirmwareUpdateError = (FirmwareUpdateErrorType) data[1],
                    SegmentNumber = ToUInt16(data, 2)
                };
        }

        /// <summary>
        /// Copies two bytes at offset and reverses them, then reads them with BitConverter. On a
        /// little-endian host this gives the big-endian value: 0x01 0x02 yields 258.
        /// </summary>
        private static ushort ToUInt16(byte[] data, int offset)
        {
            return BitConverter.ToUInt16(Helpers.ReverseByteArray(Helpers.SubArray(data, offset, 2)), 0);
        }
    }
}
