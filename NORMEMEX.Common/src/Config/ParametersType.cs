/*
 * Root of a parameter template: metadata plus the parameter list, with product defaulting to
 * "DMX".
 */
namespace NORMEMEX.Common.Config
{
    public class ParametersType
    {
        public string version { get; set; } = string.Empty;
        public string type { get; set; } = string.Empty;
        public int capacity { get; set; }
        public List<ParamItemType> parameters { get; set; } = new List<ParamItemType>();
        public string product { get; set; } = "DMX";

        internal void Clear()
        {
            // Resets capacity to 64, not to 0, and leaves version, type and product unchanged.
            capacity = 64;
            parameters.Clear();
        }
    }
}
