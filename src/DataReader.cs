/*
 * Base for reading a recording from a path, pump data, and batches of communication samples. Each
 * of its three methods throws NotImplementedException, so a method can only be used through a
 * derived class that overrides it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace ImplantController
{
    //This class is responsible for reading the data

    public class DataReader
    {


        public virtual DeserializedData Read(string path)
        {
            throw new NotImplementedException("This method should be overridden in derived classes.");
        }

        public virtual PumpData ReadPumpData()
        {
            throw new NotImplementedException("This method should be overridden in derived classes.");
        }

        public virtual IEnumerable<List<CommunicationData>> ReadCommunicationData()
        {
            throw new NotImplementedException("This method should be overridden in derived classes.");
        }
    }

}
