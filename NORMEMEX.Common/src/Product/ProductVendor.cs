namespace NORMEMEX.Common.Product
{
    /// <summary>
    /// Vendor names a DALI gear feature list can carry.
    /// </summary>
    public static class ProductVendor
    {
        public const string Signify = "Signify";
    }
}
