/*
 * Reads, checks, writes and verifies the AOC current through the TwoWireProtocol singleton as one
 * IFunction step. Reading fills AOCCurrentValue and takes the Max/Min limits from the registered
 * TwoWireInterfaceViewModel. Validate must pass before Writing, because Writing reads the nullable
 * value directly. CheckAfterCompleting reads the current back and compares it with the value that
 * was written.
 */
using System.Collections.Generic;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using DynamicData.Kernel;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.TwoWire
{
    public class AocViewModel : ViewModelBase, IFunction
    {
        public FunctionNames FunctionName => FunctionNames.Aoc;

        public byte? Bit => 0x00;

        [Reactive]
        public bool IsChecked { get; set; }
        [Reactive]
        public bool IsSupport { get; set; }

        [Reactive]
        public int MaxCurrent { get; set; }

        [Reactive]
        public int MinCurrent { get; set; }

        [Reactive]
        public int? AOCCurrentValue { get; set; }
        /// <summary>
        /// Second value returned by ReadAocCurrent. It is stored here but not raised as a reactive
        /// change.
        /// </summary>
        public int AocMaxCurrent { get; set; }

        private int _OptionIndex;

        [Reactive]
        public bool ShowAOCOptions { get; set; }

        public int OptionIndex
        {
            get
            {
                return _OptionIndex;
            }
            set
            {
                // Option values change MaxCurrent only while ShowAOCOptions is true: 1 gives 1050
                // and 0 gives 770, and other values leave it as it is. MaxCurrent is updated
                // before the index itself is raised.
                if(ShowAOCOptions)
                {
                    if(value==1)
                    {
                        MaxCurrent = 1050;
                    }
                    else if(value==0)
                    {
                        MaxCurrent = 770;
                    }
                }
                this.RaiseAndSetIfChanged(ref _OptionIndex, value);
            }
        }
        public string MapAddress { get; set; }


        public List<ParamItemType> Writing()
        {
            // Nullable.Value throws when AOCCurrentValue is null, which is why Validate has to run
            // first. The returned list is always empty.
            TwoWireProtocol.Instance.WriteAocCurrent(AOCCurrentValue!.Value);
            return new List<ParamItemType>();
        }

        public bool Reading(ReadingParameters item)
        {
            (int,int) result = TwoWireProtocol.Instance.ReadAocCurrent();
            AOCCurrentValue = result.Item1;
            AocMaxCurrent = result.Item2;
            // A read of -1 or 0 counts as failure, and in that case the limits are not refreshed.
            if(AOCCurrentValue == -1 || AOCCurrentValue== 0)
            {
                return false;
            }

            // When the interface view model is registered, its product limits replace MaxCurrent,
            // including any value set through OptionIndex.
            var pr= App.ServiceProvider.GetService<TwoWireInterfaceViewModel>();
            if (pr != null)
            {
                MaxCurrent = pr.ProductBasicInfo.MaxCurrent;
                MinCurrent = pr.ProductBasicInfo.MinCurrent;
            }
            return true;
        }

        public ValidationMessage Validate()
        {
            var vMessage = new ValidationMessage() { IsValid = true };
            if (!AOCCurrentValue.HasValue)
            {
                vMessage.IsValid = false;
                vMessage.Messages = new List<string>() { "AOC Current value is required." };
            }

            return vMessage;
        }

        public string CheckAfterCompleting()
        {
            (int,int)result = TwoWireProtocol.Instance.ReadAocCurrent();
            // A null AOCCurrentValue never equals the read int, so the check then reports an
            // error. A match returns the empty string.
            if(result.Item1 != AOCCurrentValue)
            {
                return "Error in writing the AOC";
            }
            return string.Empty;
        }
    }
}
