/*
 * Drives a hub over a serial port with short binary frames that each end in the byte 0xFF. connect
 * opens the port, fills data with 18 default entries, sends the init frame and stores the second
 * reply byte in channel_number. readData sends a request frame, waits for the reply with awaitData
 * and lets decodeData unpack its 9-byte records into data in order. sendData and sendSupermode
 * write one command each without reading a reply. sendData, sendSupermode and readData return FAIL
 * while no port is open, and scan only reports the serial port names through DeviceScanned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;

namespace ImplantController
{
    internal class USBSerialDevice_ImplantHub_V1 : Device
    {
        /// <summary>
        /// Created anew by each connect; is_connected goes by whether this port is open, and
        /// disconnect closes it but keeps the reference.
        /// </summary>
        SerialPort serialPort;
        string portName;
        /// <summary>
        /// Stays at 115200 only with the parameterless constructor; the other constructor replaces
        /// it with its argument, 9600 when none is given.
        /// </summary>
        int baudRate = 115200;
        bool connected = false;
        /// <summary>
        /// Closes every frame. Passed through (SByte), 255 becomes -1 in the default unchecked
        /// conversion, which is the single byte 0xFF on the wire.
        /// </summary>
        int END_SYMBOL = 255;

        public override event Action<string> DeviceScanned;


        /// <summary>
        /// Only stores the port and speed; nothing opens until connect, which replaces portName
        /// with its own argument.
        /// </summary>
        public USBSerialDevice_ImplantHub_V1(string portName, int baudRate = 9600)
        {
            this.portName = portName;
            this.baudRate = baudRate;
        }

        public USBSerialDevice_ImplantHub_V1()
        {

        }
        /// <summary>
        /// A port that failed to open leaves serialPort set but closed, which still reads as not
        /// connected here.
        /// </summary>
        public override bool is_connected()
        {
            return serialPort != null && serialPort.IsOpen;
        }

        /// <summary>
        /// Sends the two-byte frame 00-FF, to which connect expects a two-byte reply. Throws if no
        /// port has been created yet.
        /// </summary>
        void sendInitCode()
        {
            using (var ms = new MemoryStream())
            {
                using (var writer = new BinaryWriter(ms))
                {
                    writer.Write((SByte)0);
                    writer.Write((SByte)END_SYMBOL);
                    byte[] combinedBytes = ms.ToArray();
                    Console.WriteLine(BitConverter.ToString(combinedBytes));
                    serialPort.Write(combinedBytes, 0, combinedBytes.Length);
                }
            }
        }

        /// <summary>
        /// Blocks the calling thread, even when called from the async methods, and returns every
        /// byte available at the end, so the result can be longer than numBytes as well as shorter.
        /// </summary>
        public byte[] awaitData(int numBytes)
        {
            int oldBytes = 0; // Anzahl der zuletzt verfügbaren Bytes
            int NumBytesSame = 0; // Zähler für wie oft die Anzahl der Bytes gleich bleibt


            // Polls every 10 ms and gives up with what has arrived once the count has stayed the same
            // for about a second, so a silent device returns an empty or short buffer.
            while (serialPort.BytesToRead < numBytes)
            {
                Console.WriteLine($"Waiting for {numBytes} bytes, currently {serialPort.BytesToRead} bytes available.");
                if (oldBytes == serialPort.BytesToRead)
                {
                    NumBytesSame++;
                    if (NumBytesSame > 100) break;
                }
                else
                {
                    NumBytesSame = 0;
                }
                oldBytes = serialPort.BytesToRead;
                System.Threading.Thread.Sleep(10);
            }

            // Read again after the loop, so bytes that came in during the last sleep are included.
            int availableBytes = serialPort.BytesToRead;
            byte[] buffer = new byte[availableBytes]; // Dynamic buffer based on available bytes
            if (availableBytes > 0) serialPort.Read(buffer, 0, availableBytes); // Read the available bytes into the buffer

            return buffer; // Return the buffer with the bytes that were available
        }

        /// <summary>
        /// Declared async but awaits nothing, so it runs on the caller's thread and can hold it for
        /// about a second in awaitData when the hub stays silent.
        /// </summary>
        public async override Task<return_values> connect(string name)
        {
            try
            {
                portName = name;
                // 8 data bits, no parity and one stop bit, at the speed set by the constructor.
                serialPort = new SerialPort(portName, baudRate, Parity.None, 8, StopBits.One);
                serialPort.Open();


                connected = true;

                // The 18 default entries built below stay in data even when the hub reports a
                // smaller count, so decodeData has 18 slots to fill after connect.
                channel_number = 18;

                // Data Initialization
                data = new List<CommunicationData>();
                for (int i = 0; i < channel_number; i++)
                {
                    CommunicationData c = new CommunicationData
                    {
                        voltage = 10,
                        current = 0,
                        resistance = 0,
                        focus = focus_type.VOLTAGE,
                        supermode = supermode_state.NOT_IMPLEMENTED,
                        state = notification_type.NOT_IMPLEMENTED,
                        channel_ID = i
                    };
                    data.Add(c);
                }
                sendInitCode();
                byte[] response = awaitData(2);
                // A reply shorter than two bytes makes this index throw, and the catch closes the
                // port and returns FAIL.
                channel_number = response[1];
                Console.WriteLine($"{response[1]}: HUB{channel_number} connected");
                return return_values.SUCCESS;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                // The null check covers a throw before any port was ever created; otherwise the
                // port from this or an earlier connect is closed.
                serialPort?.Close();
                connected = false;
                return return_values.FAIL;
            }

        }

        /// <summary>
        /// Drops received bytes not read yet, such as a late reply left behind after awaitData gave
        /// up. Throws before the first connect, while serialPort is null.
        /// </summary>
        public void ClearComm()
        {
            serialPort.DiscardInBuffer();
        }

        /// <summary>
        /// The port object is kept after closing; is_connected then reads false from IsOpen, and
        /// the next connect builds a new one.
        /// </summary>
        public override async Task<return_values> disconnect()
        {
            try
            {
                if (serialPort != null && serialPort.IsOpen)
                {

                    serialPort.Close();
                }
                connected = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return return_values.FAIL;
            }
            return return_values.SUCCESS;
        }
        /// <summary>
        /// This link has no focus command, so every call returns FAIL without touching the port.
        /// </summary>
        protected override async Task<return_values> sendFocus(focus_type focus, int channel)
        {
            return return_values.FAIL;
        }

        /// <summary>
        /// Writes one 7-byte frame and reads no reply, so SUCCESS only means the bytes were handed
        /// to the port.
        /// </summary>
        public override async Task<return_values> sendData(int value, focus_type focus, supermode_state state, int channel)
        {
            try
            {
                if (!is_connected()) return return_values.FAIL;
                using (var ms = new MemoryStream())
                {
                    using (var writer = new BinaryWriter(ms))
                    {
                        // Frame layout: 1, channel, value low byte first, focus, state, 0xFF.
                        // Channel 3 with value 500 starts 01-03-F4-01, then the focus and state
                        // bytes, then FF.
                        writer.Write((SByte)1);
                        writer.Write((SByte)channel);
                        // Only the low 16 bits are kept, so values outside -32768 to 32767 wrap;
                        // 40000 goes out as -25536.
                        writer.Write((Int16)value);
                        writer.Write((SByte)focus);
                        writer.Write((SByte)state);
                        writer.Write((SByte)END_SYMBOL);
                        byte[] combinedBytes = ms.ToArray();
                        Console.WriteLine(BitConverter.ToString(combinedBytes));
                        serialPort.Write(combinedBytes, 0, combinedBytes.Length);
                    }
                }
                return return_values.SUCCESS;
            }

            catch (Exception ex)
            {
                Console.WriteLine($"Failed to send data: {ex.ToString()}");
                return return_values.FAIL;
            }
        }

        public override async Task<return_values> sendSupermode(supermode_state state, int channel)
        {
            try
            {
                if (!is_connected()) return return_values.FAIL;
                // Text command sent on the binary link; a channel past the data list throws, and the
                // catch reports FAIL after the write.
                string command = $"SUPERMODE:{channel}:{(state == supermode_state.ON ? "ON" : "OFF")}\n";
                serialPort.WriteLine(command);
                CommunicationData c = data[channel];
                c.supermode = state;
                data[channel] = c;
                return return_values.SUCCESS;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return return_values.FAIL;
            }
        }
        /// <summary>
        /// Skips the first reply byte, then reads record n into data[n]: voltage (2 bytes), uA (2
        /// bytes), nA (1 byte) and resistance (4 bytes), in the machine's byte order.
        /// </summary>
        void decodeData(byte[] rec_data)
        {
            int DataPosition = 0;
            int RecDataPosition = 1;
            // Stops before the last byte. A 29-byte reply gives records at 1, 10 and 19; the next
            // start, 28, fails the test, so byte 28 is not decoded.
            while (RecDataPosition < rec_data.Length - 1)
            {
                try
                {
                    int count = 9;
                    byte[] subArray = new byte[count];

                    // Copy elements from rec_data starting at RecDataPosition into subArray
                    Array.Copy(rec_data, RecDataPosition, subArray, 0, count);

                    // Convert the subArray into data as shown in the scanner code
                    byte[] dataArray = new byte[4];
                    Array.Copy(subArray, 0, dataArray, 0, 2);
                    int voltage = BitConverter.ToInt16(dataArray, 0);

                    Array.Copy(subArray, 2, dataArray, 0, 2);
                    int uA = BitConverter.ToInt16(dataArray, 0);

                    Array.Copy(subArray, 4, dataArray, 0, 1);
                    int nA = dataArray[0];

                    Array.Copy(subArray, 5, dataArray, 0, 4);
                    int resistance = BitConverter.ToInt32(dataArray, 0);

                    CommunicationData c = data[DataPosition];
                    c.voltage = voltage;
                    // nA counts as hundredths: uA 3 with nA 25 gives a current of 3.25.
                    c.current = uA + (float)nA / 100;
                    // A negative value read from the record wraps to a large unsigned number in
                    // this unchecked cast.
                    c.resistance = (UInt32)resistance;
                    data[DataPosition] = c;
                    DataPosition++;
                }
                catch (Exception ex)
                {
                    // A record cut off by the end of the buffer lands here: a 15-byte reply fails
                    // at offset 10, so data[1] is set to zero.
                    Console.WriteLine($"Error decoding data at index {RecDataPosition}: {ex.Message}");
                    // Indexing past data here throws out of the catch block, and readData reports
                    // FAIL.
                    CommunicationData c = data[DataPosition];
                    c.voltage = 0;
                    c.current = 0;
                    c.resistance = 0;
                    data[DataPosition] = c;
                    DataPosition++;
                }

                // Move to the next data chunk, add 9 to develope CV and CC data
                RecDataPosition = RecDataPosition + 9;
            }
        }


        /// <summary>
        /// Awaits nothing, so the caller's thread is held while awaitData polls.
        /// </summary>
        public override async Task<return_values> readData()
        {
            try
            {
                if (!is_connected()) return return_values.FAIL;
                using (var ms = new MemoryStream())
                {
                    using (var writer = new BinaryWriter(ms))
                    {
                        // Request frame 04-FF; the reply read below is one leading byte, three
                        // 9-byte records and one trailing byte.
                        writer.Write((SByte)4);
                        writer.Write((SByte)END_SYMBOL);
                        byte[] combinedBytes = ms.ToArray();
                        serialPort.Write(combinedBytes, 0, combinedBytes.Length);
                    }
                }
                // Waits for 29 bytes; a device that stays silent gives an empty buffer.
                byte[] buffer = awaitData(29);
                // Only an empty reply counts as TIMEOUT; a short non-empty one is still decoded,
                // and its incomplete record zeroes one entry.
                if (buffer.Length == 0)
                {
                    Console.WriteLine("Received data is too short.");
                    return return_values.TIMEOUT; // Not enough data received
                }

                // Store the channel Data
                decodeData(buffer);
                return return_values.SUCCESS; // Operation successful
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return return_values.FAIL; // Operation failed
            }
        }

        /// <summary>
        /// Raises DeviceScanned once per port name the system lists, on the caller's thread, and
        /// returns; nothing keeps running afterwards.
        /// </summary>
        public override void scan() /// start SCAN
        {
            foreach (var port in SerialPort.GetPortNames())
            {
                DeviceScanned?.Invoke(port);
            }
        }

        /// <summary>
        /// Nothing to stop, because scan finishes in a single pass.
        /// </summary>
        public override void stop_scan() { }
    }
}
