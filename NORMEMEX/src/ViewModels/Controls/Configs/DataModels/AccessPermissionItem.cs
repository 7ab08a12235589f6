/*
 * Plain data row pairing a function id and display name with its chosen permission option.
 */
using NORMEMEX.ViewModels.Common;

namespace NORMEMEX.ViewModels.Controls.Configs.DataModels
{
    public class AccessPermissionItem
    {
        public int FuncId { get; set; }
        public string FuncName { get; set; } = string.Empty;
        public AccessPermissionOptions PermissionOption { get; set; }
    }
}
