/*
 * Holds one measurement record as six settable properties covering channel, current, voltage,
 * resistance, elapsed seconds and a translated voltage, with no logic linking them.
 */
using System;

namespace ImplantController
{
    class DataPoint
    {
        public int Channel
        {
            get;
            set;
        }

        public float MeasuredCurrent
        {
            get;
            set;
        }

        public int MeasuredVoltage
        {
            get;
            set;
        }


        public UInt32 CalculatedResistance
        {
            get;
            set;
        }

        public int SecondsFromStart
        {
            get;
            set;
        }

        public int TranslatedOctostatVoltage
        {
            get;
            set;
        }
    }
}
