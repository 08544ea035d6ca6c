/*
 * Holds one record as public read-write auto-properties; no member computes or validates anything,
 * so callers set and read each value directly.
 */
namespace ImplantController
{
    /// <summary>
    /// Internal by default, so visible only within its assembly; strings start null and decimals
    /// zero until assigned.
    /// </summary>
    class data
    {
        public string ID { get; set; }
        public string Platform { get; set; }
        public string IEM { get; set; }
        public string Coating { get; set; }
        public string IEMGeometry { get; set; }

        public decimal IEMMR1 { get; set; }
        public decimal IEMMR2 { get; set; }
        public string Source { get; set; }


        public string Solvent { get; set; }
        public string TargetSolvent { get; set; }
        public string Target { get; set; }

        /// <summary>
        /// Unit strings are stored apart from the decimal values, and nothing here converts between
        /// them.
        /// </summary>
        public string SourceConcentrationUnit { get; set; }
        public string TargetConcentrationUnit { get; set; }
        public decimal PolyConcentration { get; set; }
        public decimal CSDiam { get; set; }
        public decimal CSLen { get; set; }
        public decimal CSWidth { get; set; }
        public decimal Length { get; set; }
        public decimal Thickness { get; set; }
        public decimal SConc { get; set; }
        public decimal TConc { get; set; }
        public decimal NumChannels { get; set; }
    }


}
