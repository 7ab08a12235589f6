/*
 * Backs the settings page: it lists attached readers, lets the user connect, test or disconnect
 * one, and shows app and environment details. ResetAndFoundDevices rebuilds DeviceInfos from
 * NFCDevice's device list, adds two fixed MP02 antenna entries when the HID device is connected,
 * then picks SelectedIndex from the saved AppConfig choice. The connect, disconnect and test
 * commands act on the entry at SelectedIndex, so the list has to be refreshed first. Choosing an
 * MP02 entry changes AppConfig and NativeReader flags instead of opening NFCDevice. Device-state
 * events from NFCDevice's publisher are moved to the UI thread and rebuild the list, and each
 * command reports its outcome in a modal message box owned by the window given to SetWindow.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reactive;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;
using DynamicData;

using NORMEMEX.Common.Protocols;
using NORMEMEX.Common.Core;
using NORMEMEX.Configs;
using NORMEMEX.Helpers;
using NORMEMEX.Settings;
using NORMEMEX.Common.Reader;
using NORMEMEX.Common.Devices;
using Avalonia.Media.Imaging;
using NORMEMEX.ViewModels.Settings;

namespace NORMEMEX.ViewModels;

public class SettingViewModel : ViewModelBase
{
    /// <summary>
    /// Fixed IDs for the two MP02 antenna entries. ConnectReader picks top or front by comparing
    /// against MP02_DEVICE_ID_Top, and the selection restore in ResetAndFoundDevices also requires
    /// the name to start with "MP02", so an NFC reader with the same ID is not matched.
    /// </summary>
    private const uint MP02_DEVICE_ID_Front = 0xFFFFFFFF;
    private const uint MP02_DEVICE_ID_Top = 0;

	private int _selectedIndex;

    /// <summary>
    /// Wraps the status callback that the constructor attaches to NFCDevice's static publisher.
    /// </summary>
    public Subscriber<int> DeviceStateSubscriber;

    public ReactiveCommand<Unit, Unit> QueryReaderCommand { get; set; }
    public ReactiveCommand<Unit, Unit> ConnectReaderCommand { get; set; }
    public ReactiveCommand<Unit, Unit> DisconnectReaderCommand { get; set; }
    public ReactiveCommand<Unit, Unit> TestReaderCommand { get; set; }
    public ReactiveCommand<Unit, Unit> ApplyLanguageCommand { get; set; }

    [Reactive] public int LanguageSelectedIndex { get; set; }
    [Reactive] public string AppName { get; set; }
	[Reactive] public string AppVersion { get; set; }
	[Reactive] public string AppDescription { get; set; }
    [Reactive] public string PlatformName { get; set; }
    [Reactive] public string PlatformVersion { get; set; }
	[Reactive] public string AppCopyRight { get; set; }
	/// <summary>
	/// Inverse of EnableManufacturer from the customize info. It is a plain property, so it raises
	/// no change notification if it is set after construction.
	/// </summary>
	public bool HideManufacturer { get; set; } = false;
	[Reactive] public DebugViewModel DebugViewModel { get; set; }
	public ObservableCollection<EnvItem> EnvItems { get; set; }

	/// <summary>
	/// Owner window for every message box the commands show; it is set through SetWindow.
	/// </summary>
	public Window? _windows { get; set; }
	public WindowIcon? AppIco { get; set; }

    /// <summary>
    /// Index into DeviceInfos, where -1 means no row is selected. ResetAndFoundDevices sets -1 for
    /// an empty list, and FindIndex also gives -1 when a saved MP02 choice has no row.
    /// </summary>
    public int SelectedIndex
	{
		get => _selectedIndex;
		set
		{
			this.RaiseAndSetIfChanged(ref _selectedIndex, value);
		}
	}

    public ObservableCollection<ReaderInfoType> DeviceInfos { get; set; }
    /// <summary>
    /// Raised after an MP02 antenna is chosen or released, once the user has closed the
    /// confirmation box.
    /// </summary>
    public event Action? MP02SelectionChanged;

	public void SetWindow(Window wnd)
	{
		_windows = wnd;
	}

    public SettingViewModel()
    {
        DeviceInfos = new ObservableCollection<ReaderInfoType>();
        DebugViewModel = new DebugViewModel();
        var info = ApplicationInfo.GetCustomizeInfo();
        AppName = info.AppName;
        AppVersion = info.AppVersion;
        AppDescription = info.AppDescription;
        PlatformName = info.PlatformName;
        PlatformVersion = info.PlatformVersion;
        AppCopyRight = info.AppCopyRight;
        AppIco = info.AppIco;
        HideManufacturer = !info.EnableManufacturer;
        EnvItems = new ObservableCollection<EnvItem>(ApplicationInfo.GetEnvirements());

        // Query runs synchronously, while the other commands are async because they await message
        // boxes.
        QueryReaderCommand = ReactiveCommand.Create(ResetAndFoundDevices);
        ConnectReaderCommand = ReactiveCommand.CreateFromTask(ConnectReader);
        DisconnectReaderCommand = ReactiveCommand.CreateFromTask(DisconnectReader);
        TestReaderCommand = ReactiveCommand.CreateFromTask(TestReader);
        ApplyLanguageCommand = ReactiveCommand.CreateFromTask(ApplyLanguage);

        // Reader events come from the reader's thread; the list they rebuild is bound to the view.
        DeviceStateSubscriber = new Subscriber<int>(status => Dispatcher.UIThread.Post(() => OnStatusChange(status)));
        NFCDevice.DeviceStatePublisher.EventHappened += DeviceStateSubscriber.OnEventHappened;
    }
    /// <summary>
    /// Rebuilds DeviceInfos from scratch: NFC readers come first, in the order NFCDevice reports
    /// them, then the MP02 front and top entries, and then the selection is restored.
    /// </summary>
    public void ResetAndFoundDevices()
    {
        // reset
        DeviceInfos.Clear();
        // Entries are built in a separate list and added to the bound collection only after every
        // row is ready.
        List <ReaderInfoType> newInfos = new List<ReaderInfoType>();
        List<NativeReader.DeviceInfoType> devices = NFCDevice.Instance.UpdateDevices();
        int targetIndex = 0;
		for (int i = 0; i < devices.Count; i++)
		{
			ReaderInfoType addInfo = new ReaderInfoType();
			addInfo.DeviceName = devices[i].DeviceName;
			addInfo.DeviceID = devices[i].DeviceID;
			addInfo.IsPresent = devices[i].IsPresent == 1;
			Console.WriteLine(devices[i].DeviceID.ToString() + " --- " + devices[i].DeviceName + " --- " + devices[i].FamilyName + " Connected: " + (devices[i].IsPresent == 1));
			// Icons are chosen by a case-insensitive substring of the device name, and the first
			// match wins. A name that matches none of the three gets no icon.
			if (devices[i].DeviceName.ToUpper().Contains("hf-ble".ToUpper()))
			{
				addInfo.Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/icons/ic_hfble.png"));
			}
			else if(devices[i].DeviceName.ToUpper().Contains("cpr30".ToUpper()))
            {
                addInfo.Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/icons/ic_cpr30.png"));
            }
            else if (devices[i].DeviceName.ToUpper().Contains("LR1002".ToUpper()))
            {
                addInfo.Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/icons/ic_lr1002.png"));
            }
            // The check mark goes on the reader currently open in NFCDevice and on any device the
            // native list flags as present, so several rows can carry it.
            if ((NFCDevice.Instance.IsConnected && NFCDevice.Instance.CurrentDeviceID == devices[i].DeviceID) 
				|| devices[i].IsPresent == 1)
			{
			    addInfo.CheckIcon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/icons/ic_checked.png"));
				targetIndex = i;
			}
			newInfos.Add(addInfo);
		}
		// Any exception while querying the HID handler leaves only the NFC readers in the list.
		try
		{
			if (HIDDeviceHandler.Instance.IsDeviceConnected)
			{
				var mp02FrontInfo = new ReaderInfoType
				{
					DeviceName = "MP02-USB Front Antenna",
					DeviceID = MP02_DEVICE_ID_Front,
					IsPresent = true
				};
				// If an icon fails to load, the empty catch swallows the error and this antenna
				// entry is left out; the top entry is still tried.
				try
				{
					mp02FrontInfo.Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/icons/mp02Front.png"));
					mp02FrontInfo.CheckIcon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/icons/ic_checked.png"));
					newInfos.Add(mp02FrontInfo);
				}
				catch
				{ }
				var mp02TopInfo = new ReaderInfoType
				{
					DeviceName = "MP02-USB Top  Antenna",
					DeviceID = MP02_DEVICE_ID_Top,
					IsPresent = true
				};
				try
				{
					mp02TopInfo.Icon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/icons/mp02Top.png"));
					mp02TopInfo.CheckIcon = AssetsHelper.LoadImageFromResource(new Uri("avares://NORMEMEX/Assets/icons/ic_checked.png"));
					newInfos.Add(mp02TopInfo);
				}
				catch
				{ }
			}
		}
		catch
		{ }
		DeviceInfos.AddRange(newInfos);
		// Selection rules: none for an empty list, otherwise the first row, unless the saved
		// choice is an MP02 antenna.
		if (DeviceInfos.Count <= 0)
		{
            SelectedIndex = -1;
        }
        else
        {
            if (!AppConfig.IsMP02Selected)
            {
                SelectedIndex = 0;
            }
            else
            {
                // The saved MP02 antenna entry is looked up by its ID and name, so any number of
                // NFC readers may sit ahead of it.
                uint mp02TargetId = AppConfig.IsMP02TopMode ? MP02_DEVICE_ID_Top : MP02_DEVICE_ID_Front;
                // Example: with two NFC readers and IsMP02TopMode set, the rows are reader,
                // reader, MP02 front, MP02 top, so index 3 is found. If the HID device is absent,
                // FindIndex returns -1.
                SelectedIndex = DeviceInfos.ToList().FindIndex(x => x.DeviceID == mp02TargetId && x.DeviceName.StartsWith("MP02"));
            }
        }
	}

    /// <summary>
    /// Status values 0 and 2 rebuild the list, and any other value is ignored.
    /// </summary>
    private void OnStatusChange(int status)
    {
        if (status == 0)
        {
            ResetAndFoundDevices();
        }
        else if (status == 2)
        {
            ResetAndFoundDevices();
        }
    }

    private void OnLanguageChanged()
    {
        ResetAndFoundDevices();
    }

    /// <summary>
    /// The MP02 path only switches the configuration and the native antenna, leaving NFCDevice
    /// untouched. The NFC path closes the current reader, selects the chosen ID, opens it and
    /// reports the result.
    /// </summary>
    private async Task ConnectReader()
	{
        if (DeviceInfos.Count > 0 && SelectedIndex != -1)
        {
            // The ID is captured here so the NFC path selects the device by its ID rather than by
            // its row position.
            uint backupSelectedDeviceId = DeviceInfos[SelectedIndex].DeviceID;
            if (DeviceInfos[SelectedIndex].DeviceName.StartsWith("MP02"))
            {
                if (!HIDDeviceHandler.Instance.IsDeviceConnected)
                {
                    var box = MessageBoxManager
                        .GetMessageBoxStandard("Warning", "MP02 device not connected", ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterScreen);
                    await box.ShowWindowDialogAsync(_windows);
                    return;
                }
                AppConfig.IsMP02Selected = true;
                NativeReader.IsMp02 = true;
                // Top is chosen when the entry carries MP02_DEVICE_ID_Top, and the front entry
                // falls to the else branch. The saved flag lets ResetAndFoundDevices restore the
                // same row later.
                bool isTopModeEnabled = DeviceInfos[SelectedIndex].DeviceID == MP02_DEVICE_ID_Top;
                AppConfig.IsMP02TopMode = isTopModeEnabled;
                if (isTopModeEnabled)
                {
                    NativeReader.SetMp02TopOrFront(3);
                }
                else
                {
                    NativeReader.SetMp02TopOrFront(1);
                }
                NativeReader.IsConnected(1);
                NativeReader.ScanTags(1);

                var box1 = MessageBoxManager
                    .GetMessageBoxStandard("Tips", "MP02 selected", ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Success, WindowStartupLocation.CenterScreen);
                await box1.ShowWindowDialogAsync(_windows);
                MP02SelectionChanged?.Invoke();
                return;
            }

            // Choosing an NFC reader clears the MP02 flags before the open is tried, so a failed
            // open still leaves MP02 deselected.
            AppConfig.IsMP02Selected = false;
            NativeReader.IsMp02 = false;
            // Finds the row that carries the captured ID. A result of -1 is reported as a connect
            // failure without touching NFCDevice.
            int targetDeviceIdx = DeviceInfos.IndexOf(DeviceInfos.FirstOrDefault(x => x.DeviceID == backupSelectedDeviceId));
            if (targetDeviceIdx == -1)
            {
                var box = MessageBoxManager
                    .GetMessageBoxStandard("Warning", "Connect Failure", ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterScreen);
                await box.ShowWindowDialogAsync(_windows);
                return;
            }
            // The current reader is closed before switching, and only the result of Open decides
            // which box is shown.
            NFCDevice.Instance.Close();
            NFCDevice.Instance.SelectDevice(backupSelectedDeviceId);
			bool ret = NFCDevice.Instance.Open();
			if (ret == true)
			{
				var box = MessageBoxManager
					.GetMessageBoxStandard("Tips", "Connect Successfully", ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Success, WindowStartupLocation.CenterScreen);
				await box.ShowWindowDialogAsync(_windows);
			}
			else
			{
				var box = MessageBoxManager
					.GetMessageBoxStandard("Warning", "Connect Failure", ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterScreen);
				await box.ShowWindowDialogAsync(_windows);
			}
		}
		else
		{
			var box = MessageBoxManager
				.GetMessageBoxStandard("Warning", "Please Refresh Device First!", ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Warning, WindowStartupLocation.CenterScreen);
			await box.ShowWindowDialogAsync(_windows);
		}
	}

	/// <summary>
	/// An MP02 row is reported as working without any device query. For other rows the result
	/// depends only on NFCDevice.IsConnected, not on which row is selected.
	/// </summary>
	private async Task TestReader()
    {
        if (SelectedIndex >= 0 && SelectedIndex < DeviceInfos.Count && DeviceInfos[SelectedIndex].DeviceName.StartsWith("MP02"))
        {
            var box1 = MessageBoxManager
                .GetMessageBoxStandard("Tips", "Test Successfully", ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Success, WindowStartupLocation.CenterScreen);
            await box1.ShowWindowDialogAsync(_windows);
            return;
        }
		if (NFCDevice.Instance.IsConnected)
		{
			var box = MessageBoxManager
				.GetMessageBoxStandard("Tips", "Test Successfully", ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Success, WindowStartupLocation.CenterScreen);
			await box.ShowWindowDialogAsync(_windows);
		}
		else
		{
			var box = MessageBoxManager
				.GetMessageBoxStandard("Warning", "Test failure", ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterScreen);
			await box.ShowWindowDialogAsync(_windows);
		}
	}

	/// <summary>
	/// While an MP02 antenna is active, only the flags are cleared and the event is raised.
	/// NFCDevice is closed only when MP02 is not selected and a reader is connected.
	/// </summary>
	private async Task DisconnectReader()
    {
        if (AppConfig.IsMP02Selected)
        {
            AppConfig.IsMP02Selected = false;
            NativeReader.IsMp02 = false;
            var box1 = MessageBoxManager
                .GetMessageBoxStandard("Tips", "MP02 disconnected", ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Success, WindowStartupLocation.CenterScreen);
            await box1.ShowWindowDialogAsync(_windows);
            MP02SelectionChanged?.Invoke();
            return;
        }
		if (NFCDevice.Instance.IsConnected)
		{
			NFCDevice.Instance.Close();
			var box = MessageBoxManager
				.GetMessageBoxStandard("Tips", "Disconnect Successfully", ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Success, WindowStartupLocation.CenterScreen);
			await box.ShowWindowDialogAsync(_windows);
		}
		else
		{
			var box = MessageBoxManager
				.GetMessageBoxStandard("Warning", "No Action to Do", ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Stopwatch, WindowStartupLocation.CenterScreen);
			await box.ShowWindowDialogAsync(_windows);
		}
	}

    /// <summary>
    /// Only logs the chosen index; no language change is applied here.
    /// </summary>
    private async Task ApplyLanguage()
    {
        Console.WriteLine("Language Selected: {0}", LanguageSelectedIndex);

    }
}
