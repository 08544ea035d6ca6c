/*
 * Holds a pump's descriptive and numeric settings and converts them to and from one line of 19
 * values separated by ", ". ToString writes the fields in a fixed order, and FromString reads them
 * back by position, parsing the last eight as decimals in the invariant culture. On any failure
 * FromString shows a message and returns a default value rather than throwing.
 */
using System;
using System.Linq;


namespace ImplantController
{
    /// <summary>
    /// As a struct, its default value has null strings and zero decimals, which is what FromString
    /// returns on failure.
    /// </summary>
    public struct PumpData
    {
        public string ID { get; set; }
        public string Platform { get; set; }
        public string IEM { get; set; }
        public string Coating { get; set; }
        public string IEMGeometry { get; set; }
        public string Source { get; set; }
        public string Solvent { get; set; }
        public string TargetSolvent { get; set; }

        public string Target { get; set; }

        public string SourceConcentrationUnit { get; set; }

        public string TargetConcentrationUnit { get; set; }
        /// <summary>
        /// Polymer concentration percent (0-100).
        /// </summary>
        public decimal PolyConcentration { get; set; }

        /// <summary>
        /// Channel Diameter (mm)
        /// </summary>
        public decimal CSDiam { get; set; }

        /// <summary>
        /// Channel System Length (for circular cross sections)
        /// </summary>
        public decimal CSLen { get; set; }

        /// <summary>
        /// Channel System Width (for rectangular cross sections)
        /// </summary>
        public decimal CSWidth { get; set; }

        /// <summary>
        /// Immune Exclusion Membrane Line Length (mm)
        /// </summary>
        public decimal Length { get; set; }

        /// <summary>
        /// Source Concentration
        /// </summary>
        public decimal SConc { get; set; }

        /// <summary>
        /// Delivery Concentration
        /// </summary>
        public decimal TConc { get; set; }
        /// <summary>
        /// Stored as a decimal like the other numeric fields, so FromString accepts both "4" and
        /// "4.0".
        /// </summary>
        public decimal NumChannels { get; set; }


        /// <summary>
        /// This writes the 19 fields joined by ", " in the same order that FromString reads them,
        /// so reordering a property here breaks round-tripping. Numbers are written in the
        /// invariant culture, as FromString reads them.
        /// </summary>
        public override string ToString()
        {
            // Convert.ToString turns a null string field into an empty one, so a default ID is
            // written as "" and reads back as an empty string, not null. Decimals keep their
            // scale, so 2.50m is written as "2.50".
            return (
              string.Join(
                    ", ",
                    new object[]
                    {
                  ID,
                  Platform,
                  IEM,
                  Coating,
                  IEMGeometry,
                  Source,
                  Solvent,
                  TargetSolvent,
                  Target,
                  SourceConcentrationUnit,
                  TargetConcentrationUnit,
                  PolyConcentration,
                  CSDiam,
                  CSLen,
                  CSWidth,
                  Length,
                  SConc,
                  TConc,
                  NumChannels,
                    }.Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture))));
        } 

        public static PumpData FromString(string csv)
        {
            try
            {

                // The separator is exactly ", ". A text field that itself contains ", " adds an
                // extra value and fails the count check, while a bare "," stays inside one field.
                string[] values =
                    csv.Split(new[] { ", " }, StringSplitOptions.None).Select(p => p.Trim()).ToArray();
                // Lines with too few or too many values both fail here and end in the catch below.
                if (values.Length != 19)
                    throw new FormatException("Expected 19 comma-separated values.");

                // With the invariant culture, "2.5" parses as two and a half whatever the
                // machine's culture.
                var culture = System.Globalization.CultureInfo.InvariantCulture;

                return new PumpData
                {
                    ID = values[0],
                    Platform = values[1],
                    IEM = values[2],
                    Coating = values[3],
                    IEMGeometry = values[4],
                    Source = values[5],
                    Solvent = values[6],
                    TargetSolvent = values[7],
                    Target = values[8],
                    SourceConcentrationUnit = values[9],
                    TargetConcentrationUnit = values[10],
                    PolyConcentration = decimal.Parse(values[11], culture),
                    CSDiam = decimal.Parse(values[12], culture),
                    CSLen = decimal.Parse(values[13], culture),
                    CSWidth = decimal.Parse(values[14], culture),
                    Length = decimal.Parse(values[15], culture),
                    SConc = decimal.Parse(values[16], culture),
                    TConc = decimal.Parse(values[17], culture),
                    NumChannels = decimal.Parse(values[18], culture)
                };
            }catch (Exception e)
            {
                // Every failure, including a null csv, is reported in a message box instead of
                // being thrown to the caller.
                System.Windows.Forms.MessageBox.Show("Error opening pump data: " + e.ToString());
                return new PumpData();
            }
         
        }


    }
}
