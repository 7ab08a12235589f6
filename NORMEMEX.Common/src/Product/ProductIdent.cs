/*
 * Mutable record pairing DriverType and DriverSubtype with optional model, current range and
 * flags; unset fields stay null, zero or false.
 */
namespace NORMEMEX.Common.Product
{
    public class ProductIdent
    {
        public int DriverType { get; set; }
        public int DriverSubtype { get; set; }
        public string ProductModel { get; set; }
        public int MaxCurrent { get; set; }
        public int MinCurrent { get; set; }
        public bool IsSupport010 { get; set; }
        public bool CanUpgrade { get; set; }
    }
}
