/*
 * Backs a password-protection panel for a device configuration. It keeps a list of lockable
 * functions and the four-byte old and new passwords typed in the UI, turns them into a parameter
 * item to write, and fills them back from a read item. The constructor builds the full function
 * list in a fixed order. SetFunctionsEnable then stores the device capabilities, sets display
 * names and publishes the supported subset; it has to run before Writing, which reads those
 * capabilities. The full and supported lists hold the same model objects, so a lock set through
 * either list shows in both. Writing packs locked functions into a bit mask and adds the password
 * bytes, Reading sets locks from read properties, and IsFunctionLocked records which functions a
 * write touched.
 */
#nullable enable
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using Avalonia.Controls;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Controls.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using NORMEMEX.ViewModels.Interfaces;
using System.Collections.ObjectModel;

namespace NORMEMEX.ViewModels.Controls.Configs
{
    /// <summary>
    /// Provides a view model that is used by PasswordProtectionControl.
    /// </summary>
    public class PasswordProtectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for IsSupport, so the setter raises a change notification only when the
        /// value actually changes.
        /// </summary>
        private bool _IsSupport = false;
        /// <summary>
        /// Backing fields for the four typed old-password bytes. Null means the box is empty, and
        /// both the partial-entry check and the fallback values in Writing and ReadUIPassword
        /// depend on that.
        /// </summary>
        private byte? _inputOldPassword1 = null;
        private byte? _inputOldPassword2 = null;
        private byte? _inputOldPassword3 = null;
        private byte? _inputOldPassword4 = null;
        /// <summary>
        /// Backing fields for the four typed new-password bytes. Writing reads them only when
        /// IsChangePassword is set.
        /// </summary>
        private byte? _inputNewPassword1 = null;
        private byte? _inputNewPassword2 = null;
        private byte? _inputNewPassword3 = null;
        private byte? _inputNewPassword4 = null;
        private readonly CompositeDisposable _disposables = new();
        
        /// <summary>
        /// Indicates whether all functions are unlocked.
        /// </summary>
        public bool isAllFunctionPass = false;


        /// <summary>
        /// Identifies this panel's function as password protection.
        /// </summary>
        public FunctionNames FunctionName => FunctionNames.PasswordProtection;

        public byte? Bit => null;

        /// <summary>
        /// Capability flags of the connected device, assigned only in SetFunctionsEnable. Writing
        /// dereferences it for the DIM, DALI and 0-10V settings, which are always in the full list,
        /// so it must be set before any write.
        /// </summary>
        private DeviceCapabilitiesInfoData DeviceCapabilitiesInfoData { get; set; }

        [Reactive] public bool IsChecked { get; set; } = false;

        /// <summary>
        /// This property indicates if the device has the support of password protection feature.
        /// </summary>
        public bool IsSupport
        {
            get => _IsSupport;
            set => this.RaiseAndSetIfChanged(ref _IsSupport, value);
        }

        /// <summary>
        /// Every function in the order given by GetEnumListInDefinitionOrder, filled once in the
        /// constructor. The lock states held here are what Writing encodes into the mask.
        /// </summary>
        [Reactive] public ObservableCollection<NFCFunctionModel> FullNFCFunctionList { get; set; } = new ObservableCollection<NFCFunctionModel>();
        /// <summary>
        /// Subset shown to the user for the current device. Each SetFunctionsEnable call replaces
        /// it with a new collection whose items are the same objects as in the full list.
        /// </summary>
        [Reactive] public ObservableCollection<NFCFunctionModel> SupportNFCFunctionList { get; set; } = new ObservableCollection<NFCFunctionModel>();

        /// <summary>
        /// Indicates whether to show Change Password checkbox in the UI.
        /// </summary>
        public bool ShowChangePassword => InputOldPassword1.HasValue && InputOldPassword2.HasValue && InputOldPassword3.HasValue && InputOldPassword4.HasValue;

        /// <summary>
        /// True only when the old password is partly filled: at least one byte is entered and at
        /// least one is still empty. For example, 12, 34, empty, empty gives true, while all four
        /// empty or all four filled gives false.
        /// </summary>
        public bool IsErrorPasswords
        {
            get
            {
                // The bytes are widened to long? only so the four values sit in one list for the
                // two Any checks; empty boxes stay null.
                var passwords = new List<long?>
                {
                    InputOldPassword1,
                    InputOldPassword2,
                    InputOldPassword3,
                    InputOldPassword4
                };

                return passwords.Any(x => x == null) && passwords.Any(x => x != null);
            }
        }

