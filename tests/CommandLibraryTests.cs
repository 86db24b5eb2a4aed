/*
 * Runs the command library against a reader that is a temporary folder named in BCR_READER_DIR.
 * The reader counts as attached while the folder exists, and a *.card file in it is a waiting
 * card. Each test calls Attach for a new BusinessCardReaderCommunication, sends commands, then
 * checks typed replies, exceptions and the files left in the folder. Parallel runs are disabled
 * because every test writes the same process-wide environment variable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BusinessCardReaderCommandLibrary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BusinessCardReader.Tests
{
    public class CommandLibraryTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own empty folder.
        /// </summary>
        private readonly string _reader = Path.Combine(Path.GetTempPath(), "bcr-test-" + Guid.NewGuid().ToString("N"));

        public CommandLibraryTests()
        {
            Directory.CreateDirectory(_reader);
            // This must be set before Attach runs. SendingWithoutAReaderFails overwrites it with a
            // path that does not exist.
            Environment.SetEnvironmentVariable("BCR_READER_DIR", _reader);
        }

        /// <summary>
        /// The reader as a caller sets it up: the program's vendor and product ids, then RegisterHandle.
        /// </summary>
        private static BusinessCardReaderCommunication Attach()
        {
            var bcc = new BusinessCardReaderCommunication(9112, 2);
            bcc.RegisterHandle(IntPtr.Zero);
            return bcc;
        }

        /// <summary>
        /// Pumps Windows messages every 20 ms until done holds or 5 seconds pass, then asserts
        /// done. A reader change that never comes therefore fails the test instead of hanging it.
        /// </summary>
        internal static void PumpUntil(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        /// <summary>
        /// Fills length random bytes seeded by length, so each length always gives the same
        /// content. It then sets the first byte and sets the second to 0x8B, so 0x1F gives a gzip
        /// header and other first bytes do not. The file name is fixed, so a later call replaces
        /// the card.
        /// </summary>
        private byte[] InsertCard(int length, byte first)
        {
            var bytes = new byte[length];
            new Random(length).NextBytes(bytes);
            bytes[0] = first;
            bytes[1] = 0x8B;
            File.WriteAllBytes(Path.Combine(_reader, "1.card"), bytes);
            return bytes;
        }

        [Fact]
        public void ReaderFolderArrivingAndLeavingConnectsAndDisconnects()
        {
            var bcc = Attach();
            Assert.True(bcc.IsConnected);
            var events = "";
            bcc.BcrHidDeviceConnected += delegate { events += "+"; };
            bcc.BcrHidDeviceDisconnected += delegate { events += "-"; };

            // Deleting the folder and creating it again must raise exactly one disconnect and then
            // one connect, and these show up only while messages are pumped.
            Directory.Delete(_reader, true);
            PumpUntil(() => !bcc.IsConnected);
            Directory.CreateDirectory(_reader);
            PumpUntil(() => bcc.IsConnected);

            Assert.Equal("-+", events);
        }

        [Fact]
        public void GetStatusIsReadyOnlyWithACard()
        {
            var bcc = Attach();
            Assert.Equal(BcrOperations.CardReadyInfo.NotReady, bcc.ExecGetStatus().CardReady);
            InsertCard(100, 0x1F);
            Assert.Equal(BcrOperations.CardReadyInfo.Ready, bcc.ExecGetStatus().CardReady);
        }

        [Fact]
        public void CardInfoGivesFormatAndLength()
        {
            var bcc = Attach();
            InsertCard(700, 0x1F);
            var info = bcc.ExecReadCardGetCardInfo();
            Assert.Equal(BcrOperations.CardFormatInfo.CompressedVCardRdf, info.CardFormat);
            Assert.Equal(700, info.Length);

            // The first card is removed, so the next request reads the 90-byte card, whose first
            // byte 0x50 is not a gzip header.
            File.Delete(Path.Combine(_reader, "1.card"));
            InsertCard(90, 0x50);
            var unrecognised = bcc.ExecReadCardGetCardInfo();
            Assert.Equal(BcrOperations.CardFormatInfo.UnrecognizedFormat, unrecognised.CardFormat);
            Assert.Equal(90, unrecognised.Length);
        }

        [Fact]
        public void SegmentsJoinedGiveTheCardWhichThenLeavesTheReader()
        {
            var bcc = Attach();
            var card = InsertCard(1300, 0x1F);

            // 1300 bytes in 512-byte segments take three requests, carrying 512, 512 and 276
            // bytes.
            var segments = Enumerable.Range(0, 3).Select(i => bcc.ExecReadCardGetSegment((ushort) i)).ToList();

            Assert.Equal(new ushort[] {0, 1, 2}, segments.Select(s => s.SegmentNumber));
            Assert.Equal(card, segments.SelectMany(s => s.SegmentData));
            // Once the last segment has been read the card is gone, so the status turns back to
            // not ready.
            Assert.Equal(BcrOperations.CardReadyInfo.NotReady, bcc.ExecGetStatus().CardReady);
        }

        [Fact]
        public void CommandsTheReaderCannotServeAreNotAcknowledged()
        {
            var bcc = Attach();
            // With no card, the info request gets NAK. A 600-byte card has only segments 0 (512
            // bytes) and 1 (88 bytes), so segment 2 is refused too.
            Assert.Throws<UsbHidNotAcknowledgedException>(() => bcc.ExecReadCardGetCardInfo());
            InsertCard(600, 0x1F);
            Assert.Throws<UsbHidNotAcknowledgedException>(() => bcc.ExecReadCardGetSegment(2));
        }

        [Fact]
        public void SendingWithoutAReaderFails()
        {
            Environment.SetEnvironmentVariable("BCR_READER_DIR", _reader + "-absent");
            var bcc = Attach();
            Assert.False(bcc.IsConnected);
            Assert.Throws<UsbHidSendException>(() => bcc.ExecGetStatus());
        }

        [Fact]
        public void SysInfoReportsTheReaderAndTheStateLastSet()
        {
            var bcc = Attach();
            bcc.ExecSetSystemStatus(BcrOperations.SystemStates.Bootloader);
            var info = bcc.ExecSysInfo();
            Assert.Equal(BcrOperations.SystemStates.Bootloader, info.SystemState);
            Assert.Equal(9112, info.VendorId);
            Assert.Equal(2, info.ProductId);

            bcc.ExecSetSystemStatus(BcrOperations.SystemStates.Application);
            Assert.Equal(BcrOperations.SystemStates.Application, bcc.ExecSysInfo().SystemState);
        }

        [Fact]
        public void FirmwareUpdateFlashesTheFileSegmentBySegment()
        {
            var bcc = Attach();
            var firmware = new byte[1500];
            new Random(7).NextBytes(firmware);
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, firmware);

            Assert.Equal(BcrOperations.FirmwareUpdateErrorType.None, bcc.CommandFirmwareUpdateSetFileInfo(file).FirmwareUpdateError);
            // 1500 bytes give segments 0, 1 and 2, and the last one holds 476 bytes.
            for (ushort i = 0; i * 512 < firmware.Length; i++)
            {
                var reply = bcc.CommandUpdateFirmwareFlashSegment(i, firmware.Skip(i * 512).Take(512).ToArray());
                Assert.Equal(i, reply.SegmentNumber);
                Assert.Equal(BcrOperations.FirmwareUpdateErrorType.None, reply.FirmwareUpdateError);
            }

            // The reader writes every flashed segment to firmware.bin in its folder, so the file
            // must equal the source.
            Assert.Equal(firmware, File.ReadAllBytes(Path.Combine(_reader, "firmware.bin")));
        }

        [Fact]
        public void FrameCutIntoReportsParsesBackOnlyWhenWholeAndIntact()
        {
            var frame = new BcrHidFrame(BcrOperations.Command.ReadCard, Enumerable.Range(0, 100).Select(i => (byte) i).ToArray());
            // A 100-byte data section makes a 113-byte frame: 8 header bytes, 100 data bytes, 4
            // CRC bytes and the end byte. Two 64-byte packets carry it, so the joined bytes number
            // 128, with 15 zero bytes of padding that parsing ignores.
            var joined = frame.GetBcrHidFramePackets(64).SelectMany(p => p.Skip(1)).ToArray();
            Assert.Equal(128, joined.Length);

            var parsed = BcrHidFrame.CreateFrameFromFullData(joined);
            Assert.Equal(frame.Bytes, parsed.Bytes);
            Assert.Equal(frame.DataSectionBytes, parsed.DataSectionBytes);

            // 112 bytes fail the length check, since 112 - 13 < 100. Byte 50 lies inside the data
            // section, so flipping it breaks the CRC.
            Assert.Null(BcrHidFrame.CreateFrameFromFullData(joined.Take(frame.Bytes.Length - 1).ToArray()));
            joined[50] ^= 0xFF;
            Assert.Null(BcrHidFrame.CreateFrameFromFullData(joined));
        }
    }
}
