// Stand-in for the outside UsbLibrary HID component: only the members that the command library
// calls. The device is a simulated reader in the folder named by BCR_READER_DIR (SpecifiedDevice.cs).
using System;
using System.IO;
using System.Windows.Forms;

namespace UsbLibrary
{
    public class DataRecievedEventArgs : EventArgs
    {
        /// <summary>
        /// One input report: report byte first, then the report's data.
        /// </summary>
        public readonly byte[] data;

        public DataRecievedEventArgs(byte[] data)
        {
            this.data = data;
        }
    }

    public delegate void DataRecievedEventHandler(object sender, DataRecievedEventArgs args);

    public class UsbHidDevice
    {
        public int VendorId { get; set; }
        public int ProductId { get; set; }

        /// <summary>
        /// The attached reader, null while none is plugged in.
        /// </summary>
        public SpecifiedDevice SpecifiedDevice { get; private set; }

        public event EventHandler OnSpecifiedDeviceArrived;
        public event EventHandler OnSpecifiedDeviceRemoved;
        public event EventHandler OnDataSend;
        public event DataRecievedEventHandler OnDataRecieved;

        private Timer _watch;

        /// <summary>
        /// Looks for the reader at once, then watches its folder on the UI thread.
        /// </summary>
        public void RegisterHandle(IntPtr handle)
        {
            CheckDevice();
            if (_watch != null) return;
            _watch = new Timer {Interval = 250};
            _watch.Tick += delegate { CheckDevice(); };
            _watch.Start();
        }

        /// <summary>
        /// Arrival and removal come from the folder watch, so window messages carry nothing here.
        /// </summary>
        public void ParseMessages(ref Message m)
        {
        }

        private void CheckDevice()
        {
            var folder = Environment.GetEnvironmentVariable("BCR_READER_DIR");
            var present = !string.IsNullOrEmpty(folder) && Directory.Exists(folder);
            if (present == (SpecifiedDevice != null)) return;

            SpecifiedDevice = present ? new SpecifiedDevice(this, folder) : null;
            var handler = present ? OnSpecifiedDeviceArrived : OnSpecifiedDeviceRemoved;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        internal void RaiseDataRecieved(byte[] report)
        {
            if (OnDataRecieved != null) OnDataRecieved(this, new DataRecievedEventArgs(report));
        }

        internal void RaiseDataSend()
        {
            if (OnDataSend != null) OnDataSend(this, EventArgs.Empty);
        }
    }
}