        /// <summary>
        /// The old password in byte format.
        /// </summary>
        public byte? InputOldPassword1
        {
            get => _inputOldPassword1;
            set
            {
                // IsErrorPasswords and ShowChangePassword are computed from the four old bytes and
                // have no setters. Each old-byte setter therefore raises their change
                // notifications itself, so bindings to them refresh.
                this.RaiseAndSetIfChanged(ref _inputOldPassword1, value);
                this.RaisePropertyChanged(nameof(IsErrorPasswords));
                this.RaisePropertyChanged(nameof(ShowChangePassword));
            }
        }

        /// <summary>
        /// The old password in byte format.
        /// </summary>
        public byte? InputOldPassword2
        {
            get => _inputOldPassword2;
            set
            {
                this.RaiseAndSetIfChanged(ref _inputOldPassword2, value);
                this.RaisePropertyChanged(nameof(IsErrorPasswords));
                this.RaisePropertyChanged(nameof(ShowChangePassword));
            }
        }

        /// <summary>
        /// The old password in byte format.
        /// </summary>
        public byte? InputOldPassword3
        {
            get => _inputOldPassword3;
            set
            {
                this.RaiseAndSetIfChanged(ref _inputOldPassword3, value);
                this.RaisePropertyChanged(nameof(IsErrorPasswords));
                this.RaisePropertyChanged(nameof(ShowChangePassword));
            }
        }

        /// <summary>
        /// The old password in byte format.
        /// </summary>
        public byte? InputOldPassword4
        {
            get => _inputOldPassword4;
            set
            {
                this.RaiseAndSetIfChanged(ref _inputOldPassword4, value);
                this.RaisePropertyChanged(nameof(IsErrorPasswords));
                this.RaisePropertyChanged(nameof(ShowChangePassword));
            }
        }

        /// <summary>
        /// Same partial-entry test as IsErrorPasswords, applied to the four new-password bytes.
        /// </summary>
        public bool IsErrorNewPasswords
        {
            get
            {
                var passwords = new List<long?>
                {
                    InputNewPassword1,
                    InputNewPassword2,
                    InputNewPassword3,
                    InputNewPassword4
                };

                return passwords.Any(x => x == null) && passwords.Any(x => x != null);
            }
        }

        /// <summary>
        /// The new password in byte format.
        /// </summary>
        public byte? InputNewPassword1
        {
            get => _inputNewPassword1;
            set
            {
                // Only IsErrorNewPasswords depends on the new bytes, so it is the one extra
                // notification raised here.
                this.RaiseAndSetIfChanged(ref _inputNewPassword1, value);
                this.RaisePropertyChanged(nameof(IsErrorNewPasswords));
            }
        }

        /// <summary>
        /// The new password in byte format.
        /// </summary>
        public byte? InputNewPassword2
        {
            get => _inputNewPassword2;
            set
            {
                this.RaiseAndSetIfChanged(ref _inputNewPassword2, value);
                this.RaisePropertyChanged(nameof(IsErrorNewPasswords));
            }
        }

        /// <summary>
        /// The new password in byte format.
        /// </summary>
        public byte? InputNewPassword3
        {
            get => _inputNewPassword3;
            set
            {
                this.RaiseAndSetIfChanged(ref _inputNewPassword3, value);
                this.RaisePropertyChanged(nameof(IsErrorNewPasswords));
            }
        }

        /// <summary>
        /// The new password in byte format.
        /// </summary>
        public byte? InputNewPassword4
        {
            get => _inputNewPassword4;
            set
            {
                this.RaiseAndSetIfChanged(ref _inputNewPassword4, value);
                this.RaisePropertyChanged(nameof(IsErrorNewPasswords));
            }
        }

        /// <summary>
        /// Represents the first byte of the uint32 used to check or set[precedent] passwords.
        /// </summary>
        public byte? OldPassword1 { get; set; }

        /// <summary>
        /// Represents the second byte of the uint32 used to check or set[precedent] passwords.
        /// </summary>
        public byte? OldPassword2 { get; set; }

        /// <summary>
        /// Represents the third byte of the uint32 used to check or set[precedent] passwords.
        /// </summary>
        public byte? OldPassword3 { get; set; }

