namespace ImplantController
{
    /// <summary>
    /// What a DataReader reads from a saved measurement file.
    /// </summary>
    public class DeserializedData
    {
        public PumpData pump;
    }
}
