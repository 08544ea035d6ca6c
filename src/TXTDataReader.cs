/*
 * Reads a text file whose path is given to the constructor. Its first line is pump data in
 * PumpData's comma format, its second line ends with a channel count, and each later line is one
 * CommunicationData record. ReadCommunicationData yields the records in groups of that many lines,
 * while Read returns an empty DeserializedData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace ImplantController
{
    class TXTDataReader : DataReader
    {
        private string filepath = "your_file.txt";

        public TXTDataReader(string path) 
        {
            filepath = path;
        }
        public override DeserializedData Read(string path) {
            return new DeserializedData();
        }


        /// <summary>
        /// Uses the path from the constructor. A missing file or a blank first line gives a default
        /// PumpData, and a malformed line gives whatever FromString returns.
        /// </summary>
        public override PumpData ReadPumpData()
        {
            PumpData pumpData = new PumpData();

            if (File.Exists(filepath))
            {
                string firstLine = File.ReadLines(filepath).FirstOrDefault();
                Console.WriteLine("First line: " + firstLine);

                if (string.IsNullOrWhiteSpace(firstLine))
                {
                    Console.WriteLine("File is empty or first line is blank.");
                    return pumpData;
                }

                pumpData = PumpData.FromString(firstLine);
            }
            return pumpData;
        }

        public override IEnumerable<List<CommunicationData>> ReadCommunicationData()
        {
            List<CommunicationData> data = new List<CommunicationData>();
            if (!File.Exists(filepath))
            {
                // When the file is missing, the caller still gets one empty group.
                yield return data; //covers null and exceptions
            }
            else {
                string[] lines = File.ReadAllLines(filepath);

                // The last space-separated token of the second line, such as 4 in a line ending "
                // 4", sets how many lines make up one group.
                int numberOfChannels = int.Parse(lines[1].Split(' ').Last()); //this should be the number of lines per chunk of five data points.

                lines = lines.Skip(2).ToArray(); //Skips the pump data and the "Flow_(enum type)" line

                Console.WriteLine("First line: " + lines.FirstOrDefault());

                int linecounter = 0;
                
                foreach (string line in lines)
                {
                    // Blank lines still count toward the group size, so a group can hold fewer
                    // records than there are channels.
                    if (line.Trim().Length > 0) {
                        CommunicationData commData = CommunicationData.FromString(line);
                        Console.WriteLine($"Parsed current: {commData.current}");
                        data.Add(commData);
                    }
                    linecounter++;
                    if (linecounter >= numberOfChannels)
                    {
                        yield return data;
                        data = new List<CommunicationData>();
                        linecounter = 0;
                    }
                }
            } 
        }
    }
}