        /// <summary>
        /// Represents the fourth byte of the uint32 used to check or set[precedent] passwords.
        /// </summary>
        public byte? OldPassword4 { get; set; }

        /// <summary>
        /// Represents the first byte of the uint32 used to set new passwords.
        /// </summary>
        public byte? NewPassword1 { get; set; }

        /// <summary>
        /// Represents the second byte of the uint32 used to set new passwords.
        /// </summary>
        public byte? NewPassword2 { get; set; }

        /// <summary>
        /// Represents the third byte of the uint32 used to set new passwords.
        /// </summary>
        public byte? NewPassword3 { get; set; }

        /// <summary>
        /// Represents the fourth byte of the uint32 used to set new passwords.
        /// </summary>
        public byte? NewPassword4 { get; set; }

        /// <summary>
        /// Combines all single [precedent] password bytes into one uint32.
        /// </summary>
        public uint? OldPassword => 
            ((uint?)OldPassword1 ?? 0xFF) << 24 |
            ((uint?)OldPassword2 ?? 0xFF) << 16 |
            ((uint?)OldPassword3 ?? 0xFF) << 8 |
            ((uint?)OldPassword4) ??
            0xFF;

        public string DefaultPassword0 => "0000";
        public string DefaultPassword255 => "255255255255";
        /// <summary>
        /// The window that hosts this view.
        /// </summary>
        public Window Window { get; set; }

        /// <summary>
        /// Functions that were checked while writing.
        /// </summary>
        [Reactive] public ObservableCollection<NFCFunctionModel> WritingFunctions { get; set; } = new ObservableCollection<NFCFunctionModel>();
        /// <summary>
        /// Notice text.
        /// </summary>
        [Reactive] public string Notice { get; set; } = "Mcu passwords must not be same as default password.";

        /// <summary>
        /// Indicates whether to select all functions.
        /// </summary>
        [Reactive] public bool IsSelectAll { get; set; } = false;

        /// <summary>
        /// Indicates whether to change password.
        /// </summary>
        [Reactive] public bool IsChangePassword { get; set; } = false;

        /// <summary>
        /// Command used to toggle select all functions.
        /// </summary>
        public ReactiveCommand<Unit,Unit> SelectAllCommand { get; set; }

        /// <summary>
        /// Command used to toggle changing the password.
        /// </summary>
        public ReactiveCommand<Unit, Unit> ChangePasswordCommand { get; set; }

        /// <summary>
        /// Chooses which label set SetFunctionsEnable gives to MB1 and MB207, so it has to be set
        /// before that call to take effect.
        /// </summary>
        public bool IsBlueTooth { get; set; }

        public bool IsConfirmed { get; set; }

        /// <summary>
        /// The full list is built first because LockAll and SetFunctionsEnable iterate it.
        /// </summary>
        public PasswordProtectionViewModel()
        {
            CreateFullNFCFunctionList();
            // SelectAllCommand runs LockAll. ChangePasswordCommand flips IsChangePassword, which
            // decides whether Writing sends the new-password bytes.
            SelectAllCommand = ReactiveCommand.Create(LockAll);
            ChangePasswordCommand = ReactiveCommand.Create(() => { IsChangePassword = !IsChangePassword; });
        }

        /// <summary>
        /// Creates one unlocked model per function in the fixed order; no display names are set
        /// yet, since SetFunctionsEnable fills FunctionName later.
        /// </summary>
        private void CreateFullNFCFunctionList()
        {
            // Get the list of enum values in their definition order
            var enumValuesInOrder = GetEnumListInDefinitionOrder();

            foreach (var function in enumValuesInOrder)
            {
                FullNFCFunctionList.Add(new NFCFunctionModel
                {
                    IsLocked = false,
                    Function = function,
                });
            }
        }

