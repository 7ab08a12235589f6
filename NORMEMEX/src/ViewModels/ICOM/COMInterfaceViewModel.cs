/*
 * Lets the user pick a serial port from a list, open it, and send fixed probe frames through the
 * shared COMDevice instance. Any reply bytes are printed to the console. All three commands act on
 * that single device object, so Connect has to open a port before Test can expect a reply. Of the
 * interface lifecycle methods, only OnInit and SetWindow do anything; the others throw
 * NotSupportedException, so a host that calls them gets an exception.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Avalonia.Controls;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Product;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.ViewModels.Controls;
using NORMEMEX.ViewModels.Controls.Configs;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Utils;

namespace NORMEMEX.ViewModels.ICOM;

public class COMInterfaceViewModel : ViewModelBase, IInterfaceView
{
    public Window MainWindow { set; get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> RefreshCommand { set; get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> TestCommand { set; get; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ConnectCommand { set; get; }
    public ObservableCollection<string> COMDevices { set; get; }

    [Reactive] public AOCSubpageViewModel AOCSubpageViewModel { set; get; }
    [Reactive] public string SelectedDevice { set; get; }
    [Reactive] public int SelectedIndex { set; get; }
    [Reactive] public int FunctionTabIndex { set; get; }

    public COMInterfaceViewModel()
    {
        AOCSubpageViewModel = new AOCSubpageViewModel(false);
        
        COMDevices = new ObservableCollection<string>();
        // The list is cleared before adding, so repeated refreshes replace the port names rather
        // than appending duplicates.
        RefreshCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            COMDevices.Clear();
            COMDevices.AddRange(COMDevice.Instance.GetPortNames());
        });
         
        TestCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            var data = new byte[]{0x02,0x42,0x15};
            var ret = await COMDevice.Instance.SendDataSingleFrameTimeout(data);
            if (ret != null)
            {
                CommonUtils.PrintByteArray(ret);
            }
            else
            {
                Console.WriteLine("Send failed!");
            }
        });
        
        ConnectCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // With no port selected nothing is opened, yet the probe below is still sent over
            // whatever port the device already holds.
            if (SelectedDevice != null)
            {
                COMDevice.Instance.Open(SelectedDevice);
            }
            
            //Check whether the connect is successful.
            var ret = await COMDevice.Instance.SendDataSingleFrameTimeout(new byte[]{0x01,0x03});
            // A null reply is the only failure signal checked here; it is reported on the console
            // and the command still completes normally.
            if (ret != null)
            {
                CommonUtils.PrintByteArray(ret);
      
            }
            else
            {
                Console.WriteLine("Send Connect failed!");
            } 
        });
    }
    
    public BasicInfo GetBasicInfo()
    {
        throw new NotSupportedException();
    }

    public void OnInit()
    {
    }

    public void OnLoad()
    {
        throw new NotSupportedException();
    }

    public void OnRead()
    {
        throw new NotSupportedException();
    }

    public void OnSave()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Because the method is async, the throw is captured in the returned Task and surfaces when
    /// that task is awaited.
    /// </summary>
    public async Task OnWrite()
    {
        throw new NotSupportedException();
    }

    public void SetWindow(Window hostWnd)
    {
        MainWindow = hostWnd;
    }
}
