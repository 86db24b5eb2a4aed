using System;

namespace BusinessCardReaderCommandLibrary
{
    /// <summary>
    /// Data of a BcrHid frame or packet sent to or received from the device.
    /// </summary>
    public class BcrHidDataEventArgs : EventArgs
    {
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// The command could not be sent: no reader is attached.
    /// </summary>
    public class UsbHidSendException : Exception
    {
        public UsbHidSendException(string message) : base(message) { }
    }

    /// <summary>
    /// No complete, valid reply frame arrived in time.
    /// </summary>
    public class UsbHidTimeoutException : Exception
    {
        public UsbHidTimeoutException(string message) : base(message) { }
    }

    /// <summary>
    /// The device answered the command with NAK.
    /// </summary>
    public class UsbHidNotAcknowledgedException : Exception
    {
        public UsbHidNotAcknowledgedException(string message) : base(message) { }
    }
}