        /// <summary>
        /// Builds the single parameter item that writes locks and passwords. For a locked function,
        /// its enum value is used as a bit position in flag, so a locked function with value 3 sets
        /// bit 3 (flag 8). DIM_SETTING, DALI_SETTING and _010V_SETTING all share bit 8 (256), and
        /// each sets it only if the device reports support for that setting. Bit 8 ends up set if
        /// any one of them qualifies.
        /// </summary>
        public List<ParamItemType> Writing()
        {
            var props = new List<PropJsonType>();
            long flag = 0;
            foreach (var function in FullNFCFunctionList)
            {
                if (function.IsLocked)
                {
                    // The three dimming-related settings are handled apart from the general shift
                    // because they map to one shared bit rather than to their own enum values.
                    if (function.Function is PasswordProtectionFunction.DIM_SETTING or PasswordProtectionFunction._010V_SETTING || function.Function is PasswordProtectionFunction.DALI_SETTING)
                    {
                        if (DeviceCapabilitiesInfoData.support_dim_setting && function.Function is PasswordProtectionFunction.DIM_SETTING)
                        {
                            flag |= 1 << 8;
                        }
                        if (DeviceCapabilitiesInfoData.support_dali_setting && function.Function is PasswordProtectionFunction.DALI_SETTING)
                        {
                            flag |= 1 << 8;
                        }
                        if (DeviceCapabilitiesInfoData.support_010v_setting && function.Function is PasswordProtectionFunction._010V_SETTING)
                        {
                            flag |= 1 << 8;
                        }
                    }
                    else
                    {
                        // Casting to long before shifting lets bit positions of 32 or more be set
                        // as their own bits, which an int shift would not.
                        flag |= (long)1 << (int)function.Function;
                    }

                }
                else
                {
                    // For an unlocked function every branch ORs in zero, so flag keeps only the
                    // bits set by locked functions.
                    if (function.Function is PasswordProtectionFunction.DIM_SETTING or PasswordProtectionFunction._010V_SETTING || function.Function is PasswordProtectionFunction.DALI_SETTING)
                    {
                        if (DeviceCapabilitiesInfoData.support_dim_setting && function.Function is PasswordProtectionFunction.DIM_SETTING)
                        {
                            flag |= 0 << 8;
                        }
                        if (DeviceCapabilitiesInfoData.support_dali_setting && function.Function is PasswordProtectionFunction.DALI_SETTING)
                        {
                            flag |= 0 << 8;
                        }
                        if (DeviceCapabilitiesInfoData.support_010v_setting && function.Function is PasswordProtectionFunction._010V_SETTING)
                        {
                            flag |= 0 << 8;
                        }
                    }
                    else
                    {
                        flag |= (long)0 << (int)function.Function;
                    }
                }
            }//见串口协议


            // The mask and a zero reserve value come before the password properties in both modes.
            props.Add(new PropJsonType
            {
                propName = "locked_function_bits",
                value = flag
            });
            props.Add(new PropJsonType
            {
                propName = "reserve",
                value = 0
            });
            // When changing the password, the typed old bytes are sent as prePassword1 to 4 and
            // the typed new bytes as password1 to 4. Otherwise only password1 to 4 are sent, taken
            // from the old-password boxes. Any empty box is sent as 255 (0xFF).
            if (IsChangePassword)
            {
                props.Add(new PropJsonType
                {
                    propName = "prePassword1",
                    value = InputOldPassword1 ?? 0xFF
                });
                props.Add(new PropJsonType
                {
                    propName = "prePassword2",
                    value = InputOldPassword2 ?? 255
                });
                props.Add(new PropJsonType
                {
                    propName = "prePassword3",
                    value = InputOldPassword3 ?? 255
                });
                props.Add(new PropJsonType
                {
                    propName = "prePassword4",
                    value = InputOldPassword4 ?? 255
                });
                props.Add(new PropJsonType
                {
                    propName = "password1",
                    value = InputNewPassword1 ?? 255
                });
                props.Add(new PropJsonType
                {
                    propName = "password2",
                    value = InputNewPassword2 ?? 255
                });
                props.Add(new PropJsonType
                {
                    propName = "password3",
                    value = InputNewPassword3 ?? 255
                });
                props.Add(new PropJsonType
                {
                    propName = "password4",
                    value = InputNewPassword4 ?? 255
                });
            }
            else
            {
                props.Add(new PropJsonType
                {
                    propName = "password1",
                    value = InputOldPassword1 ?? 255
                });
                props.Add(new PropJsonType
                {
                    propName = "password2",
                    value = InputOldPassword2 ?? 255
                });
                props.Add(new PropJsonType
                {
                    propName = "password3",
                    value = InputOldPassword3 ?? 255
                });
                props.Add(new PropJsonType
                {
                    propName = "password4",
                    value = InputOldPassword4 ?? 255
                });
            }

            // Wraps the properties under the password-protection data name, the OEM_Protection
            // label and the default section, with an empty report list.
            return new List<ParamItemType>
            {
                Parameters.WritePropsToParamItem
                (
                    NFCDataNames.NFC_DATA_FUNC_PASSWORD_PROTECTION,
                    "OEM_Protection",
                    SectionNames.SECTION_DEFAULT,
                    props,
                    new List<PropReportItemType>()
                )
            };
        }

