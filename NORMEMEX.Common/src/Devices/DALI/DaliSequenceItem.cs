/*
 * Models one editable step of a DALI command sequence: addressing, command byte, level, delay, DTR
 * flags and gear type. HasError and ReadResponse are the only properties that raise
 * PropertyChanged. DisplayFrame turns AddressMode, Address, Command and Level into a hex frame
 * string. UpdateAddressTypeDisplay fills the address label, and callers must invoke it after
 * changing the address.
 */
using System.ComponentModel;

using NORMEMEX.Common.Devices.DALI;

namespace NORMEMEX.Common.Devices.DALI;

public class DaliSequenceItem : INotifyPropertyChanged
{
    // Address fields
    public string AddressTypeDisplay { get; set; } = "Short Address";
    public string CommandName { get; set; } = string.Empty;
    public ushort Delay { get; set; } = 20;
    public bool WithDTR0 { get; set; } = false;
    public bool WithDTR1 { get; set; } = false;
    private bool _hasError = false;
    public bool HasError { get => _hasError; set { _hasError = value; OnPropertyChanged("HasError"); } }
    private int? _readResponse = null;
    public int? ReadResponse { get => _readResponse; set { _readResponse = value; OnPropertyChanged("ReadResponse"); } }
    public DaliDevType.DevTypeEnumeration GearType { get; set; } = DaliDevType.DevTypeEnumeration.UNKNOWN;

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }


    public byte Address { get; set; }
    public byte Command { get; set; }
    public ushort Level { get; set; }
    public AddressMode AddressMode { get; set; }

    public string DisplayFrame
    {
        get
        {
            // 处理Special命令
            if (Command >= 0xA0 && AddressMode == AddressMode.Special)
            {
                // Command comes first, then Level, so 0xA3 with level 0x10 gives 0xA310.
                return $"0x{Command:X2}{Level:X2}";
            }

            byte addrByte;

            if (CommandName == "DAPC")
            {
                if (AddressMode == AddressMode.Broadcast)
                {
                    addrByte = 0xFE; // 254
                }
                else if (AddressMode == AddressMode.Group)
                {
                    // The group number sits in bits 1–4 of Address: 0x85 >> 1 is 0x42, and 0x42 &
                    // 0x0F is 2, so the frame byte is 0x84.
                    int groupNo = (Address >> 1) & 0x0F; // 解出Group号
                    addrByte = (byte)((groupNo << 1) | 0x80); // 高位置1
                }
                else
                {
                    // The shift leaves bit 0 clear, so short address 5 gives 0x0A.
                    addrByte = (byte)(Address << 1); // 短地址
                }
                return $"0x{addrByte:X2}{Level:X2}";
            }

            // 处理Broadcast
            if (AddressMode == AddressMode.Broadcast)
            {
                addrByte = 0xFF;
            }
            else if (AddressMode == AddressMode.Group)
            {
                addrByte = Address;
            }
            else
            {
                // The shift sets bit 0, so short address 5 gives 0x0B.
                addrByte = (byte)((Address << 1) | 0x01);
            }

            // Special命令：Level作为第一字节
            if (AddressMode == AddressMode.Special)
            {
                // Reading the property in this case writes 0xFF into Level when Level is 0, and it
                // raises no PropertyChanged.
                if (Level == 0)
                    Level = 0xFF;
                return $"0x{Level:X2}{Command:X2}";
            }

            return $"0x{addrByte:X2}{Command:X2}";
        }
    }

    /// <summary>
    /// Uses the same bit extraction as DisplayFrame, so Address 0x85 is labelled Group 2.
    /// </summary>
    public void UpdateAddressTypeDisplay()
    {
        if (AddressMode == AddressMode.Broadcast)
            AddressTypeDisplay = "Broadcast";
        else if (AddressMode == AddressMode.Group)
            AddressTypeDisplay = $"Group {(Address >> 1) & 0x0F}";
        else if (AddressMode == AddressMode.Special)
            AddressTypeDisplay = $"*";
        else
            AddressTypeDisplay = $"Short Address {Address}";
    }

}
