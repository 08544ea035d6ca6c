/*
 * Talks to a multichannel device over a serial port using binary frames closed by the byte 0xFF.
 * connect opens the port at the constructor's speed, prepares 18 default entries in data, sends a
 * three-byte init frame and stores the second byte of the reply as channel_number. readData
 * requests a reply, collects it with awaitData and hands it to decodeData, which unpacks 9-byte
 * records into data in order. sendData and sendSupermode only write. sendData, sendSupermode and
 * readData return FAIL until connect has opened the port, and scan only lists port names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;

namespace ImplantController
{
    internal class USBSerialDevice_Multichannel_V2 : Device
    {
        /// <summary>
        /// Replaced by each connect and never set back to null; IsOpen on it decides is_connected.
        /// </summary>
        SerialPort serialPort;
        string portName;
        /// <summary>
        /// Only the parameterless constructor keeps 115200; the other one overwrites it, with 9600
        /// unless a speed is passed.
        /// </summary>
        int baudRate = 115200;
        bool connected = false;
        /// <summary>
        /// Sent as (SByte)255, which the default unchecked conversion turns into -1, the byte 0xFF.
        /// </summary>
        int END_SYMBOL = 255;

        public override event Action<string> DeviceScanned;


        /// <summary>
        /// Stores settings only; connect opens the port and overwrites portName with the name it is
        /// given.
        /// </summary>
        public USBSerialDevice_Multichannel_V2(string portName, int baudRate = 9600)
        {
            this.portName = portName;
            this.baudRate = baudRate;
        }

        public USBSerialDevice_Multichannel_V2()
        {

        }
        /// <summary>
        /// After a failed Open or a disconnect the port object still exists but is closed, so this
        /// returns false.
        /// </summary>
        public override bool is_connected()
        {
            return serialPort != null && serialPort.IsOpen;
        }

        /// <summary>
        /// Init frame 00-00-FF; connect waits for a three-byte answer to it.
        /// </summary>
        void sendInitCode()
        {
            using (var ms = new MemoryStream())
            {
                using (var writer = new BinaryWriter(ms))
                {
                    writer.Write((SByte)0);
                    writer.Write((SByte)0);
                    writer.Write((SByte)END_SYMBOL);
                    byte[] combinedBytes = ms.ToArray();
                    Console.WriteLine(BitConverter.ToString(combinedBytes));
                    serialPort.Write(combinedBytes, 0, combinedBytes.Length);
                }
            }
        }

        /// <summary>
        /// Polls on the caller's thread and returns everything available at the end, which can be
        /// more or fewer than numBytes bytes.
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

            // Counted after the loop, so bytes that arrived during the last sleep are read too.
            int availableBytes = serialPort.BytesToRead;
            byte[] buffer = new byte[availableBytes]; // Dynamic buffer based on available bytes
            if (availableBytes > 0) serialPort.Read(buffer, 0, availableBytes); // Read the available bytes into the buffer

            return buffer; // Return the buffer with the bytes that were available
        }


        /// <summary>
        /// Nothing here is awaited, so a silent device holds the caller for about a second inside
        /// awaitData.
        /// </summary>
        public async override Task<return_values> connect(string name)
        {
            try
            {
                portName = name;
                // Eight data bits, no parity, one stop bit.
                serialPort = new SerialPort(portName, baudRate, Parity.None, 8, StopBits.One);
                serialPort.Open();


                connected = true;

                // our default value should be our maximum possible value
                channel_number = 18;

                // Data Initialization
                data = new List<CommunicationData>();
                // The list keeps all 18 entries even after channel_number is lowered from the
                // reply below.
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
                // Three bytes are awaited but only the second is used. A reply of fewer than two
                // bytes throws here, and the catch closes the port and reports FAIL.
                byte[] response = awaitData(3);
                channel_number = response[1];
                Console.WriteLine($"{response[1]} {channel_number} devices in total");
                return return_values.SUCCESS;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                // Null only when nothing was created before the throw; otherwise the current port
                // is closed.
                serialPort?.Close();
                connected = false;
                return return_values.FAIL;
            }

        }

        /// <summary>
        /// Throws while serialPort is null, that is before the first connect; otherwise drops
        /// unread received bytes.
        /// </summary>
        public void ClearComm()
        {
            serialPort.DiscardInBuffer();
        }

        /// <summary>
        /// Closing leaves serialPort set, so is_connected turns false through IsOpen.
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
        /// No focus command exists on this link; every call returns FAIL.
        /// </summary>
        protected override async Task<return_values> sendFocus(focus_type focus, int channel)
        {
            return return_values.FAIL;
        }

        /// <summary>
        /// One 7-byte frame, written without waiting for an answer; SUCCESS means only that the
        /// write did not throw.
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
                        writer.Write((SByte)1);
                        writer.Write((SByte)channel);
                        // Two bytes, low byte first, after dropping all but the low 16 bits; 40000
                        // is sent as -25536.
                        writer.Write((Int16)value);
                        writer.Write((SByte)focus);
                        // The state parameter does not reach the frame; this byte is 0 on every
                        // call.
                        writer.Write((SByte)0);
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

                // WriteLine adds the port's NewLine after this text, which already ends in a line
                // feed.
                string command = $"SUPERMODE:{channel}:{(state == supermode_state.ON ? "ON" : "OFF")}\n";
                serialPort.WriteLine(command);
                // A channel beyond the 18 entries throws here after the text was already written,
                // and the call reports FAIL.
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
        /// Record n of the reply, counted from byte 1, fills data[n]: 2 bytes voltage, 2 bytes uA,
        /// 1 byte nA, 4 bytes resistance, read in the machine's byte order.
        /// </summary>
        void decodeData(byte[] rec_data)
        {
            int DataPosition = 0;
            int RecDataPosition = 1;
            // With 29 bytes the records start at 1, 10 and 19, and 28 ends the loop because it is
            // not below 28.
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
                    // nA adds hundredths to uA: uA 12 and nA 5 make 12.05.
                    c.current = uA + (float)nA / 100;
                    c.resistance = (UInt32)resistance;
                    data[DataPosition] = c;
                    DataPosition++;
                }
                catch (Exception ex)
                {
                    // Reached when a record runs past the buffer end, e.g. offset 10 in a 15-byte
                    // reply; that entry is zeroed, and an entry index past data throws on to
                    // readData.
                    Console.WriteLine($"Error decoding data at index {RecDataPosition}: {ex.Message}");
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


        public override async Task<return_values> readData()
        {
            try
            {
                if (!is_connected()) return return_values.FAIL;
                using (var ms = new MemoryStream())
                {
                    using (var writer = new BinaryWriter(ms))
                    {
                        // Request frame 04-FF. awaitData gives up after about a second of silence,
                        // and an empty reply is reported as TIMEOUT.
                        writer.Write((SByte)4);
                        writer.Write((SByte)END_SYMBOL);
                        byte[] combinedBytes = ms.ToArray();
                        serialPort.Write(combinedBytes, 0, combinedBytes.Length);
                    }
                }
                // The reply may be longer than 29 bytes; extra full records go to further entries
                // of data.
                byte[] buffer = awaitData(29);
                // A short but non-empty reply is still passed to decodeData.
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
        /// Reports each port name the system lists through DeviceScanned and returns at once.
        /// </summary>
        public override void scan() /// start SCAN
        {
            foreach (var port in SerialPort.GetPortNames())
            {
                DeviceScanned?.Invoke(port);
            }
        }

        /// <summary>
        /// Left empty because scan does not keep running.
        /// </summary>
        public override void stop_scan() { }
    }
}
