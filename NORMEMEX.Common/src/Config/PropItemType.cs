namespace NORMEMEX.Common.Config
{
    public class PropItemType
    {
        public string name { get; set; } = string.Empty;
        public long value { get; set; }

        public string? arrayValue { get; set; }

        public List<PropBitsItemType>? bits { get; set; }
        /// <summary>
        /// 0xFF means unset. Example: value 0xFF with a null or whitespace-only arrayValue gives
        /// false.
        /// </summary>
        public bool hasSetValue => (value != 0xFF || !string.IsNullOrEmpty(arrayValue?.Trim()));
    }
}
