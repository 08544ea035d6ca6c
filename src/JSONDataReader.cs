/*
 * Reads a data file in which the first 21 lines hold one PumpData JSON object and the remaining
 * lines are parsed in 9-line blocks as CommunicationData JSON objects. Enums are read from their
 * string names and time spans through CustomTimeSpanConverter. Any failure shows a message and
 * returns what was read up to that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.IO;
using System.Text.Json.Serialization;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace ImplantController
{
    public class JSONDataReader : DataReader
    {
        public override DeserializedData Read(string path)
        {
            DeserializedData read = new DeserializedData();
            try
            {
                List<CommunicationData> data = new List<CommunicationData>();

                if (!File.Exists(path))
                    throw new FileNotFoundException("Data file not found", path);

                string[] lines = File.ReadAllLines(path);
                // Fewer than 21 lines cannot hold the pump object, so this throws into the catch
                // below.
                if (lines.Length < 21)
                    throw new InvalidDataException("Insufficient data for PumpData");

                // Reconstruct PumpData JSON text
                string pumpJson = string.Join(Environment.NewLine, lines.Take(21));

                // Deserialize the PumpData JSON
                read.pump = JsonSerializer.Deserialize<PumpData>(pumpJson, new JsonSerializerOptions
                {
                    Converters =
                    {
                        new JsonStringEnumConverter(),
                        new CustomTimeSpanConverter()
                    }
                });

                var comSerializeOptions = new JsonSerializerOptions
                {
                    Converters =
                    {
                        new JsonStringEnumConverter(),
                        new CustomTimeSpanConverter()
                    }
                };
                // Read the rest as CommunicationData in chunks of 9 lines
                for (int i = 21; i + 8 < lines.Length; i += 9)
                {
                    // Only full blocks are read. With 39 lines, blocks start at 21 and 30; with 38
                    // lines only the block at 21 is read, because 30 + 8 is not below 38.
                    string commJson = string.Join(Environment.NewLine, lines.Skip(i).Take(9));
                    Console.WriteLine(commJson);
                    var commData = JsonSerializer.Deserialize<CommunicationData>(commJson, comSerializeOptions);
                    data.Add(commData);
                }
            }catch ( Exception ex) {
                // Any exception, including a missing file, ends reading here. The result keeps a
                // pump value only if its parse had already succeeded.
                System.Windows.Forms.MessageBox.Show("Unable to read out data. The data might be saved in an old format.");
            }
            return read;
        }
    }
}
