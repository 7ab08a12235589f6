/*
 * Drives reading and writing a fixed, ordered set of two-wire configuration functions through the
 * `IFunction` interface, with a progress window for each run. A read first asks the device for its
 * capabilities and uses them to set each function's `IsSupport`. It then reads every function that
 * is both checked and supported, stopping at the first failure. A write sends the same functions
 * in list order, calls `TransComplete`, then checks each function's result. Both paths finish with
 * a short progress animation. `Validate` is meant to run before `OnWrite`, and the `IsChecked`
 * flags set by `SelectAllFunctions` decide which functions take part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Interfaces;
using NORMEMEX.Views;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.TwoWire;

public class TwoWireConfigViewModel : ViewModelBase
{
    /// <summary>
    /// The order of this list is the order used by the write, read and validate loops. It includes
    /// `ProductInfo` and `DirtyBit`, which the selection checks and `SelectAllFunctions` leave out.
    /// </summary>
    private List<IFunction> _functions;
    [Reactive] public int SelectedIndex { get; set; }
    [Reactive] public IFunction AocViewModel { get; set; }

    [Reactive] public IFunction Dim010VViewModel { get; set; }

    [Reactive] public IFunction ProductInfoViewModel { get; set; }
    [Reactive] public IFunction FailureCountViewModel { get; set; }
    [Reactive] public IFunction CloViewModel { get; set; }
    [Reactive] public IFunction DiagnosticsViewModel { get; set; }
    /// <summary>
    /// Unlike the properties above it has no `[Reactive]`, so replacing it after construction
    /// raises no change notification.
    /// </summary>
    public IFunction LampOnTimeViewModel { get; set; }
    
    public IFunction DirtyBit { get; set; }

    /// <summary>
    /// The concrete view models are received here but stored only as `IFunction`. Later code casts
    /// them back with `as` wherever it needs their own members.
    /// </summary>
    public TwoWireConfigViewModel(ProductInfoViewModel productInfoViewModel, AocViewModel aocViewModel, Dim010vViewModel dim010VViewModel,
        CloViewModel cloViewModel, DiagnosticsViewModel diagnosticsViewModel, LampOnTimeViewModel lampOnTimeViewModel,
        FailureCountViewModel failureCountViewModel, DirtyBytes dirtyBit)
    {
        ProductInfoViewModel = productInfoViewModel;
        AocViewModel = aocViewModel;
        Dim010VViewModel = dim010VViewModel;
        CloViewModel = cloViewModel;
        DiagnosticsViewModel = diagnosticsViewModel;
        LampOnTimeViewModel = lampOnTimeViewModel;
        FailureCountViewModel = failureCountViewModel;
        DirtyBit = dirtyBit;
        // Product information is read first; the dirty-byte word goes out after the settings.
        // Product information is always supported: it identifies the driver.
        ProductInfoViewModel.IsSupport = true;
        _functions = [ProductInfoViewModel, AocViewModel, Dim010VViewModel, CloViewModel, DiagnosticsViewModel,
            LampOnTimeViewModel, FailureCountViewModel, DirtyBit];
    }

    public async Task OnWrite()
    {
        // Only user-selectable items count here, so a run with only `ProductInfo` or `DirtyBytes`
        // checked still shows this warning and writes nothing.
        if (_functions.Where(x=>x.FunctionName != FunctionNames.DirtyBytes && x.FunctionName != FunctionNames.ProductInfo).All(x => !x.IsChecked))
        {
            var box = MessageBoxManager.GetMessageBoxStandard("Warning", "Please select config item(s) to read!", ButtonEnum.Ok, Icon.Warning, WindowStartupLocation.CenterScreen);
            await box.ShowAsync();
            return;
        }

        DataProgressWindow progressWnd = new DataProgressWindow();
        // A new progress window is created for every write. The `true` argument marks it as a
        // write, against `false` in `OnRead`.
        var context = new ReadWriteWindowViewModel(progressWnd,true);
        progressWnd.DataContext = context;
        progressWnd.Show();
        context.SetWaitToWriteStatus();
        
        // This 20 ms pause comes after `Show` and before the per-function `Writing` calls start.
        await Task.Delay(20);
        foreach (var f in _functions)
        {
            if (f.IsChecked && f.IsSupport)
            {
                var companyData = f.Writing();
                // A null result stops the loop at that function. Later functions are not written
                // and `TransComplete` is not sent. A null from `ProductInfo` is reported as a
                // device change.
                if (companyData == null)
                {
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

        await Task.Delay(50);
        // The completion call is sent only after every selected function has been written. The 200
        // ms wait follows it, before any result is checked.
        TwoWireProtocol.Instance.TransComplete();
        await Task.Delay(200);
        foreach (var f in _functions)
        {
            if (f.IsSupport && f.IsChecked)
            {
                // An empty or whitespace string means the check passed. Any other text is an error
                // message. A failing check is run once more, and only a second failure aborts,
                // with that text shown. There is a 50 ms gap after each checked function.
                var completeWtring = f.CheckAfterCompleting();
                if (!string.IsNullOrWhiteSpace(completeWtring))
                {
                    completeWtring = f.CheckAfterCompleting();
                    if (!string.IsNullOrWhiteSpace(completeWtring))
                    {
                        context.SetWritingErrorStatus(completeWtring);
                        return;
                    }
                }
                await Delay50();
            }
        }

        await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(async () =>
        {
            for (int i = 0; i <= 100; i += 20)
            {
                // Each of the six steps sets the status percent and a scaled bar value: i = 0, 20,
                // 40, 60, 80, 100 gives 0, 96, 192, 288, 384, 480. With 50 ms per step the
                // animation takes about 300 ms.
                int value = (int)(i * 4.8);
                context.SetWritingStatus(i);
                context.ProgressValue = value;
                await Delay50();
            }
        });
        
        context.SetWriteCompletedStatus();
        // The device beep is sent only after the completed status has been shown.
        TwoWireProtocol.Instance.Bee();
    }

    /// <summary>
    /// When `isMainReading` is true, the empty-selection guard is skipped and every function is
    /// checked before reading. It returns true only if all reads succeed.
    /// </summary>
    public async Task<bool> OnRead(bool isMainReading)
    {
        if (_functions.Where(x=>x.FunctionName != FunctionNames.DirtyBytes && x.FunctionName != FunctionNames.ProductInfo).All(x => !x.IsChecked) && !isMainReading)
        {
            var box = MessageBoxManager.GetMessageBoxStandard("Warning", "Please select config item(s) to read!", ButtonEnum.Ok, Icon.Warning, WindowStartupLocation.CenterScreen);
            await box.ShowAsync();
            return false;
        }

        (CapabilitiesOptions capabilities,bool isRightResponse) = TwoWireProtocol.Instance.ReadCapabilitiesOptions();
        // A capabilities reply flagged as wrong is requested once more before the flags are
        // applied.
        if (!isRightResponse)
        {
            (capabilities,isRightResponse) = TwoWireProtocol.Instance.ReadCapabilitiesOptions();
        }
        AocViewModel.IsSupport = capabilities.AOCSupported;
        // 0–10 V dimming counts as supported only when both capability flags are set. Diagnostics
        // and lamp-on time follow the CLO flag.
        Dim010VViewModel.IsSupport = capabilities.Dali_Dim_010v_Supported && capabilities.Dim_Setting_010v_Supported;
        CloViewModel.IsSupport = capabilities.CLOSupported;
        DiagnosticsViewModel.IsSupport=capabilities.CLOSupported;
        LampOnTimeViewModel.IsSupport = capabilities.CLOSupported;
        FailureCountViewModel.IsSupport = capabilities.DaliAddressSupported;
        AocViewModel.IsSupport = true;
        
        if (isMainReading)
        {
            foreach (var f in _functions)
            {
                // This also checks `DirtyBit`, which `SelectAllFunctions` never touches.
                f.IsChecked=true;
            }
        }
        
        DataProgressWindow progressWnd = new DataProgressWindow();
        var context = new ReadWriteWindowViewModel(progressWnd,false);
        progressWnd.DataContext = context;
        progressWnd.Show();
        context.SetWaitToReadStatus();


        await Task.Delay(20);
        foreach (var f in _functions)
        {
            // Each function gets its own fresh `ReadingParameters` instance.
            var item = new ReadingParameters();
            
            if (f.IsChecked && f.IsSupport)
            {
                var data = f.Reading(item);
                // The first read that returns false ends the whole read. A `ProductInfo` failure
                // is reported as a connection or driver problem.
                if (!data)
                {
                    if (f.FunctionName == FunctionNames.ProductInfo)
                    {
                        context.SetReadingErrorStatus("Please check USB mode or driver");
                    }
                    else
                    {
                        context.SetReadingErrorStatus($"{f.FunctionName} Reading Error!");
                    }
                    return false;
                }

                // `ProductInfo` is first in the list, so the device family is known before
                // `Dim010VViewModel` is read. Family 1 or 10 calls `RemoveSigmoidCurve(true)`, and
                // any other family, such as 2, calls it with false. A changed product resets
                // `SelectedIndex` to 0.
                if (f.FunctionName == FunctionNames.ProductInfo) 
                {
                    var vm = ProductInfoViewModel as ProductInfoViewModel;
                    if (vm != null)
                    {
                        if (vm.IsProductChanged)
                        {
                            SelectedIndex = 0;
                        }

                        if (vm.DeviceFamily == 1 || vm.DeviceFamily == 10)
                        {
                            Dim010vViewModel vm1 = Dim010VViewModel as Dim010vViewModel;
                            vm1?.RemoveSigmoidCurve(true);
                        }
                        else
                        {
                            Dim010vViewModel vm2 = Dim010VViewModel as Dim010vViewModel;
                            vm2?.RemoveSigmoidCurve(false);
                        }
                    }
                }
            }
        }

        await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(async () =>
        {
            for (int i = 0; i <= 100; i += 20)
            {
                int value = (int)(i * 4.8);
                context.SetReadingStatus(i);
                context.ProgressValue = value;
                await Delay50();
            }
        });
        
        context.SetReadCompletedStatus();
        return true;
    }

    public async Task<bool> Validate()
    {
        foreach (var f in _functions)
        {
            if (f.IsChecked && f.IsSupport)
            {
                // Only checked and supported functions are validated. The first invalid one shows
                // its messages, one per line, and stops the loop, so later functions are not
                // validated.
                var validation = f.Validate();
                if (!validation.IsValid)
                {
                    var box = MessageBoxManager.GetMessageBoxStandard("Validation Error", string.Join(Environment.NewLine,validation.Messages),
                        ButtonEnum.Ok, Icon.Error, WindowStartupLocation.CenterScreen);
                    _ = await box.ShowAsync();
                    return false;
                }
            }
        }

        return true;
    }

    public void SelectAllFunctions(bool isCheckedAll)
    {
        foreach (var f in _functions)
        {
            // `ProductInfo` and `DirtyBytes` keep their own checked state whatever is passed in.
            if (f.FunctionName != FunctionNames.ProductInfo && f.FunctionName!=FunctionNames.DirtyBytes)
            {
                f.IsChecked = isCheckedAll;
            }
        }    
    }
    
    /// <summary>
    /// This is the 50 ms pause shared by the result checks and the progress animation steps.
    /// </summary>
    public async Task Delay50()
    {
        await Task.Delay(50);
    }
}
