/*
 * Groups four parallel arrays of readings, each allocated with sixteen entries by the constructor.
 */
namespace ImplantController
{
    internal class measured_data
    {
        public int[] measuredVoltage;

        public float[] calculatedCurrent;

        public string[] times;

        public float[] calculatedResistance;

        public measured_data()
        {
            measuredVoltage = new int[16];
            calculatedCurrent = new float[16];
            // The times entries start as null and the numeric entries as zero until something
            // fills them.
            times = new string[16];
            calculatedResistance = new float[16];
        }
    }
}
