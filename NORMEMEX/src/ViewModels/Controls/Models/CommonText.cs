namespace NORMEMEX.ViewModels.Controls.Models
{
    /// <summary>
    /// Fixed UI texts shared by the config pages.
    /// </summary>
    public static class CommonText
    {
        /// <summary>Shown in a field that no device has filled yet.</summary>
        public const string CE_UNKNOWNCONTENTS = "-";
    }
}
