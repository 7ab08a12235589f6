/*
 * Collects the per-feature view models of one driver's configuration screen into a single ordered
 * list and runs reading, validation and writing over that list. Each entry is an IFunction with
 * IsChecked and IsSupport flags, and the read, validate and write passes act only on entries where
 * both are set. Each pass stops at the first failure and reports it in a progress window or a
 * message box. Reading first asks the device for its capabilities to set the support flags.
 * Writing sends every entry, closes the transfer on the two-wire protocol, and then reads each
 * entry back to check it.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Interfaces;
using NORMEMEX.Views;
using MsBox.Avalonia;
using MsBox.Avalonia.Base;
using MsBox.Avalonia.Enums;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using static NORMEMEX.Interfaces.FunctionNames;

namespace NORMEMEX.ViewModels.NFCMP02
{
    /// <summary>
    /// Holds one view model per configuration feature as reactive properties for binding. All work
    /// on them goes through the private list built in the constructor.
    /// </summary>
    public class MP02ConfigViewModel : ViewModelBase
    {

        /// <summary>
        /// OnRead resets this to 0 when freshly read product information reports a changed product.
        /// </summary>
        [Reactive]
        public int SelectedIndex { get; set; }

        [Reactive]
        public MP02AocViewModel AocViewModel { get; set; }

        [Reactive]
        public MP02IntelligentCloViewModel IntelligentCloViewModel { get; set; }

        [Reactive]
        public MP02CloViewModel CloViewModel { get; set; }

        [Reactive]
        public MP02TunableWhiteViewModel TunableWhiteViewModel { get; set; }

        [Reactive]
        public MP02CorridorViewModel CorridorViewModel { get; set; }

        [Reactive]
        public MP02StartUpTimeViewModel StartUpTimeViewModel { get; set; }

        [Reactive]
        public MP02DaliSettingViewModel DaliSettingViewModel { get; set; }

        [Reactive]
        public MP02DaliAddressingViewModel DaliAddressingViewModel { get; set; }

        [Reactive]
        public MP02DimmingLimitViewModel DimmingLimitViewModel { get; set; }

        [Reactive]
        public MP02DCEmergencyViewModel DCEmergencyViewModel { get; set; }

        [Reactive]
        public MP02DiagnosticsViewModel DiagnosticsViewModel { get; set; }

        [Reactive]
        public MP02LampOnTimeViewModel LampOnTimeViewModel { get; set; }

        [Reactive]
        public MP02MemoryBank01ViewModel MemoryBank01ViewModel { get; set; }

        [Reactive]
        public MP02MemoryBank207ViewModel MemoryBank207ViewModel { get; set; }

        [Reactive]
        public MP02DimmingSettingViewModel DimmingSettingViewModel { get; set; }

        [Reactive]
        public MP02EndOfLifeViewModel EndOfLifeViewModel { get; set; }

        [Reactive]
        public MP02Dim010vViewModel Dim010VViewModel { get; set; }

        [Reactive]
        public MP02OEMViewModel OEMViewModel { get; set; }

        [Reactive]
        public MP02ProductInfoViewModel ProductInfoViewModel { get; set; }

        /// <summary>
        /// Every pass walks this list from front to back, so the position of an entry sets the
        /// order of device traffic and decides which failure is reported first.
        /// </summary>
        private List<IFunction> _functions;
        /// <summary>
        /// Kept in the function list like the feature view models, so it is selected, validated,
        /// written and checked the same way.
        /// </summary>
        public DirtyBytes DirtyBit { get; set; }

        public MP02ConfigViewModel(MP02ProductInfoViewModel productInfoViewModel, MP02AocViewModel aocViewModel,
            MP02IntelligentCloViewModel intelligentCloViewModel, MP02CloViewModel cloViewModel, MP02TunableWhiteViewModel tunableWhiteViewModel,
            MP02CorridorViewModel corridorViewModel, MP02StartUpTimeViewModel startUpTimeViewModel, MP02DaliSettingViewModel daliSettingViewModel,
            MP02DaliAddressingViewModel daliAddressingViewModel, MP02DimmingLimitViewModel dimmingLimitViewModel,
            MP02DCEmergencyViewModel dcEmergencyViewModel, MP02DiagnosticsViewModel diagnosticsViewModel, MP02LampOnTimeViewModel lampOnTimeViewModel,
            MP02MemoryBank01ViewModel memoryBank01ViewModel, MP02MemoryBank207ViewModel memoryBank207ViewModel,
            MP02DimmingSettingViewModel dimmingSettingViewModel, MP02EndOfLifeViewModel endOfLifeViewModel, MP02Dim010vViewModel dim010VViewModel,
            MP02OEMViewModel oemViewModel, DirtyBytes dirtyBit)
        {
            ProductInfoViewModel = productInfoViewModel;
            AocViewModel = aocViewModel;
            IntelligentCloViewModel = intelligentCloViewModel;
            CloViewModel = cloViewModel;
            TunableWhiteViewModel = tunableWhiteViewModel;
            CorridorViewModel = corridorViewModel;
            StartUpTimeViewModel = startUpTimeViewModel;
            DaliSettingViewModel = daliSettingViewModel;
            DaliAddressingViewModel = daliAddressingViewModel;
            DimmingLimitViewModel = dimmingLimitViewModel;
            DCEmergencyViewModel = dcEmergencyViewModel;
            DiagnosticsViewModel = diagnosticsViewModel;
            LampOnTimeViewModel = lampOnTimeViewModel;
            MemoryBank01ViewModel = memoryBank01ViewModel;
            MemoryBank207ViewModel = memoryBank207ViewModel;
            DimmingSettingViewModel = dimmingSettingViewModel;
            EndOfLifeViewModel = endOfLifeViewModel;
            Dim010VViewModel = dim010VViewModel;
            OEMViewModel = oemViewModel;
            DirtyBit = dirtyBit;
            // Product information identifies the driver, is always supported and is read first;
            // the dirty-byte word goes out after the settings.
            ProductInfoViewModel.IsSupport = true;
            _functions = [ProductInfoViewModel, AocViewModel, IntelligentCloViewModel, CloViewModel, TunableWhiteViewModel,
                CorridorViewModel, StartUpTimeViewModel, DaliSettingViewModel, DaliAddressingViewModel, DimmingLimitViewModel,
                DCEmergencyViewModel, DiagnosticsViewModel, LampOnTimeViewModel, MemoryBank01ViewModel, MemoryBank207ViewModel,
                DimmingSettingViewModel, EndOfLifeViewModel, Dim010VViewModel, OEMViewModel, DirtyBit];
        }

        /// <summary>
        /// Writing has two phases. The first sends each checked and supported entry. The second,
        /// after the transfer is closed, verifies each one. Both phases run on the caller's thread,
        /// and only the progress animation is marshalled to the UI thread.
        /// </summary>
        public async Task OnWrite()
        {
            var progressWnd = new DataProgressWindow();
            var context = new ReadWriteWindowViewModel(progressWnd, true);
            progressWnd.DataContext = context;
            progressWnd.Show();

            context.SetWaitToWriteStatus();
            foreach (var f in _functions)
            {
                if (f.IsChecked && f.IsSupport)
                {
                    // A null result means the write failed. The method returns at once, so later
                    // entries are never sent and the completion, check and beep steps do not run.
                    var result = f.Writing();
                    if (result is null)
                    {
                        // A failed product-information write is reported as a device change that
                        // needs a fresh read, not as a generic write error.
                        if (f.FunctionName == FunctionNames.ProductInfo)
                        {
                            context.SetWritingErrorStatus("Device changed! Please read device first");
                        }
                        else
                        {
                            context.SetWritingErrorStatus($"{f.FunctionName}Writing Error!");
                        }

                        return;
                    }
                }
            }
            //Start Memory Check 
            await Task.Delay(50);
            // Ends the transfer before verification starts, with a 50 ms pause before the call and
            // 200 ms after it.
            TwoWireProtocol.Instance.TransComplete();
            //Do Memory Check independence
            await Task.Delay(200);
            foreach (var f in _functions)
            {
                if (f.IsSupport && f.IsChecked)
                {
                    // A non-blank string is an error message. The check is repeated once, so an
                    // entry that fails once and then passes still counts as passed.
                    var result = f.CheckAfterCompleting();
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        result = f.CheckAfterCompleting();
                        if (!string.IsNullOrWhiteSpace(result))
                        {
                            context.SetWritingErrorStatus(result);
                            return;
                        }
                    }

                    // Adds a 50 ms pause after each checked entry.
                    await Delay50();
                }
            }
            //End Memory Check
            await Dispatcher.UIThread.InvokeAsync(async () =>
            {
                //Simulate Write
                for (var i = 0; i <= 100; i += 20)
                {
                    // Six steps (i = 0, 20, 40, 60, 80, 100) scale the percentage by 4.8 for the
                    // bar. For example, i = 40 gives 192 and i = 100 gives 480. With 50 ms per
                    // step, this adds about 300 ms.
                    var value = (int)(i * 4.8);
                    context.SetWritingStatus(i);
                    context.ProgressValue = value;
                    await Delay50();
                }
            });

            context.SetWriteCompletedStatus();
            // Reached only when every write and every check has passed.
            TwoWireProtocol.Instance.Bee();
        }

        /// <summary>
        /// When isMainReading is true, the empty-selection warning is skipped and every entry is
        /// checked, including product information. Otherwise at least one entry must already be
        /// checked. Returns false on the warning or on any read failure.
        /// </summary>
        public async Task<bool> OnRead(bool isMainReading)
        {
            if (!_functions.Any(x => x.IsChecked) && !isMainReading)
            {
                IMsBox<ButtonResult> box = MessageBoxManager
                    .GetMessageBoxStandard("Warning", "Please select config item(s) to read!", ButtonEnum.Ok,
                        Icon.Warning,
                        WindowStartupLocation.CenterScreen);
                await box.ShowAsync();
                return false;
            }

            // Item1 carries the capability flags and Item2 reports whether the response was
            // correct. If Item2 is false, the read is made once more.
            var capabilities = TwoWireProtocol.Instance.ReadCapabilitiesOptions();
            var isRightResponse = capabilities.Item2;
            if (!isRightResponse)
            {
                capabilities = TwoWireProtocol.Instance.ReadCapabilitiesOptions();
                isRightResponse = capabilities.Item2;
            }

            // Support flags are set from the device before any entry is read, so unsupported
            // features are skipped in the loop below.
            AocViewModel.IsSupport = capabilities.Item1.AOCSupported;
            Dim010VViewModel.IsSupport = capabilities.Item1.Dali_Dim_010v_Supported &&
                                         capabilities.Item1.Dim_Setting_010v_Supported;
            CloViewModel.IsSupport = capabilities.Item1.CLOSupported;
            DiagnosticsViewModel.IsSupport = capabilities.Item1.CLOSupported;
            LampOnTimeViewModel.IsSupport = capabilities.Item1.CLOSupported;
            EndOfLifeViewModel.IsSupport = capabilities.Item1.EndOfLifeSupported;
            AocViewModel.IsSupport = true;
            // Checks every entry in the list, unlike SelectAllFunctions, which leaves product
            // information untouched.
            if (isMainReading)
            {
                foreach (var f in _functions)
                {
                    f.IsChecked = true;
                }
            }

            var progressWnd = new DataProgressWindow();
            var context = new ReadWriteWindowViewModel(progressWnd, false);
            progressWnd.DataContext = context;
            progressWnd.Show();

            context.SetWaitToReadStatus();
            foreach (var f in _functions)
            {
                // Each entry gets a new ReadingParameters instance, so no read parameters are
                // shared between entries.
                var item = new ReadingParameters();
                if (f.IsChecked && f.IsSupport)
                {
                    // A false result aborts the whole read with no completion status. Entries read
                    // before the failure keep their new values.
                    var bo = f.Reading(item);
                    if (!bo)
                    {
                        // Because product information is first in the list, this message appears
                        // when the device cannot be read at all.
                        if (f.FunctionName == ProductInfo)
                        {
                            context.SetReadingErrorStatus("Please check USB mode or driver");
                        }
                        else
                        {
                            context.SetReadingErrorStatus($"{f.FunctionName} Reading Error!");
                        }

                        return false;
                    }

                    // Product information is read first, so the adjustments below take effect
                    // before the 0-10 V view model is read later in the same loop.
                    if (f.FunctionName == ProductInfo)
                    {
                        var productInfo = ProductInfoViewModel;
                        if (productInfo is not null)
                        {
                            if (productInfo.IsProductChanged)
                            {
                                SelectedIndex = 0;
                            }

                            // Device families 1 and 10 pass true to RemoveSigmoidCurve, and every
                            // other family passes false.
                            if (productInfo.DeviceFamily == 1 || productInfo.DeviceFamily == 10)
                            {
                                var vm = Dim010VViewModel;
                                vm?.RemoveSigmoidCurve(true);
                            }
                            else
                            {
                                var vm = Dim010VViewModel;
                                vm?.RemoveSigmoidCurve(false);
                            }
                        }
                    }
                }
            }

            // Uses the same six-step progress animation as writing, about 300 ms in total.
            await Dispatcher.UIThread.InvokeAsync(async () =>
            {
                for (var i = 0; i <= 100; i += 20)
                {
                    var value = (int)(i * 4.8);
                    context.SetReadingStatus(i);
                    context.ProgressValue = value;
                    await Delay50();
                }
            });

            context.SetReadCompletedStatus();
            return true;
        }

        /// <summary>
        /// Shows the messages of the first invalid checked and supported entry, one per line, and
        /// returns false. Later entries are not validated. Returns true when every such entry
        /// passes or when none is checked.
        /// </summary>
        public async Task<bool> Validate()
        {
            foreach (var f in _functions)
            {
                if (f.IsChecked && f.IsSupport)
                {
                    var validation = f.Validate();
                    if (!validation.IsValid)
                    {
                        IMsBox<ButtonResult> box = MessageBoxManager
                            .GetMessageBoxStandard("Validation Error", string.Join(Environment.NewLine, validation.Messages), ButtonEnum.Ok,
                                Icon.Error,
                                WindowStartupLocation.CenterScreen);
                        await box.ShowAsync();
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Toggles every entry, including DirtyBit, except product information, which keeps
        /// whatever check state it had.
        /// </summary>
        public void SelectAllFunctions(bool isCheckedAll)
        {
            foreach (var b in _functions)
            {
                if (b.FunctionName != ProductInfo)
                {
                    b.IsChecked = isCheckedAll;
                }
            }
        }

        /// <summary>
        /// The shared 50 ms pause used between verification checks and progress steps.
        /// </summary>
        public async Task Delay50()
        {
            await Task.Delay(50);
        }

        public string ExportConfig()
        {
            try
            {
                return "{ \"type\": \"NFCA\", \"params\": {} }";
            }
            catch
            {
                return "{ \"type\": \"NFCA\", \"params\": {} }";
            }
        }
    }
}