        /// <summary>
        /// Applies a read parameter item to the lock states and always returns true; a null item
        /// leaves everything unchanged.
        /// </summary>
        public bool Reading(ParamItemType? item)
           {
            if (item != null)
            {
                foreach (var prop in item.props)
                {
                    // Matches each property to a supported function by building the name locked_
                    // plus the enum member name, lower-cased with leading underscores dropped, and
                    // comparing without regard to case. DIM_SETTING and _010V_SETTING are first
                    // replaced by the member whose value is 8, so both look up the same property;
                    // other functions use their own name. A value of 1 locks the function, any
                    // other value unlocks it, and properties that match no function are ignored.
                    var function = SupportNFCFunctionList?.FirstOrDefault(f => ("locked_" + ((PasswordProtectionFunction)(f.Function == PasswordProtectionFunction._010V_SETTING ? 8 : (f.Function == PasswordProtectionFunction.DIM_SETTING ? 8 : (int)f.Function))).ToString().TrimStart('_').ToLower() == prop.name.ToLower())); 
                    if (function != null)
                    {
                        function.IsLocked = prop.value == 1;

                    }
                }
                // Copies each supported function's lock into the matching entry of the full list,
                // which is the list Writing encodes.
                foreach (var function in SupportNFCFunctionList)
                {
                    var fullFunction = FullNFCFunctionList.FirstOrDefault(f => f.Function == function.Function);
                    if (fullFunction != null)
                    {
                        fullFunction.IsLocked = function.IsLocked;
                    }
                }
                // Sums only properties whose names start with lower-case password, so password1 to
                // 4 count and prePassword entries do not. When the sum is 0 (for example all four
                // bytes 0) or 1020 (for example all four 255, since 4 × 255 = 1020), every
                // function in both lists is unlocked, whatever the lock properties above said.
                var sum = item.props.Where(x => x.name.StartsWith("password")).Sum(x => x.value);
                if (sum == 0 || sum == 1020)
                {
                    foreach (var function in SupportNFCFunctionList)
                    {
                        function.IsLocked = false;
                    }
                    foreach (var function in FullNFCFunctionList)
                    {
                        function.IsLocked = false;
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// Sets the flag that makes IsFunctionLocked report every function as unlocked; nothing in
        /// this class clears it again.
        /// </summary>
        public void UnlockAllFunction()
        {
            isAllFunctionPass = true;
        }

        /// <summary>
        /// Empties all eight password boxes and leaves change-password mode. Each setter raises its
        /// own notifications, so the error and visibility bindings refresh as well.
        /// </summary>
        public void ClearPassword()
        {
            InputOldPassword1 = null;
            InputOldPassword2 = null;
            InputOldPassword3 = null;
            InputOldPassword4 = null;
            InputNewPassword1 = null;
            InputNewPassword2 = null;
            InputNewPassword3 = null;
            InputNewPassword4 = null;
            IsChangePassword = false;
        }

        /// <summary>
        /// Copies the password properties of a read item into an OemPasswords: password1 to 4
        /// become the current bytes and prePassword1 to 4 the old bytes. Names are compared with
        /// exact case, other properties are ignored, and any missing name leaves that field at its
        /// default.
        /// </summary>
        public OemPasswords ReadMcuPasswords(ParamItemType item)
        {
            var oem_passwords = new OemPasswords();
            foreach (var prop in item.props)
            {
                if (prop.name == "password1")
                {
                    oem_passwords.CurrentPassword1 = prop.value;
                }
                if (prop.name == "password2")
                {
                    oem_passwords.CurrentPassword2 = prop.value;
                }
                if (prop.name == "password3")
                {
                    oem_passwords.CurrentPassword3 = prop.value;
                }
                if (prop.name == "password4")
                {
                    oem_passwords.CurrentPassword4 = prop.value;
                }
                if (prop.name == "prePassword1")
                {
                    oem_passwords.OldPassword1 = prop.value;
                }
                if (prop.name == "prePassword2")
                {
                    oem_passwords.OldPassword2 = prop.value;
                }
                if (prop.name == "prePassword3")
                {
                    oem_passwords.OldPassword3 = prop.value;
                }
                if (prop.name == "prePassword4")
                {
                    oem_passwords.OldPassword4 = prop.value;
                }
            }
            return oem_passwords;
        }

        /// <summary>
        /// Captures the typed passwords, with the old boxes as the old bytes and the new boxes as
        /// the current bytes. Empty boxes become 0 here, unlike Writing, which sends 255 for them.
        /// </summary>
        public OemPasswords ReadUIPassword()
        {
            var oem_passwords = new OemPasswords
            {
                OldPassword1 = InputOldPassword1 ?? 0,
                OldPassword2 = InputOldPassword2 ?? 0,
                OldPassword3 = InputOldPassword3 ?? 0,
                OldPassword4 = InputOldPassword4 ?? 0,
                CurrentPassword1 = InputNewPassword1 ?? 0,
                CurrentPassword2 = InputNewPassword2 ?? 0,
                CurrentPassword3 = InputNewPassword3 ?? 0,
                CurrentPassword4 = InputNewPassword4 ?? 0
            };
            return oem_passwords;
        }

        /// <summary>
        /// Stores the device capabilities, names every function and publishes the supported subset.
        /// Each function gets its Description text or its enum name. MB1 and MB207 then get the
        /// Bluetooth or non-Bluetooth label, but only when the device reports support for them.
        /// </summary>
        public void SetFunctionsEnable(DeviceCapabilitiesInfoData data)
        {
            var supportFunctions = new ObservableCollection<NFCFunctionModel>();

            DeviceCapabilitiesInfoData = data;
            // Process each function in FullNFCFunctionList
            foreach (var function in FullNFCFunctionList)
            {
                // Set the function name
                function.FunctionName = GetDescription(function.Function);

                // Customize function name based on IsBlueTooth
                if (IsBlueTooth)
                {
                    if (data.support_mb1 && function.Function == PasswordProtectionFunction.MB1)
                    {
                        function.FunctionName = "Luminaire Infomation";
                    }
                    if (data.support_mb207 && function.Function == PasswordProtectionFunction.MB207)
                    {
                        function.FunctionName = "Luminaire Maintenance";
                    }
                }
                else
                {
                    if (data.support_mb1 && function.Function == PasswordProtectionFunction.MB1)
                    {
                        function.FunctionName = "Memory Bank 01";
                    }
                    if (data.support_mb207 && function.Function == PasswordProtectionFunction.MB207)
                    {
                        function.FunctionName = "Memory Bank 207";
                    }
                }

                // Add to supportFunctions
                supportFunctions.Add(function);
            }

            // Remove functions that are not supported by the device
            foreach (var function in FullNFCFunctionList)
            {
                // A function is dropped only if data has a property named support_ plus its
                // lower-cased name without leading underscores, and that property holds false. For
                // example, _010V_SETTING checks support_010v_setting. Functions with no such
                // property stay in the list.
                var propertyName = "support_" + function.Function.ToString().TrimStart('_').ToLower();
                var property = data.GetType().GetProperty(propertyName);

                if (property != null)
                {
                    var value = property.GetValue(data, null);
                    if (value != null && !(bool)value)
                    {
                        supportFunctions?.Remove(function);
                    }
                }
            }

            // Assigning a new collection raises the reactive change notification for
            // SupportNFCFunctionList, so the view rebinds to the filtered list.
            SupportNFCFunctionList = supportFunctions;
        }

        /// <summary>
        /// Reports whether a named function is locked and records it as part of the current write.
        /// isChecked or the unlock-all flag returns false at once, without recording anything.
        /// Otherwise the name is matched against enum member names ignoring case, and First throws
        /// InvalidOperationException when nothing matches. The function is marked as written
        /// successfully when unlocked, and it is added to WritingFunctions once, however often it
        /// is queried.
        /// </summary>
        public bool IsFunctionLocked(string functionName, bool isChecked = false)
        {
            if (isChecked)
            {
                return false;
            }
            if (isAllFunctionPass)
            {
                return false;
            }
            var function = FullNFCFunctionList.First(x => x.Function.ToString().ToLower() == functionName.ToLower());
            function.IsWritingSucceded = !function.IsLocked;
            if (!WritingFunctions.Any( x => x.Function == function.Function))
            {
                WritingFunctions.Add(function);
            }
            return function.IsLocked;
        }

        /// <summary>
        /// Checks the OldPassword1 to 4 properties, not the typed input boxes. All four 0 fails
        /// with a message, all four 255 fails with no message, and any empty byte fails as
        /// incomplete. The checks run in this order, so 0, 0, 0, null falls through to the
        /// incomplete case. Any other full set of four bytes passes.
        /// </summary>
        public ValidationMessage Validate()
        {
            var p1 = OldPassword1 == 0;
            var p2 = OldPassword2 == 0;
            var p3 = OldPassword3 == 0;
            var p4 = OldPassword4 == 0;
            if (p1 && p2 && p3 && p4)
            {
                return new ValidationMessage
                {
                    IsValid = false,
                    Messages = new List<string> { "Password cannot be all 0" }
                };
            }
            else if (OldPassword1 == 255 && OldPassword2 == 255 && OldPassword3 == 255 && OldPassword4 == 255)
            {
                return new ValidationMessage
                {
                    IsValid = false
                };
            }
            else  if (OldPassword1 == null || OldPassword2 == null || OldPassword3 == null || OldPassword4 == null)
            {
                return new ValidationMessage
                {
                    IsValid = false,
                    Messages = new List<string> { "Please input complete password" }
                };
            }
            else
            {
                return new ValidationMessage
                {
                    IsValid = true
                };
            }
        }

        /// <summary>
        /// Reads the Description attribute on the enum member and falls back to the member name
        /// when the attribute is absent.
        /// </summary>
        private string GetDescription(PasswordProtectionFunction function)
        {
            // Use reflection to get the Description attribute
            var description = function.GetType()
                .GetField(function.ToString())
                ?.GetCustomAttributes(typeof(DescriptionAttribute), false)
                .FirstOrDefault() as DescriptionAttribute;

            return description != null ? description.Description : function.ToString();
        }

        /// <summary>
        /// Fixes the display order of the 26 functions. This order decides list positions only,
        /// while the bits in Writing come from each member's numeric value.
        /// </summary>
        public static List<PasswordProtectionFunction> GetEnumListInDefinitionOrder()
        {
            var enumValues = new List<PasswordProtectionFunction>
            { 
                    PasswordProtectionFunction.AOC,
                    PasswordProtectionFunction.INTELLIGENT_CLO,
                    PasswordProtectionFunction.CLO,
                    PasswordProtectionFunction.WARM_AND_COLD_WHITE,
                    PasswordProtectionFunction.CORRIDOR,
                    PasswordProtectionFunction.START_UP_TIME,
                    PasswordProtectionFunction.DALI_SETTING,
                    PasswordProtectionFunction.DALI_ADDRESSING,
                    PasswordProtectionFunction.DALI_MIN_DIM_LEVEL,
                    PasswordProtectionFunction.DC_EMERGENCY,
                    PasswordProtectionFunction.DIAGNOSTICS_READ,
                    PasswordProtectionFunction.LAMP_ON_TIME,
                    PasswordProtectionFunction.MB1,
                    PasswordProtectionFunction.MB207,
                    PasswordProtectionFunction.DIM_SETTING,
                    PasswordProtectionFunction._010V_SETTING,
                    PasswordProtectionFunction.LUMINAIRE_TEMPERATURE_PROTECTION,
                    PasswordProtectionFunction.AC_AMPLITUDE_DIMMING,
                    PasswordProtectionFunction.END_OF_LIFE,
                    PasswordProtectionFunction.INTEGRATED_DALI_POWER_SUPPLY,
                    PasswordProtectionFunction.NIGHT_ENERGY_SAVING_MODE,
                    PasswordProtectionFunction.ZTV,
                    PasswordProtectionFunction.AUX_POWER,
                    PasswordProtectionFunction.DTL,
                    PasswordProtectionFunction.SERIAL_NUMBER,
                    PasswordProtectionFunction.OWP,
            };

            return enumValues;
        }

        public string CheckAfterCompleting()
        {
            return "";
        }

        /// <summary>
        /// Sets every function in both lists to the opposite of IsSelectAll without changing
        /// IsSelectAll itself. When IsSelectAll is false everything is locked, and when it is true
        /// everything is unlocked.
        /// </summary>
        private void LockAll()
        {
            foreach (var function in FullNFCFunctionList)
            {
                function.IsLocked = !IsSelectAll;
            }
            foreach (var function in SupportNFCFunctionList)
            {
                function.IsLocked = !IsSelectAll;
            }
        }
    }
}
