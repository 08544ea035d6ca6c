/*
 * Gives callers one interface over two transports, a serial port and a Bluetooth link. A caller
 * runs scan_devices to fill devices with names, then passes one of those names to connect_dev. The
 * serial port delivers incoming data through a DataReceived handler. Bluetooth connects
 * asynchronously through a callback, and setStream must then run before reads and writes touch the
 * network stream. Bluetooth reads return received bytes as hex text, while serial reads return one
 * text line.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;

namespace ImplantController
{
    abstract class Device
    {
        /// <summary>
        /// Matches the SerialPort DataReceived signature, so UART can subscribe it directly.
        /// </summary>
        public delegate void datahandler_function(
                    object sender,
                    SerialDataReceivedEventArgs e);
        /// <summary>
        /// Compatible with AsyncCallback, and BTDevice passes it to BeginConnect.
        /// </summary>
        public delegate void datahandler_function_BT(IAsyncResult res);



        /// <summary>
        /// Filled by scan_devices, and its entries are the names that connect_dev accepts.
        /// </summary>
        public List<string> devices;



        abstract public void scan_devices();
        /// <summary>
        /// When test is true, UART uses 500 ms timeouts instead of the event handler, and BTDevice
        /// only pairs without connecting.
        /// </summary>
        abstract public bool connect_dev(string device_name, datahandler_function data_handler, bool test, datahandler_function_BT dH);
        abstract public void disconnect_dev();
        abstract public String read_data();
        abstract public bool data_available();
        abstract public void process_data(string x);
        abstract public void write(string x);
        abstract public void setStream();
        abstract public bool is_connected();
    }




    class UART : Device
    {
        SerialPort port;
        public override bool data_available()
        {
            // Needs connect_dev to have run first, because port is created only there.
            return port.BytesToRead > 0;
        }
        public override void scan_devices()
        {
            // Get a list of serial port names.
            devices = SerialPort.GetPortNames().ToList();
        }
        public override bool connect_dev(string device_name, datahandler_function data_handler, bool test, datahandler_function_BT dH)
        {
            bool c = true;
            try
            {
                // The port is set to 115200 baud, 8 data bits, no parity, one stop bit and no
                // handshake.
                port = new SerialPort(device_name, 115200);
                port.DataBits = 8;
                port.Parity = Parity.None;
                port.StopBits = StopBits.One;
                port.Handshake = Handshake.None;
                if (!test)
                    port.DataReceived += new SerialDataReceivedEventHandler(
               data_handler.Invoke);
                else
                {
                    // Without these timeouts, test-mode ReadLine and Write could block
                    // indefinitely; with them they throw TimeoutException.
                    port.ReadTimeout = 500;
                    port.WriteTimeout = 500;
                }
                port.Open();

            }
            catch (Exception)
            {
                // Any failure in setup or Open is reported as false, and port keeps the unopened
                // object.
                c = false;
            }
            return c;

        }

        public override bool is_connected()
        {
            return port.IsOpen;
        }
        public override void disconnect_dev()
        {
            port.Close();
        }

        public override void write(string x)
        {
            // Writes are silently dropped while the port is closed.
            if (is_connected())
            port.Write(x);
        }

        public override string read_data()
        {
            // Blocks until a NewLine sequence arrives or ReadTimeout expires.
            return port.ReadLine();
        }

        public override void process_data(string x) { throw new NotImplementedException(); }

        public override void setStream() { throw new NotImplementedException(); }
    }


    class BTDevice : Device
    {
        private BluetoothClient bluetoothClient = new BluetoothClient();
        private List<BluetoothDeviceInfo> devInfoList = new List<BluetoothDeviceInfo>();

        private NetworkStream stream = null;

        public override void setStream()
        {
            // Call after the connection completes, since reads and writes depend on this stream.
            stream = bluetoothClient.GetStream();
        }
        public override bool data_available()
        {
            if (is_connected() && stream!=null)
                return stream.DataAvailable;

            return false;
        }

        public override bool connect_dev(string device_name, datahandler_function data_handler, bool test, datahandler_function_BT dH)
        {
            bool result = true;
            bluetoothClient.Close();
            // Each connection attempt replaces the client with a fresh one.
            bluetoothClient = new BluetoothClient();
            // Single throws when the name is absent from the last scan; scan_devices keeps names
            // unique.
            BluetoothDeviceInfo dv = devInfoList.Single(s => s.DeviceName == device_name);
            // A failed pairing is reported as false, and no connection is started.
            if (!dv.Authenticated)
                result = BluetoothSecurity.PairRequest(dv.DeviceAddress, "123456");
            if (!test && result)
                bluetoothClient.BeginConnect(dv.DeviceAddress, dv.InstalledServices.ElementAt(0), new AsyncCallback(dH), bluetoothClient);
            return result;
        }

        public override bool is_connected()
        {
            return bluetoothClient.Connected;
            
        }

        public override void disconnect_dev()
        {
            if (stream!=null)
            {
                stream.Close();
                // Clearing stream makes data_available return false and read_data return an empty
                // string afterwards.
                stream = null;
            }
            bluetoothClient.Close();
        }

        public override void process_data(string x)
        {
            throw new NotImplementedException();
        }

        public override string read_data()
        {
            StringBuilder sb = new StringBuilder();          
            if (stream != null && stream.CanRead)
            {
                // Read the  stream into a byte array
                byte[] data = new byte[1024];
                int numBytes = 0;
                do
                {
                    // The first Read blocks for data; the loop then drains whatever is still
                    // buffered, up to 1024 bytes per call.
                    numBytes = stream.Read(data, 0, data.Length);
                    for (int i = 0; i < numBytes; i++)
                    {
                        // Bytes 0x41 and 0x0A become "0x41 0x0A " with a trailing space.
                        sb.AppendFormat("0x{0:X2} ", data[i]);
                    }
                } while (stream.DataAvailable);

            }
            return sb.ToString();
        }

        public override void scan_devices()
        {
            devices = new List<string>();
            devInfoList = new List<BluetoothDeviceInfo>();
            // Two discovery passes 100 ms apart are merged, and a later device that repeats a name
            // is skipped, so devInfoList stays index-aligned with devices.
            for(int i=0;i<2;i++)
            {
                BluetoothDeviceInfo[] infos = bluetoothClient.DiscoverDevices();
                // The devices are located.
                foreach (BluetoothDeviceInfo d in infos)
                {
                    if (!devices.Contains(d.DeviceName))
                    {
                        devices.Add(d.DeviceName);
                        devInfoList.Add(d);
                    }
                }
                Thread.Sleep(100);
            }

        }

        public override void write(string x)
        {
            // Requires setStream first; Encoding.ASCII turns non-ASCII characters into '?'.
            if (stream.CanWrite)
            {
                Byte[] sendBytes = Encoding.ASCII.GetBytes(x);
                stream.Write(sendBytes, 0, sendBytes.Length);
                stream.Flush();
            }
        }
    }
}
