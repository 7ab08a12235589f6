/*
 * Backs a DALI administrator page. The user picks a target (all devices, a group, a short address
 * or unaddressed devices), a device type and one of its commands, optionally with DTR and data
 * bytes, and sends the command through DALIManager and DALIDevice.Instance. Choosing a device type
 * reloads Commands, SearchCommand filters them into SearchCommands, and SelectedCommand is taken
 * from that filtered list. Setting SelectedCommand decides which DTR and value inputs are shown
 * and pre-ticked, resets them to zero and enables SendAdministratorCommand through CanSendCommand.
 * Each byte input is an integer property paired with a hex-text property; the two keep each other
 * in step, and a private flag stops their setters from calling each other without end.
 * SendAdminDataAsync sends its frames in a fixed order, logs them as text in DataSentList and
 * shows the decoded reply in CommandResponseAnswer.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using NORMEMEX.Common.Devices.DALI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;
using Avalonia.Controls;
using NORMEMEX.Common.Devices;
using System.Collections.Generic;
using MsBox.Avalonia;
using DynamicData;
using MsBox.Avalonia.Base;
using Avalonia.Threading;
using Avalonia;
using System.Reactive;
using System.Linq;
using System.Globalization;
using System.Reactive.Linq;

namespace NORMEMEX.ViewModels.IDALI
{
      
    /// <summary>
    /// View model for the administrator sub-page; SetWindow supplies the window that owns the error
    /// dialog shown when a send fails.
    /// </summary>
    public class DALIAdministratorSubpageViewModel : ViewModelBase
    {
        /// <summary>
        /// The lists are built before the first device type is chosen, because its setter fills
        /// Commands and selects the first command, which clears DataSentList.
        /// </summary>
        public DALIAdministratorSubpageViewModel()
        {
            // Groups[0] is read below, so this throws if GetDefaultList returns no groups.
            Groups = new ObservableCollection<DALIGroup>(DALIGroup.GetDefaultList());
            // Short addresses 0 to 63, the 64 values Enumerable.Range(0, 64) yields.
            Addresses = new ObservableCollection<int>(Enumerable.Range(0, 64));
            DevTypes = new ObservableCollection<DaliDevType>(DaliDevType.GetDefaultList());
            Commands = new ObservableCollection<DaliCommand>();
            SearchCommands = new ObservableCollection<DaliCommand>();
            DataSentList = new ObservableCollection<string>();
            SelectedGroupObject = Groups[0];
            // Going through the property setter, ALL turns off both EnableGroup and
            // EnableShortAddress, so neither picker is active at start.
            OperatingObjectType = DaliAddressType.ALL;
            // Assigning the LED lamp type runs its setter, which loads that type's commands and
            // selects the first; First throws if DevTypes holds no LED_LAMP entry.
            SelectedDevTypeAdmin = DevTypes.First(x => x.TypeID == DaliDevType.DevTypeEnumeration.LED_LAMP);
            // The command can run only while CanSendCommand is true, which the SelectedCommand
            // setter sets for a non-null command and clears for null.
            SendAdministratorCommand = ReactiveCommand.CreateFromTask(SendAdminDataAsync, this.WhenAnyValue(x => x.CanSendCommand));
        }

        public void SetWindow(Window window)
        {
            // Kept as the owner of the modal error box in SendDataFailureAsync.
            _MainWindow = window;
        }

        /// <summary>
        /// DALI Groups available
        /// </summary>
        public ObservableCollection<DALIGroup> Groups { get; set; }

        [Reactive]
        public DALIGroup SelectedGroupObject { get; set; }

        [Reactive]
        public bool EnableGroup { get; set; }

        /// <summary>
        /// DALI Addresses available
        /// </summary>
        public ObservableCollection<int> Addresses { get; set; }

        [Reactive]
        public int SelectedAddress { get; set; }

        [Reactive]
        public bool EnableShortAddress { get; set; }

        /// <summary>
        /// DALI Device Types available
        /// </summary>
        public ObservableCollection<DaliDevType> DevTypes { get; set; }
        private DaliDevType _SelectedDevTypeAdmin;
        /// <summary>
        /// The setter swaps the command set: Commands is refilled for the new TypeID and its first
        /// entry is selected. The change is raised last, after the lists and the selection already
        /// reflect the new type. SearchCommands[0] throws if the type has no commands.
        /// </summary>
        public DaliDevType SelectedDevTypeAdmin
        {
            get
            {
                return _SelectedDevTypeAdmin;
            }
            set
            {
                Commands.Clear();
                Commands.AddRange(DaliCommand.GetDefaultList(value.TypeID));
                SearchCommands.AddRange(Commands);
                SelectedCommand = SearchCommands[0];
                // This runs the SearchCommand setter even when the text is already empty, because
                // that setter has no early return. Its empty branch clears SearchCommands and
                // refills it from Commands, which removes the items appended just above and
                // anything left from the previous type.
                SearchCommand = string.Empty;
                this.RaiseAndSetIfChanged(ref _SelectedDevTypeAdmin, value);
            }
        }

        private string _SearchCommand;
        /// <summary>
        /// Filters Commands into SearchCommands, always starting from the full list rather than the
        /// previous result. Matches are ordered by name length, so the shortest matching name comes
        /// first and is selected. Text that parses as an integer also matches by CommandData:
        /// typing 16 matches commands whose name contains 16 or whose CommandData is 16. When
        /// nothing matches, SearchCommands stays empty and SelectedCommand keeps its old value.
        /// </summary>
        public string SearchCommand
        {
            get
            {
                return _SearchCommand;
            }
            set
            {

                if (value != string.Empty)
                {
                    SearchCommands.Clear();

                    if (int.TryParse(value, out int _))
                    {
                        int digiCmd = int.Parse(value);
                        // Case is ignored by upper-casing both the name and the search text.
                        List<DaliCommand> filteredCommands = Commands.Where(x => x.Name.ToUpper().Contains(value.ToUpper()) || x.CommandData == digiCmd).OrderBy(x => x.Name.Length).ToList();
                        SearchCommands.AddRange(filteredCommands);
                        if (filteredCommands.Count > 0)
                        {
                            SelectedCommand = SearchCommands.First();
                        }
                    }
                    else
                    {
                        List<DaliCommand> filteredCommands = Commands.Where(x => x.Name.ToUpper().Contains(value.ToUpper())).OrderBy(x => x.Name.Length).ToList();
                        SearchCommands.AddRange(filteredCommands);
                        if (filteredCommands.Count > 0)
                        {
                            SelectedCommand = SearchCommands.First();
                        }
                    }
                }

                else
                {
                    // Empty text restores every command of the current type and selects the first.
                    SearchCommands.Clear();
                    SearchCommands.AddRange(Commands);
                    SelectedCommand = SearchCommands.First();
                }
                // Stored after the lists change, so observers of SearchCommand see the list
                // already filtered.
                this.RaiseAndSetIfChanged(ref _SearchCommand, value);
            }
        }

        /// <summary>
        /// Device commands for the device type
        /// </summary>
        public ObservableCollection<DaliCommand> Commands { get; set; }



        /// <summary>
        /// Device commands to Search for the device type
        /// </summary>
        public ObservableCollection<DaliCommand> SearchCommands { get; set; }

        /// <summary>
        /// Drives the can-execute state of SendAdministratorCommand.
        /// </summary>
        [Reactive]
        public bool CanSendCommand { get; set; }

        private DaliCommand _SelectedCommand;
        /// <summary>
        /// The setter runs its side effects on every assignment, even when the same command is
        /// assigned again, and only then raises the change.
        /// </summary>
        public DaliCommand SelectedCommand
        {
            get
            {
                return _SelectedCommand;
            }
            set
            {
                // Each DTR box is shown and pre-ticked exactly when the command uses that
                // register, the value input is enabled when the command takes a data byte, and
                // SendTwice presets the repeat option. Resetting the four numbers to 0 also resets
                // their hex boxes to 00 through their setters.
                if (value != null)
                {
                    CanSendCommand = true;
                    HideDTR0 = !value.WithDTR0;
                    HideDTR1 = !value.WithDTR1;
                    HideDTR2 = !value.WithDTR2;
                    IsSendDTR0Admin = value.WithDTR0;
                    IsSendDTR1Admin = value.WithDTR1;
                    IsSendDTR2Admin = value.WithDTR2;
                    IsSendDataValue = value.WithValue;
                    IsRepeatCommandAdmin = value.SendTwice;
                    DTR0Value = 0;
                    DTR1Value = 0;
                    DTR2Value = 0;
                    SendDataValue = 0;
                    // Clears the log of the previous send so it never appears under a different
                    // command.
                    DataSentList.Clear();
                    // By De Morgan this is true when at least one of the three DTR send flags is
                    // set, and false when none is.
                    HideDTRData = !(!IsSendDTR0Admin && !IsSendDTR1Admin && !IsSendDTR2Admin);
                }

                else
                {
                    // With no command, every DTR input is hidden and sending is disabled; the DTR
                    // values and flags keep their last settings.
                    HideDTR0 = true;
                    HideDTR1 = true;
                    HideDTR2 = true;
                    HideDTRData = false;
                    CanSendCommand = false;
                }
                this.RaiseAndSetIfChanged(ref _SelectedCommand, value);
            }
        }


        [Reactive]
        public bool IsSendDTR0Admin { get; set; }
        [Reactive]
        public bool HideDTR0 { get; set; }

        /// <summary>
        /// DTR0HexValue sets this before it writes DTR0Value, so DTR0Value knows not to write the
        /// hex text back; DTR0Value then clears it, making each update a single round trip.
        /// </summary>
        private bool FromDTR0HexValue;
        public int? _DTR0Value;
        /// <summary>
        /// Integer side of the DTR0 pair. Null, as from a cleared number box, becomes 0. When the
        /// stored value is already 0, it is first set to 1 so that RaiseAndSetIfChanged, which
        /// notifies only on a real change, fires and the box shows 0 again. Unless the hex setter
        /// started the call, the new value is echoed to DTR0HexValue as two upper-case hex digits.
        /// </summary>
        public int? DTR0Value
        {
            get
            {
                return _DTR0Value;
            }
            set
            {
                if (value == null)
                {
                    if (_DTR0Value == 0)
                    {
                        this.RaiseAndSetIfChanged(ref _DTR0Value, 1);
                    }
                    this.RaiseAndSetIfChanged(ref _DTR0Value, 0);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _DTR0Value, value);
                }

                if (!FromDTR0HexValue)
                {
                    // This formats value, not the stored field. For null it gives an empty string,
                    // which the hex setter rejects and turns into 00. A value above 255, say 300,
                    // becomes 12C, which the hex setter also rejects, resetting both sides to 0.
                    DTR0HexValue = $"{value:X2}";
                }
                else
                {
                    FromDTR0HexValue = false;
                }
            }
        }

        public string? _DTR0Hexvalue;
        /// <summary>
        /// Hex side of the DTR0 pair, accepting 00 to FF after trimming. Valid text is normalised:
        /// " a " becomes 0A and sets DTR0Value to 10. Text that will not parse or is above FF, such
        /// as 1G or 100, resets both sides to 0.
        /// </summary>
        public string? DTR0HexValue
        {
            get
            {
                return _DTR0Hexvalue;
            }
            set
            {
                // Set first, so the DTR0Value assignments below do not echo back into this setter.
                FromDTR0HexValue = true;
                if (value == null)
                {
                    // A null text sets the number to 0 and the text to 00.
                    DTR0Value = 0;
                    this.RaiseAndSetIfChanged(ref _DTR0Hexvalue, "00");
                }
                else
                {
                    int result = -1;
                    bool success = int.TryParse(value.Trim(), NumberStyles.HexNumber, null, out result);
                    string strValue = value.Trim();
                    if (!success || result < 0 || result > 255) //not a hex or out of range allowed
                    {
                        strValue = "00";

                        // Same trick as the integer side: when the text is already 00, passing
                        // through FF makes the reset raise a change, so the box redraws 00.
                        if (_DTR0Hexvalue == strValue)
                        {
                            this.RaiseAndSetIfChanged(ref _DTR0Hexvalue, "FF");
                        }
                        this.RaiseAndSetIfChanged(ref _DTR0Hexvalue, "00");
                    }

                    // Convert to int for intBox and hexbox output
                    strValue = $"{int.Parse(strValue, System.Globalization.NumberStyles.HexNumber):X2}";
                    // Parsing the normalised text again gives the integer that goes to the number
                    // box.
                    DTR0Value = int.Parse(strValue, System.Globalization.NumberStyles.HexNumber);
                    this.RaiseAndSetIfChanged(ref _DTR0Hexvalue, strValue);
                }

            }
        }

        [Reactive]
        public bool IsSendDTR1Admin { get; set; }
        [Reactive]
        public bool HideDTR1 { get; set; }

        /// <summary>
        /// Same round-trip guard as FromDTR0HexValue, for the DTR1 pair.
        /// </summary>
        private bool FromDTR1HexValue;
        public int? _DTR1Value;
        /// <summary>
        /// Follows the same null, notification and echo rules as DTR0Value.
        /// </summary>
        public int? DTR1Value
        {
            get
            {
                return _DTR1Value;
            }
            set
            {
                if (value == null)
                {
                    if (_DTR1Value == 0)
                    {
                        this.RaiseAndSetIfChanged(ref _DTR1Value, 1);
                    }
                    this.RaiseAndSetIfChanged(ref _DTR1Value, 0);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _DTR1Value, value);
                }

                if (!FromDTR1HexValue)
                {
                    DTR1HexValue = $"{value:X2}";
                }
                else
                {
                    FromDTR1HexValue = false;
                }
            }
        }

        public string? _DTR1Hexvalue;
        /// <summary>
        /// Same trimming, 00 to FF range and reset-to-00 rules as DTR0HexValue.
        /// </summary>
        public string? DTR1HexValue
        {
            get
            {
                return _DTR1Hexvalue;
            }
            set
            {
                FromDTR1HexValue = true;
                if (value == null)
                {
                    DTR1Value = 0;
                    this.RaiseAndSetIfChanged(ref _DTR1Hexvalue, "00");
                }
                else
                {
                    int result = -1;
                    bool success = int.TryParse(value.Trim(), NumberStyles.HexNumber, null, out result);
                    string strValue = value.Trim();
                    if (!success || result < 0 || result > 255) //not a hex or out of range allowed
                    {
                        strValue = "00";

                        if (_DTR1Hexvalue == strValue)
                        {
                            this.RaiseAndSetIfChanged(ref _DTR1Hexvalue, "FF");
                        }
                        this.RaiseAndSetIfChanged(ref _DTR1Hexvalue, "00");
                    }

                    // Convert to int for intBox and hexbox output
                    strValue = $"{int.Parse(strValue, System.Globalization.NumberStyles.HexNumber):X2}";
                    DTR1Value = int.Parse(strValue, System.Globalization.NumberStyles.HexNumber);
                    this.RaiseAndSetIfChanged(ref _DTR1Hexvalue, strValue);
                }

            }
        }

        [Reactive]
        public bool IsSendDTR2Admin { get; set; }
        [Reactive]
        public bool HideDTR2 { get; set; }

        /// <summary>
        /// Same round-trip guard as FromDTR0HexValue, for the DTR2 pair.
        /// </summary>
        private bool FromDTR2HexValue;
        public int? _DTR2Value;
        /// <summary>
        /// Follows the same null, notification and echo rules as DTR0Value.
        /// </summary>
        public int? DTR2Value
        {
            get
            {
                return _DTR2Value;
            }
            set
            {
                if (value == null)
                {
                    if (_DTR2Value == 0)
                    {
                        this.RaiseAndSetIfChanged(ref _DTR2Value, 1);
                    }
                    this.RaiseAndSetIfChanged(ref _DTR2Value, 0);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _DTR2Value, value);
                }

                if (!FromDTR2HexValue)
                {
                    DTR2HexValue = $"{value:X2}";
                }
                else
                {
                    FromDTR2HexValue = false;
                }
            }
        }

        public string? _DTR2Hexvalue;
        /// <summary>
        /// Same trimming, 00 to FF range and reset-to-00 rules as DTR0HexValue.
        /// </summary>
        public string? DTR2HexValue
        {
            get
            {
                return _DTR2Hexvalue;
            }
            set
            {
                FromDTR2HexValue = true;
                if (value == null)
                {
                    DTR2Value = 0;
                    this.RaiseAndSetIfChanged(ref _DTR2Hexvalue, "00");
                }
                else
                {
                    int result = -1;
                    bool success = int.TryParse(value.Trim(), NumberStyles.HexNumber, null, out result);
                    string strValue = value.Trim();
                    if (!success || result < 0 || result > 255) //not a hex or out of range allowed
                    {
                        strValue = "00";

                        if (_DTR2Hexvalue == strValue)
                        {
                            this.RaiseAndSetIfChanged(ref _DTR2Hexvalue, "FF");
                        }
                        this.RaiseAndSetIfChanged(ref _DTR2Hexvalue, "00");
                    }

                    // Convert to int for intBox and hexbox output
                    strValue = $"{int.Parse(strValue, System.Globalization.NumberStyles.HexNumber):X2}";
                    DTR2Value = int.Parse(strValue, System.Globalization.NumberStyles.HexNumber);
                    this.RaiseAndSetIfChanged(ref _DTR2Hexvalue, strValue);
                }

            }
        }

        [Reactive]
        public bool IsSendDataValue { get; set; }

        /// <summary>
        /// Round-trip guard for the data-byte pair, as for the DTR pairs.
        /// </summary>
        private bool FromSendDataHexValue;
        public int? _SendDataValue;
        /// <summary>
        /// Data byte sent after CommandData when the command takes a value; it follows the same
        /// rules as DTR0Value.
        /// </summary>
        public int? SendDataValue
        {
            get
            {
                return _SendDataValue;
            }
            set
            {
                if (value == null)
                {
                    if (_SendDataValue == 0)
                    {
                        this.RaiseAndSetIfChanged(ref _SendDataValue, 1);
                    }
                    this.RaiseAndSetIfChanged(ref _SendDataValue, 0);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _SendDataValue, value);
                }

                if (!FromSendDataHexValue)
                {
                    SendDataHexValue = $"{value:X2}";
                }
                else
                {
                    FromSendDataHexValue = false;
                }
            }
        }

        public string? _SendDataHexvalue;
        /// <summary>
        /// Hex side of the data byte, held to 00 to FF like DTR0HexValue.
        /// </summary>
        public string? SendDataHexValue
        {
            get
            {
                return _SendDataHexvalue;
            }
            set
            {
                FromSendDataHexValue = true;
                if (value == null)
                {
                    SendDataValue = 0;
                    this.RaiseAndSetIfChanged(ref _SendDataHexvalue, "00");
                }
                else
                {
                    int result = -1;
                    bool success = int.TryParse(value.Trim(), NumberStyles.HexNumber, null, out result);
                    string strValue = value.Trim();
                    if (!success || result < 0 || result > 255) //not a hex or out of range allowed
                    {
                        strValue = "00";

                        if (_SendDataHexvalue == strValue)
                        {
                            this.RaiseAndSetIfChanged(ref _SendDataHexvalue, "FF");
                        }
                        this.RaiseAndSetIfChanged(ref _SendDataHexvalue, "00");
                    }

                    // Convert to int for intBox and hexbox output
                    strValue = $"{int.Parse(strValue, System.Globalization.NumberStyles.HexNumber):X2}";
                    SendDataValue = int.Parse(strValue, System.Globalization.NumberStyles.HexNumber);
                    this.RaiseAndSetIfChanged(ref _SendDataHexvalue, strValue);
                }

            }
        }

        [Reactive]
        public bool HideDTRData { get; set; }

        /// <summary>
        /// Selects REPEAT instead of ONE_TIME for the main frame in SendAdminDataAsync.
        /// </summary>
        [Reactive]
        public bool IsRepeatCommandAdmin { get; set; }

        [Reactive]
        public bool IsRepeateCommand500Admin { get; set; }

        /// <summary>
        /// Text log of the frames in the last send, one 0xAABB entry per frame; it is cleared at
        /// each send and at each command change.
        /// </summary>
        public ObservableCollection<string> DataSentList { get; set; }

        /// <summary>
        /// Decoded reply to the last successful send; it is left unchanged when a send fails.
        /// </summary>
        [Reactive]
        public string? CommandResponseAnswer { get; set; }

        public ReactiveCommand<Unit, Unit> SendAdministratorCommand { get; set; }

        public DaliAddressType _OperatingObjectType;
        /// <summary>
        /// GROUP enables only the group picker and SHORT_ADDRESS only the address picker; ALL and
        /// UNADDRESSED disable both. The pickers keep their selections, but SendAdminDataAsync
        /// reads only the one that matches this type.
        /// </summary>
        public DaliAddressType OperatingObjectType
        {
            get
            {
                return _OperatingObjectType;
            }
            set
            {
                EnableGroup = value == DaliAddressType.GROUP;
                EnableShortAddress = value == DaliAddressType.SHORT_ADDRESS;

                this.RaiseAndSetIfChanged(ref _OperatingObjectType, value);
            }
        }

        /// <summary>
        /// The Window of this View
        /// </summary>
        private Window _MainWindow { get; set; }
        /// <summary>
        /// Shows a modal error box on the UI thread, owned by _MainWindow, and completes when the
        /// user closes it; the button result is not used.
        /// </summary>
        private Task SendDataFailureAsync()
        {
            return Dispatcher.UIThread.InvokeAsync(async () =>
            {
                var box = MsBox.Avalonia.MessageBoxManager
                   .GetMessageBoxStandard("Error", "Send data failure", MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterScreen);

                var result = await box.ShowWindowDialogAsync(_MainWindow);
                return result;
            });
        }

        /// <summary>
        /// Sends the selected command in this order: enable the device type, load each DTR that the
        /// command uses and the user ticked, then send the two-byte command frame and decode the
        /// reply. The DTRs go before the main frame so they already hold their values when that
        /// command arrives. Each frame is added to DataSentList as it is prepared. This runs only
        /// through SendAdministratorCommand, which needs CanSendCommand, so SelectedCommand is
        /// non-null here.
        /// </summary>
        private async Task SendAdminDataAsync()
        {
            List<byte> sentData = new List<byte> { };
            DataSentList.Clear();
            // 255 is only the starting value for both variables; each branch below overwrites
            // them, taking the address byte from DaliAddress.GetDaliAddressByType for the chosen
            // type.
            int shortAddr = 255;
            int cmdAddr = 255;
            if (OperatingObjectType == DaliAddressType.ALL)
            {
                shortAddr = 255;
                cmdAddr = DaliAddress.GetDaliAddressByType(shortAddr, DaliAddressType.ALL, false);
            }
            else if (OperatingObjectType == DaliAddressType.GROUP)
            {
                // Group and short address read only the picker that matches OperatingObjectType.
                shortAddr = (int)SelectedGroupObject.GroupID;
                cmdAddr = DaliAddress.GetDaliAddressByType(shortAddr, DaliAddressType.GROUP, false);
            }
            else if (OperatingObjectType == DaliAddressType.SHORT_ADDRESS)
            {
                shortAddr = (int)SelectedAddress;
                cmdAddr = DaliAddress.GetDaliAddressByType(shortAddr, DaliAddressType.SHORT_ADDRESS, false);
            }
            else if (OperatingObjectType == DaliAddressType.UNADDRESSED)
            {
                // 253 is: Device Search Address (DALI)
                shortAddr = 253;
                cmdAddr = DaliAddress.GetDaliAddressByType(shortAddr, DaliAddressType.UNADDRESSED, false);
            }

            // Set Control Gear Device Type
            if (SelectedCommand.GearType == DaliDevType.DevTypeEnumeration.LED_LAMP)
            {
                // Logged as 0xC1 followed by the device type number, so 0xC106 here;
                // DALIManager.SendEnableDeviceType sends the frame itself. Gear types other than
                // these three skip this enable step.
                DataSentList.Add(string.Format("0x{0:X2}{1:X2}", 0xc1, 6));
                await DALIManager.SendEnableDeviceType((byte)DaliDevType.DevTypeEnumeration.LED_LAMP);
            }
            else if (SelectedCommand.GearType == DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY)
            {
                DataSentList.Add(string.Format("0x{0:X2}{1:X2}", 0xc1, 1));
                await DALIManager.SendEnableDeviceType((byte)DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY);
            }
            else if (SelectedCommand.GearType == DaliDevType.DevTypeEnumeration.COLOUR)
            {
                DataSentList.Add(string.Format("0x{0:X2}{1:X2}", 0xc1, 8));
                await DALIManager.SendEnableDeviceType((byte)DaliDevType.DevTypeEnumeration.COLOUR);
            }

            // SendCommand:
            if (SelectedCommand.WithDTR0)
            {
                if (IsSendDTR0Admin)
                {
                    // A null DTR0Value counts as 0. The setters keep the value within 0 to 255, so
                    // the byte cast loses nothing.
                    DataSentList.Add(string.Format("0x{0:X2}{1:X2}", 0xa3, (int)(DTR0Value ?? 0)));
                    await DALIManager.Send102DTR0Cmd((byte)(DTR0Value ?? 0), DaliCommand.CommandRepeatOptions.ONE_TIME);
                }
            }
            if (SelectedCommand.WithDTR1)
            {
                if (IsSendDTR1Admin)
                {
                    // Logged with the prefix 0xC3 and sent once through Send102DTR1Cmd.
                    DataSentList.Add(string.Format("0x{0:X2}{1:X2}", 0xc3, (int)(DTR1Value ?? 0)));
                    await DALIManager.Send102DTR1Cmd((byte)(DTR1Value ?? 0), DaliCommand.CommandRepeatOptions.ONE_TIME);
                }
            }
            if (SelectedCommand.WithDTR2)
            {
                if (IsSendDTR2Admin)
                {
                    // Logged with the prefix 0xC5 and sent once through Send102DTR2Cmd.
                    DataSentList.Add(string.Format("0x{0:X2}{1:X2}", 0xc5, (int)(DTR2Value ?? 0)));
                    await DALIManager.Send102DTR2Cmd((byte)(DTR2Value ?? 0), DaliCommand.CommandRepeatOptions.ONE_TIME);
                }
            }

            if (SelectedCommand.WithValue)
            {
                // Value commands carry no address byte: the frame is the command byte followed by
                // the data byte, so CommandData 0x10 with value 200 logs 0x10C8.
                sentData.Add(SelectedCommand.CommandData);
                sentData.Add((byte)(SendDataValue ?? 0));
                DataSentList.Add(string.Format("0x{0:X2}{1:X2}", sentData[0], sentData[1]));
            }
            else
            {
                // Other commands send the address byte followed by the command byte;
                // Convert.ToByte throws OverflowException if cmdAddr falls outside 0 to 255.
                sentData.Add(Convert.ToByte(cmdAddr));
                sentData.Add(SelectedCommand.CommandData);
                DataSentList.Add(string.Format("0x{0:X2}{1:X2}", sentData[0], sentData[1]));
            }
            DaliCommand.CommandRepeatOptions repeatOptions = DaliCommand.CommandRepeatOptions.ONE_TIME;
            // Only the main frame is repeated; the DTR and enable frames are always sent ONE_TIME.
            if (IsRepeatCommandAdmin)
            {
                repeatOptions = DaliCommand.CommandRepeatOptions.REPEAT;
            }

            // Send DALI Data
            var ret = await DALIDevice.Instance.SendData(sentData.ToArray(), repeatOptions);
            // On failure the error box is awaited and CommandResponseAnswer keeps its previous
            // text.
            if (!ret.success)
            {
                await SendDataFailureAsync();
            }
            else
            {
                // The parser returns -4 for a bad reply and -3 for no reply; any other result is
                // shown in decimal and hex, so 200 appears as 200(0xC8).
                int result = DaliFrame.ParseResponseWithAnswerFramesToGetValue(ret.frames);
                if (result == -4)
                {
                    CommandResponseAnswer = "Trash Packet";
                }
                else if (result == -3)
                {
                    CommandResponseAnswer = $"No Answer";
                }
                else
                {
                    CommandResponseAnswer = $"{result}(0x{result:X2})";
                }
            }

        }
    }
}
