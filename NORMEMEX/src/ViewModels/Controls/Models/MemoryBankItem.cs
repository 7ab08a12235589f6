/*
 * Represents one memory bank byte shown three ways: as a number, a two-digit hex string and an
 * ASCII label, with read and write commands. Value and HexValue update each other. The private
 * FromHexValue flag marks a change that started in HexValue, so the nested Value set does not
 * write HexValue back. The Value setter clears the flag when it sees it.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Globalization;
using System.Reactive;
using System.Text;

namespace NORMEMEX.ViewModels.Controls.Models
{
    public class MemoryBankItem: ViewModelBase
    {
        private bool FromHexValue = false;

        public int Index { get; set; }
        public int? _Value;
        public string? _Hexvalue;
        [Reactive] public string? ASCIIValue { get; set; }
        public bool WithValue { get; set; }

        public ReactiveCommand<int, Unit> ReadCmd { get; set; }
        public ReactiveCommand<int, Unit> WriteCmd { get; set; }

        public bool CanEdit { get; set; }
        public bool NoResponse { get; set; }
        public string? Description { get; set; }
        public int? Value
        {
            get => _Value;
            set
            {
                // Null becomes 0, detouring through 1 when the field is already 0 so a
                // notification still fires.
                if (!value.HasValue)
                {
                    if (_Value == 0)
                    {
                        this.RaiseAndSetIfChanged(ref _Value, 1, nameof(Value));
                    }

                    this.RaiseAndSetIfChanged(ref _Value, 0, nameof(Value));
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _Value, value, nameof(Value));
                }

                // Label rules: 0 gives "[NULL]", 32 gives "[SPACE]" and 127 gives "[DEL]". Values
                // 33 to 126 give the character itself, so 65 gives "A". Other values leave
                // ASCIIValue as it was.
                if (_Value >= 0 && _Value <= 127)
                {
                    if (_Value >= 0 && _Value <= 31)
                    {
                        if (_Value == 0)
                        {
                            ASCIIValue = "[NULL]";
                        }
                        else
                        {
                        }
                    }
                    else if (_Value == 32)
                    {
                        ASCIIValue = "[SPACE]";
                    }
                    else if (_Value == 127)
                    {
                        ASCIIValue = "[DEL]";
                    }
                    else
                    {
                        ASCIIValue = Encoding.ASCII.GetString([Convert.ToByte(_Value)]);
                    }
                }
                else
                {
                }

                if (FromHexValue == false)
                {
                    // Formats the incoming value, so 300 gives "12C". The hex setter rejects that
                    // and sets Value to 0, so any value outside 0 to 255 set here ends as 0.
                    HexValue = string.Format("{0:X2}", value);
                }
                else
                {
                    FromHexValue = false;
                }
            }
        }
        public string? HexValue
        {
            get => _Hexvalue;
            set
            {
                FromHexValue = true;
                if (value == null)
                {
                    Value = 0;
                    this.RaiseAndSetIfChanged(ref _Hexvalue, "00", nameof(HexValue));
                    return;
                }
                else
                {
                    int result = -1;
                    // Example: " a" trims to "a", parses to 10, becomes "0A" and sets Value to 10.
                    // Text that doesn't parse, or parses outside 0 to 255, is replaced by "00",
                    // detouring through "FF" when the field already holds "00".
                    bool isValid = int.TryParse(value.Trim(), NumberStyles.HexNumber, null, out result);
                    var tmpValue = value.Trim();
                    if (isValid==false || result < 0 || result > 255)
                    {
                        tmpValue = "00";
                        if (_Hexvalue == tmpValue)
                        {
                            this.RaiseAndSetIfChanged(ref _Hexvalue, "FF", nameof(HexValue));
                        }

                        this.RaiseAndSetIfChanged(ref _Hexvalue, "00", nameof(HexValue));
                    }

                    tmpValue = string.Format("{0:X2}", int.Parse(tmpValue, NumberStyles.HexNumber));
                    Value = int.Parse(tmpValue, NumberStyles.HexNumber);
                    this.RaiseAndSetIfChanged(ref _Hexvalue, tmpValue, nameof(HexValue));
                }
            }
        }
    }
}
