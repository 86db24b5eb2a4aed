/*
 * Drives a USB HID business card reader, identified by vendor and product ID, by sending command
 * frames and collecting its replies. The UsbHidDevice raises arrival, removal and data events only
 * while the host form passes its window messages to ParseMessages after calling RegisterHandle.
 * The event handlers update IsConnected, queue each incoming chunk without its report byte, and
 * re-raise the library's own events. Command methods go through ExecuteCommand, which sends a
 * frame, then pumps the message loop and drains the shared queue until a frame parses or three
 * seconds pass. It throws on a send failure, a timeout or a missing acknowledgement, and hands
 * decoding of the reply to BcrOperations.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using UsbLibrary;

namespace BusinessCardReaderCommandLibrary
{
    /// <summary>
    /// Called when a BcrHid data packet is received from device.
    /// </summary>
    public delegate void BcrHidDataReceivedHandler(object sender, BcrHidDataEventArgs e);

    /// <summary>
    /// Raised once per frame after all of its packets have been written, carrying the whole frame's
    /// bytes rather than the individual packets.
    /// </summary>
    public delegate void BcrHidDataSentHandler(object sender, BcrHidDataEventArgs e);

    /// <summary>
    /// Called when the specified device being monitored is connected.
    /// </summary>
    public delegate void BcrHidDeviceConnectedHandler(object sender, EventArgs e);

    /// <summary>
    /// Called when a device being monitored is disconnected.
    /// </summary>
    public delegate void BcrHidDeviceDisconnectedHandler(object sender, EventArgs e);

    /// <summary>
    /// Holds one device wrapper and one receive queue shared by every exchange; each exchange
    /// replaces the queue, so overlapping exchanges would lose each other's data.
    /// </summary>
    public class BusinessCardReaderCommunication
    {
        // Timing constants
        private const int TimeoutMs = 3000;
        /// <summary>
        /// BcrHidFrame splits each outgoing frame into packets of this size, and each packet is
        /// written to the device in order.
        /// </summary>
        private const int PacketSize = 64;
        /// <summary>
        /// GetFullValidFrame attempts a parse only once at least this many reply bytes have
        /// accumulated.
        /// </summary>
        private const int MinimumFrameSize = 13;

        // Exception messages
        private const string MsgTimeout = "Timeout occured waiting for response or invalid frame received.";
        private const string MsgNotAck = "Command was not acknowledged by device";


        // Private data
        private readonly UsbHidDevice _bcReader;

        // Data Helpers
        private Queue<byte[]> _receivedData = new Queue<byte[]>();

        /// <summary>
        /// Starts false and changes only when the reader library reports that the specified device
        /// has arrived or been removed.
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Constructor for BusinessCardReaderCommunication
        /// </summary>
        /// <param name="vendorId"></param>
        /// <param name="productId"></param>
        public BusinessCardReaderCommunication(int vendorId, int productId)
        {
            // Create and initialize the BCR compatible device
            _bcReader = new UsbHidDevice
                {
                    VendorId = vendorId,
                    ProductId = productId
                };

            // Subscribe to the UsbHidDevice Events
            _bcReader.OnSpecifiedDeviceArrived += bcReader_OnSpecifiedDeviceArrived;
            _bcReader.OnSpecifiedDeviceRemoved += bcReader_OnSpecifiedDeviceRemoved;
            // Incoming reports reach bcReader_OnDataRecieved, which strips their first byte before
            // queuing them.
            _bcReader.OnDataRecieved += bcReader_OnDataRecieved;
            // BcrHidDataSent is not raised from the library's send notification;
            // SendBcrHidFrameGeneric raises it itself.
            _bcReader.OnDataSend += bcReader_OnDataSend;
        }

        private void bcReader_OnSpecifiedDeviceRemoved(object sender, EventArgs e)
        {
            IsConnected = false;
            // Raised directly with the sender and arguments supplied by the reader library, not
            // with this object as sender as OnBcrHidDeviceDisconnected would do.
            if (BcrHidDeviceDisconnected != null)
                BcrHidDeviceDisconnected(sender, e);
        }

        private void bcReader_OnSpecifiedDeviceArrived(object sender, EventArgs e)
        {
            IsConnected = true;
            // As with removal, subscribers receive the reader library's sender rather than this
            // object.
            if (BcrHidDeviceConnected != null)
                BcrHidDeviceConnected(sender, e);
        }

        private void bcReader_OnDataRecieved(object sender, DataRecievedEventArgs args)
        {
            // Remove report byte
            var newdata = new byte[args.data.Length - 1];
            // Copies everything after index 0, so a 65-byte report becomes a 64-byte array; a
            // zero-length report would make the array size negative and throw.
            Array.Copy(args.data, 1, newdata, 0, newdata.Length);

            // GetFullValidFrame takes chunks from this queue in arrival order; chunks that arrive
            // outside an exchange stay queued until the next exchange replaces the queue.
            _receivedData.Enqueue(newdata);

            var e = new BcrHidDataEventArgs {Data = newdata};

            // Subscribers see every chunk as it arrives, whether or not a command is waiting for a
            // reply.
            OnBcrHidDataReceived(e);
        }

        /// <summary>
        /// Intentionally empty; BcrHidDataSent is raised from SendBcrHidFrameGeneric instead.
        /// </summary>
        private static void bcReader_OnDataSend(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Passes a window message to the reader library, which raises the device and data events
        /// </summary>
        /// <param name="m"></param>
        public void ParseMessages(ref Message m)
        {
            // The _bcReader will parse all USB activity related to the specific VID/PID
            // of the target device and fire events as appropriate
            _bcReader.ParseMessages(ref m);
        }

        /// <summary>
        /// Registers a handle to receive notifications of device changes
        /// </summary>
        /// <param name="Handle"> Unmanaged form handle to receive device notifications</param>
        public void RegisterHandle(IntPtr Handle)
        {
            // Hands the window handle to the reader library so that device-change notifications
            // reach the window whose messages are then forwarded to ParseMessages.
            _bcReader.RegisterHandle(Handle);
        }

        #region BcrHidDataReceived Event

        /// <summary>
        /// BcrHid Data Received
        /// </summary>
        public event BcrHidDataReceivedHandler BcrHidDataReceived;

        protected virtual void OnBcrHidDataReceived(BcrHidDataEventArgs e)
        {
            if (BcrHidDataReceived != null)
                BcrHidDataReceived(this, e);
        }

        #endregion BcrHidDataReceived Event

        #region BcrHidDeviceConnected Event

        /// <summary>
        /// BcrHid Device Connected
        /// </summary>
        public event BcrHidDeviceConnectedHandler BcrHidDeviceConnected;

        protected virtual void OnBcrHidDeviceConnected(EventArgs e)
        {
            if (BcrHidDeviceConnected != null)
                BcrHidDeviceConnected(this, e);
        }

        #endregion BcrHidDeviceConnected Event

        #region BcrHidDeviceDisconnected Event

        /// <summary>
        /// BcrHid Device Disconnected
        /// </summary>
        public event BcrHidDeviceDisconnectedHandler BcrHidDeviceDisconnected;

        protected virtual void OnBcrHidDeviceDisconnected(EventArgs e)
        {
            if (BcrHidDeviceDisconnected != null)
                BcrHidDeviceDisconnected(this, e);
        }

        #endregion BcrHidDeviceDisconnected Event

        #region BcrHidDataSent Event

        /// <summary>
        /// BcrHid Data Sent
        /// </summary>
        public event BcrHidDataSentHandler BcrHidDataSent;

        protected virtual void OnBcrHidDataSent(BcrHidDataEventArgs e)
        {
            if (BcrHidDataSent != null)
                BcrHidDataSent(this, e);
        }

        #endregion BcrHidDataSent Event

        #region Send BcrHid Frame

        /// <summary>
        /// Returns false without sending anything when the reader library has no SpecifiedDevice.
        /// Otherwise it writes every packet in order, raises BcrHidDataSent with the full frame and
        /// returns true.
        /// </summary>
        private bool SendBcrHidFrameGeneric(BcrHidFrame bcrHidFrame)
        {
            if (_bcReader.SpecifiedDevice != null)
            {
                // Send Data
                var packets = bcrHidFrame.GetBcrHidFramePackets(PacketSize);
                foreach (var packet in packets)
                {
                    _bcReader.SpecifiedDevice.SendData(packet);
                }

                // Create BcrHidDataSent event
                OnBcrHidDataSent(new BcrHidDataEventArgs {Data = bcrHidFrame.Bytes});

                return true;
            }

            return false;
        }

        #endregion Send BcrHid Frame

        /// <summary>
        /// Returns the first frame that parses from the accumulated reply bytes, or null when 3000
        /// ms pass first.
        /// </summary>
        private BcrHidFrame GetFullValidFrame(BcrHidFrame commandFrame)
        {
            // Dropping unread data before sending keeps stale bytes from an earlier reply, or from
            // unsolicited reports, from being parsed as part of this reply.
            _receivedData = new Queue<byte[]>();

            var bytesFromDevice = new List<byte>();
            BcrHidFrame validFrame = null;

            var sendResult = SendBcrHidFrameGeneric(commandFrame);

            // A missing device is reported as UsbHidSendException, before any waiting begins.
            if (!sendResult)
                throw new UsbHidSendException("Error sending command");

            // Calculate timeout
            var timeout = DateTime.Now.AddMilliseconds(TimeoutMs);

            // While there is no valid frame
            while (validFrame == null)
            {
                // Only one chunk is moved per pass, so a burst of several reports is drained over
                // several iterations.
                if (_receivedData.Count > 0)
                {
                    bytesFromDevice.AddRange(_receivedData.Dequeue());
                }

                // When this runs on the UI thread, pumping messages is what lets ParseMessages run
                // and fill the queue; without it the loop could only ever end by timing out.
                Application.DoEvents();

                // Check if a reasonable amount of time has passed
                if (DateTime.Now > timeout) break;

                // Parsing is retried on every pass once 13 bytes are present; while
                // CreateFrameFromFullData returns null, the loop keeps collecting chunks until the
                // deadline.
                if (bytesFromDevice.Count >= MinimumFrameSize)
                {
                    validFrame = BcrHidFrame.CreateFrameFromFullData(bytesFromDevice.ToArray());
                }
            }
            // Null here means the deadline passed without a parsable frame; ExecuteCommand turns
            // it into a timeout exception.
            return validFrame;
        }

        /// <summary>
        /// Treats a null sub-command as empty data and turns a null reply into
        /// UsbHidTimeoutException and an unacknowledged reply into UsbHidNotAcknowledgedException.
        /// As a result, every caller decodes only acknowledged frames.
        /// </summary>
        private BcrHidFrame ExecuteCommand(BcrOperations.Command command, byte[] subCommand)
        {
            // Equalize null to empty array
            var cmdData = subCommand ?? new byte[0];

            var frame = new BcrHidFrame(command, cmdData);
            var commandResponse = GetFullValidFrame(frame);

            if (commandResponse == null)
                throw new UsbHidTimeoutException(MsgTimeout);

            if (!commandResponse.IsAcknowledged)
                throw new UsbHidNotAcknowledgedException(MsgNotAck);

            return commandResponse;
        }

        #region System Commands

        public void ExecSetSystemStatus(BcrOperations.SystemStates newState)
        {
            byte requestedState;

            // Any value other than Application, including an undefined enum value, requests
            // Bootloader.
            switch (newState)
            {
                case BcrOperations.SystemStates.Application:
                    requestedState = (byte) BcrOperations.SystemStates.Application;
                    break;
                case BcrOperations.SystemStates.Bootloader:
                    requestedState = (byte) BcrOperations.SystemStates.Bootloader;
                    break;
                default:
                    requestedState = (byte) BcrOperations.SystemStates.Bootloader;
                    break;
            }

            var frame = new BcrHidFrame(BcrOperations.Command.SetSystemStatus,
                                        new[] {requestedState});
            // No reply is awaited and the send result is discarded, so if no device is attached
            // this call does nothing and reports nothing.
            SendBcrHidFrameGeneric(frame);
        }

        #endregion System Commands

        #region Card Commands

        /// <summary>
        /// Like the other Exec methods, this propagates the send, timeout and acknowledgement
        /// exceptions from ExecuteCommand.
        /// </summary>
        public BcrOperations.ResponseReadCardGetCardInfo ExecReadCardGetCardInfo()
        {
            var frame = ExecuteCommand(BcrOperations.Command.ReadCard,
                                       new[] {(byte) BcrOperations.SubCommandReadCard.GetCardInfoFromCard});

            return BcrOperations.DecodeReadCardGetCardInfo(frame);
        }

        #endregion Card Commands

        #region Service Commands

        public BcrOperations.ResponseSysInfo ExecSysInfo()
        {
            // Passing null gives a frame with an empty sub-command section.
            var frame = ExecuteCommand(BcrOperations.Command.SysInfo, null);

            return BcrOperations.DecodeSysInfo(frame);
        }

        public BcrOperations.ResponseReadCardGetSegment ExecReadCardGetSegment(ushort segmentNumber)
        {
            // BitConverter returns the bytes in host order, e.g. 258 as {0x02, 0x01} on a
            // little-endian host, and Helpers.ReverseByteArray then reorders them before they are
            // sent.
            var segmentBytes = Helpers.ReverseByteArray(BitConverter.GetBytes(segmentNumber));

            // The four-byte payload is the segment sub-command, a zero byte, then the two
            // segment-number bytes.
            var frame = ExecuteCommand(BcrOperations.Command.ReadCard, new[]
                {
                    (byte) BcrOperations.SubCommandReadCard.GetSegmentFromCard,
                    (byte) 0x00,
                    segmentBytes[0],
                    segmentBytes[1]
                });

            return BcrOperations.DecodeReadCardGetSegment(frame);
        }

        public BcrOperations.ResponseGetStatus ExecGetStatus()
        {
            var frame = ExecuteCommand(BcrOperations.Command.GetStatus, null);

            // Unlike the other decoders, this one receives only the frame's data section, not the
            // whole frame.
            return BcrOperations.DecodeGetStatus(frame.DataSectionBytes);
        }

        #endregion Service Commands

        # region Upgrade firmware command

        /// <summary>
        /// Command to flash a specific segment.
        /// </summary>
        /// <param name="segmentNr">Segment number</param>
        /// <param name="segmentData">Segment data</param>
        public BcrOperations.ResponseFirmwareUpdateFlashSegment
            CommandUpdateFirmwareFlashSegment(ushort segmentNr, byte[] segmentData)
        {
            // The segment number is byte-ordered as in ExecReadCardGetSegment, and segmentData is
            // passed through unchanged to the encoder.
            var lRequest = new BcrOperations.RequestFirmwareUpdateFlashSegment
                {
                    FirmwareUpdateCommand = BcrOperations.CommandFirmwareUpdate.FlashSegment,
                    FirmwareUpdateError = BcrOperations.FirmwareUpdateErrorType.None,
                    SegmentNumber = Helpers.ReverseByteArray(BitConverter.GetBytes(segmentNr)),
                    SegmentData = segmentData
                };

            var frame = ExecuteCommand(BcrOperations.Command.FirmwareUpdate,
                                       BcrOperations.EncodeCommandFirmwareUpdateFlashSegment(lRequest));

            return BcrOperations.DecodeFirmwareUpdateFlashSegment(frame);
        }

        /// <summary>
        /// Command to set file info. Constructs the command header.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public BcrOperations.ResponseFirmwareUpdateSetFileInfo CommandFirmwareUpdateSetFileInfo(string fileName)
        {
            // Read all bytes from the file
            var fileBytes = System.IO.File.ReadAllBytes(fileName);

            //Calculation CRC32 value using the file data bytes
            var crc32 = new Crc32();

            // File.ReadAllBytes throws for an unreadable file before any command is sent. The size
            // comes from FileInfo, cast to int, while the checksum is computed over the bytes
            // already read.
            var request = new BcrOperations.RequestFirmwareUpdateSetFileInfo
                {
                    FirmwareUpdateCommand = BcrOperations.CommandFirmwareUpdate.SetFileInfo,
                    FirmwareUpdateError = BcrOperations.FirmwareUpdateErrorType.None,
                    FileSize=Helpers.ReverseByteArray(BitConverter.GetBytes((int) new System.IO.FileInfo(fileName).Length)),
                    StartApplicationAddress = Helpers.ReverseByteArray(new byte[] {0x00, 0x00, 0x00, 0x00}),
                    Crc32 = Helpers.ReverseByteArray(crc32.ComputeHash(fileBytes))
                };

            // The encoded set-file-info request goes through the same send, wait and
            // acknowledgement checks as every other command.
            var frame = ExecuteCommand(BcrOperations.Command.FirmwareUpdate,
                                       BcrOperations.EncodeFirmwareUpdateSetFileInfo(request));

            return BcrOperations.DecodeFirmwareUpdateSetFileInfo(frame);
        }

        #endregion Upgrade firmware command
    }
}
