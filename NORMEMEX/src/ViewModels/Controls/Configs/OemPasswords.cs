/*
 * Declares plain state holders: four old and four current nullable password values, a reactive
 * per-function record of lock state, name and write outcome, and a protection class with no
 * members.
 */
using NORMEMEX.Common.Programs;
using MsBox.Avalonia.Base;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.Controls.Configs
{
    public class OemPasswords
    {
        public OemPasswords()
        {
        }

        public long? OldPassword1 { get; set; }
        public long? OldPassword2 { get; set; }
        public long? OldPassword3 { get; set; }
        public long? OldPassword4 { get; set; }

        public long? CurrentPassword1 { get; set; }
        public long? CurrentPassword2 { get; set; }
        public long? CurrentPassword3 { get; set; }
        public long? CurrentPassword4 { get; set; }
    }

    public class NFCFunctionModel : ViewModelBase
    {
        /// <summary>
        /// These reactive properties raise change notifications on set, so bound views refresh when
        /// any of the four values changes.
        /// </summary>
        [Reactive] public bool IsLocked { get; set; }
        [Reactive] public PasswordProtectionFunction Function { get; set; }
        [Reactive] public string? FunctionName { get; set; }
        [Reactive] public bool IsWritingSucceded { get; set; }
    }

    public class OEM_Protection
    {
        public OEM_Protection()
        {
        }
    }

}
