/*
 * Backs a window that lists the selectable parameters of one NFC configuration as check boxes and
 * exports them as an encrypted config file, an XML file or an HTML report. A caller constructs it,
 * calls SetWindow so dialogs and file pickers have a top level, then loads data with SetContent
 * (parameter JSON) or SetNFCConfigContent (a serialized config, which in turn calls SetContent).
 * SetContent keeps the parsed parameters in _Parameters and rebuilds NFCParameterItems. The two
 * config exports write each box's check state back into the matching parameters' enabled flag
 * before serializing, so they change that shared parameter object. OKActionCommand only closes the
 * window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Programs;
using NORMEMEX.Helpers;
using NORMEMEX.ViewModels.Controls.Models;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;

namespace NORMEMEX.ViewModels.INFC;

public class ExportConfigWindowViewModel : ViewModelBase
{
    /// <summary>
    /// Raw JSON last passed to SetContent; it is stored even when parsing then fails.
    /// </summary>
    private string _ConfigContent { get; set; }
    /// <summary>
    /// Parsed parameters used by every export; null until SetContent succeeds, and each export
    /// command checks it first.
    /// </summary>
    private ParametersType? _Parameters;
    /// <summary>
    /// Owner for the dialogs and source of the storage provider used by the file pickers; set
    /// through SetWindow.
    /// </summary>
    private Window? _Window;
    private ProgramInitializer _ProgramInitializer;

    private ObservableCollection<CheckBoxItem> _nFCParameterItems = new();

    public ObservableCollection<CheckBoxItem> NFCParameterItems
    {
        get => _nFCParameterItems;
        set
        {
            // After the collection is replaced, the OEM_Protection item's IsChecked is passed to
            // ToProperty targeting ShowOemInfo; nothing happens when the collection is empty or
            // has no such item.
            this.RaiseAndSetIfChanged(ref _nFCParameterItems, value);
            if (_nFCParameterItems != null && _nFCParameterItems.Count > 0)
            {
                var debugItem = _nFCParameterItems.FirstOrDefault(x => x.Name == "OEM_Protection");
                if (debugItem == null)
                {
                    return;
                }
                debugItem.WhenAnyValue(x => x.IsChecked).ToProperty(this, x => x.ShowOemInfo);
            }
        }
    }
    
    public ReactiveCommand<Unit, Unit> ExportActionCommand { get; set; }
    public ReactiveCommand<Unit, Unit> ExportXmlActionCommand { get; set; }
    public ReactiveCommand<Unit, Unit> ReportActionCommand { get; set; }
    public ReactiveCommand<Unit, Unit> OKActionCommand { get; set; }
    public ReactiveCommand<Unit, Unit> SelectAllCommand { get; set; }

    [Reactive]
    public bool IsSelectAll { get; set; }

    [Reactive]
    public string VersionName { get; set; }

    [Reactive]
    public DateTime Timestamp { get; set; }

    [Reactive]
    public string TimestampString { get; set; }

    [Reactive]
    public Guid ID { get; set; }

    [Reactive]
    public string IDString { get; set; }

    [Reactive]
    public string ProductModelName { get; set; }

    [Reactive]
    public bool IsReadOnly { get; set; }

    [Reactive]
    public string OEMInfo { get; set; }

    /// <summary>
    /// True only when an OEM_Protection item exists and is checked; it is recomputed from the
    /// current collection on each read.
    /// </summary>
    public bool ShowOemInfo
    {
        get
        {
            var debugItem = NFCParameterItems.FirstOrDefault(x => x.Name == "OEM_Protection");
            if (debugItem == null)
            {
                return false;
            }
            return debugItem.IsChecked;
        }
    }

    /// <summary>
    /// isReadOnly views a config (only enabled items, OEM password hidden, OK instead of export);
    /// SetNFCConfigContent then replaces the new ID and timestamp given here with the file's.
    /// </summary>
    public ExportConfigWindowViewModel(ProgramInitializer programInitializer, bool isReadOnly)
    {
        _ProgramInitializer = programInitializer;
        IsReadOnly = isReadOnly;

        // A new export gets a fresh ID and the current local time, and VersionName defaults to the
        // same timestamp text.
        ID = Guid.NewGuid();
        IDString = ID.ToString().ToUpper();
        Timestamp = DateTime.Now;
        TimestampString = Timestamp.ToString();
        VersionName = Timestamp.ToString();

        // The lambdas below capture these filters, so each save picker offers exactly one file
        // type.
        var encFileFilter = new FilePickerFileType("NFC Config File") { Patterns = [$"*{FileExtensions.ENCRYPETED_NFC_CONFIG_FILE_EXT}"] };
        var xmlFileFilter = new FilePickerFileType("NFC Config XML") { Patterns = ["*.xml"] };

        ExportActionCommand = ReactiveCommand.CreateFromTask(() => SelectExportConfigAction(encFileFilter));
        ExportXmlActionCommand = ReactiveCommand.CreateFromTask(() => SelectExportXmlAction(xmlFileFilter));
        // ReportActionCommand runs SelectExportAction (the HTML report), while OKActionCommand
        // runs ReportAction, which closes the window.
        ReportActionCommand = ReactiveCommand.CreateFromTask(SelectExportAction);
        OKActionCommand = ReactiveCommand.CreateFromTask(ReportAction);
        SelectAllCommand = ReactiveCommand.Create(SelectAllMethod);
    }

    public void SetWindow(Window? window)
    {
        _Window = window;
    }

    /// <summary>
    /// Returns false without changing anything if the text does not deserialize. Otherwise it takes
    /// the config's ID, timestamp and version name and returns the result of SetContent on the
    /// parameters re-serialized as JSON. The dash product model stays only if that parse fails.
    /// </summary>
    public bool SetNFCConfigContent(string nfcContent)
    {
        var nfcConfig = NFCConfigHelper.Deserialize(nfcContent);
        if (nfcConfig == null)
        {
            return false;
        }
        ID = nfcConfig.Id;
        IDString = ID.ToString().ToUpper();

        Timestamp = nfcConfig.Timestamp;
        // The stored timestamp is shown in local time, while the constructor shows DateTime.Now as
        // it is.
        TimestampString = Timestamp.ToLocalTime().ToString();

        VersionName = nfcConfig.VersionName;
        ProductModelName = "-";
        return SetContent(ParametersTypeJsonHelper.ToJsonString(nfcConfig.Params));
    }

    /// <summary>
    /// Returns false when the JSON does not parse, leaving OEMInfo and the previous check-box list
    /// untouched. On success it derives the OEM message and the product model and rebuilds the
    /// list.
    /// </summary>
    public bool SetContent(string configContent)
    {
        _ConfigContent = configContent;
        _Parameters = ParametersTypeJsonHelper.ParseFrom(configContent);
        if (_Parameters == null)
        {
            return false;
        }
        ParamItemType? passwordItem;
        OEMInfo = string.Empty;
        // OEMInfo stays empty when there is no password-protection parameter.
        passwordItem = _Parameters.parameters.FirstOrDefault(x => x.name == "nfc_data_func_password_protection");
        if (passwordItem != null)
        {
            // Any prop whose name starts with pre means an old password is present, and the
            // message then shows both old and new values; otherwise only the password props are
            // reported.
            var oemOldPasswordCanModify = passwordItem.props.Any(x => x.name.StartsWith("pre"));
            if (oemOldPasswordCanModify)
            {
                var newOEMPasswordList = passwordItem.props.Where(x => x.name.StartsWith("password")).Select(x => x.value).ToList();

                var newOemPasswordSum = newOEMPasswordList.Sum();
                var oldOEMPasswordList = passwordItem.props.Where(x => x.name.StartsWith("pre")).Select(x => x.value).ToList();
                // If this branch has no password props at all, OEMInfo stays empty.
                if (newOEMPasswordList.Count > 0)
                {
                    var passwordSum = newOEMPasswordList.Sum();
                    // A sum of 0 or 1020 over the password values counts as an empty new password.
                    // For example, values 1,2,3,4 sum to 10 and are listed as 1,2,3,4.
                    if (passwordSum == 0 || passwordSum == 1020)
                    {
                        OEMInfo = $"Your old OEM password is :{string.Join(",", oldOEMPasswordList)} . Your new OEM password is empty";
                    }
                    else
                    {
                        OEMInfo = $"Your old OEM password is :{string.Join(",", oldOEMPasswordList)} . Your new OEM password is {string.Join(",", newOEMPasswordList)}";
                    }
                }
            }
            else
            {
                var passwordList = passwordItem.props.Where(x => x.name.StartsWith("password")).Select(x => x.value).ToList();

                var passwordListSum = passwordList.Sum();
                // The same 0-or-1020 rule applies here, and an empty prop list sums to 0, which
                // gives the not-configured message.
                if (passwordListSum == 0 || passwordListSum == 1020)
                {
                    OEMInfo = "The OEM password is not configured. Please have a check";
                }
                else
                {
                    var pwd = string.Join(",", passwordList);
                    OEMInfo = $"Your OEM password is :{pwd}";
                }
            }

            // Read-only mode replaces whatever message was built above, so no password values are
            // shown.
            if (IsReadOnly)
            {
                OEMInfo = "You are viewing read-only NFC config. OEM password is hidden.";
            }
        }
        // The product model is looked up from the parameters re-serialized, not from the raw
        // configContent.
        var productModel = ProductHelper.GetBasicInfo(_ProgramInitializer, ParametersTypeJsonHelper.ToJsonString(_Parameters));

        ProductModelName = productModel.ProductModel;

        var searchItems = new List<CheckBoxItem>();

        // Only selectable parameters become boxes, named by alias, and all start checked.
        // Read-only mode drops disabled ones. For export every selectable one is listed before
        // de-duplication, with OEM_Protection unchecked.
        foreach (var paramItem in _Parameters.parameters)
        {
            if (paramItem.selectable)
            {
                var checkBoxItem = new CheckBoxItem();
                checkBoxItem.IsChecked = true;
                checkBoxItem.StringValue = paramItem.alias;
                checkBoxItem.Name = paramItem.alias;
                if (IsReadOnly)
                {
                    if (paramItem.enabled)
                    {
                        searchItems.Add(checkBoxItem);
                    }
                }
                else
                {
                    // OEM password is EDM item, can write
                    if (checkBoxItem.Name == "OEM_Protection")
                    {
                        checkBoxItem.IsChecked = false;
                    }
                    searchItems.Add(checkBoxItem);
                }
            }
        }
        // Several parameters can share one alias. DistinctBy keeps the first box per alias, and
        // the exports then apply that single box's state to every parameter carrying the alias.
        var copyFixSearchItems = searchItems.DistinctBy(x => x.StringValue).ToList();

        var collection = new ObservableCollection<CheckBoxItem>();
        foreach (var item in copyFixSearchItems)
        {
            collection.Add(item);
        }

        // Assigning through the property raises the change notification and runs the
        // OEM_Protection hook in the setter.
        NFCParameterItems = collection;
        return true;
    }

    /// <summary>
    /// Generates the report from the current parameters without applying the check boxes and writes
    /// it to a file the user picks. It does nothing if no parameters are loaded or the picker is
    /// cancelled.
    /// </summary>
    private async Task SelectExportAction()
    {
        var WriteHTMLlFileFilter = new FilePickerFileType("Report HTML")
        {
            Patterns = new[] { "*.html" }
        };
        //第一，判断是否为空
        if (_Parameters != null)
        {
            var html = TemplateHelper.GenerateReport(_Parameters);
            // GetTopLevel is given _Window, so SetWindow should have been called before any export
            // command runs.
            TopLevel topLevel = TopLevel.GetTopLevel(_Window);
            var storageProvider = topLevel.StorageProvider;
            var file = await storageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = "Export report file",
                FileTypeChoices =
                [
                    WriteHTMLlFileFilter,
                ]
            });
            if (file != null)
            {
                await using var stream = await file.OpenWriteAsync();
                using var streamWriter = new StreamWriter(stream);
                // Only the write is inside the try, so a failure while opening the file propagates
                // out of the command instead of showing the error dialog.
                try
                {
                    await streamWriter.WriteAsync(html);
                    await UIHelper.ShowDialogAsyncInUI("Tips", "Export report file successfully!", _Window, Icon.Success);
                }
                catch (Exception)
                {
                    await UIHelper.ShowDialogAsyncInUI("Error", "Export report file failed!", _Window, Icon.Error);
                }
            }
        }
    }

    /// <summary>
    /// Bound to OKActionCommand; nothing is closed when no window was set.
    /// </summary>
    private async Task ReportAction()
    {
        _Window?.Close();
    }

    /// <summary>
    /// Writes a plain XML file. Its first half (checks, syncing the boxes, and the DALI and
    /// tunable-white rule) matches SelectExportConfigAction step for step.
    /// </summary>
    private async Task SelectExportXmlAction(FilePickerFileType writeConfigXmlFileFilter)
    {
        if (_Parameters == null)
        {
            await UIHelper.ShowDialogAsyncInUI("Error", "Export XML failed", _Window, Icon.Error);
            return;
        }
        if (NFCParameterItems.Where(x => x.IsChecked).Count() == 0)
        {
            await UIHelper.ShowDialogAsyncInUI("Error", "Exported configs should contain at least one config.", _Window, Icon.Error);
            return;
        }

        // Both flags are taken before the boxes are applied, so they only tell whether such
        // parameters exist, not whether they are enabled.
        var isDALIExistEnable = _Parameters.parameters.Where(x => x.name.Contains(NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING_NAME)).Count() > 0;
        var isWWEnable = _Parameters.parameters.Where(x => x.name == NFCDataNames.NFC_DATA_ADDR_FUNC_WW_CW_NAME).Count() > 0;

        // Each box's state is written into every parameter whose alias matches. Parameters without
        // a box keep their enabled flag, and the changes stay in _Parameters after the export.
        foreach (var item in NFCParameterItems)
        {
            foreach (var paramItem in _Parameters.parameters)
            {
                if (item.StringValue == paramItem.alias)
                {
                    paramItem.enabled = item.IsChecked;
                }
            }
        }

        // When DALI settings and the tunable-white parameter both exist, any enabled DALI setting
        // forces tunable white on. A dt8_operation_mode value other than 2 then disables every
        // parameter in the channel 02 section.
        if (isDALIExistEnable && isWWEnable)
        {
            var isDALIEnable = _Parameters.parameters.Where(x => x.name.Contains(NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING_NAME) && x.enabled).Count() > 0;

            var wwItem = _Parameters.parameters.FirstOrDefault(x => x.name == NFCDataNames.NFC_DATA_ADDR_FUNC_WW_CW_NAME);
            // These error returns happen after the check-box states have already been written into
            // _Parameters.
            if (wwItem == null)
            {
                await UIHelper.ShowDialogAsyncInUI("Error", "No Tunable White found.", _Window, Icon.Error);
                return;
            }
            if (isDALIEnable)
            {
                wwItem.enabled = true;
            }
            var wwDT8Item = wwItem.props.Where(x => x.name == "dt8_operation_mode").FirstOrDefault();
            if (wwDT8Item == null)
            {
                await UIHelper.ShowDialogAsyncInUI("Error", "Tunable White not DT8 Mode Item.", _Window, Icon.Error);
                return;
            }

            var wwDT8ModeDT8 = (int)wwDT8Item.value == 2;

            if (!wwDT8ModeDT8)
            {
                foreach (var p in _Parameters.parameters)
                {
                    if (p.section == SectionNames.SECTION_CHANNEL_02)
                    {
                        p.enabled = false;
                    }
                }
            }
        }

        var topLevel = TopLevel.GetTopLevel(_Window);
        var storageProvider = topLevel.StorageProvider;
        var file = await storageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = "Export NFC config as XML",
            FileTypeChoices =
            [
                writeConfigXmlFileFilter,
            ]
        });
        if (file != null)
        {
            var nfcConfig = new NFCConfig();
            nfcConfig.VersionName = VersionName;
            nfcConfig.Id = ID;
            nfcConfig.Timestamp = Timestamp;
            nfcConfig.Params = _Parameters;
            // The password-protection parameter is left out of the enabled items passed to the
            // serializer even when its box is checked.
            var enabledItems = _Parameters.parameters.Where(p => p.enabled).Where(p => p.name != NFCDataNames.NFC_DATA_FUNC_PASSWORD_PROTECTION).ToList();
            var text = NFCConfigHelper.SerializeToXml(nfcConfig, enabledItems, true);
            
            var targetPath = file.Path.LocalPath;
            // An existing target marked read-only has that flag cleared first so the picked file
            // can be opened for writing.
            if (System.IO.File.Exists(targetPath))
            {
                var targetAttributes = System.IO.File.GetAttributes(targetPath);
                if ((targetAttributes & System.IO.FileAttributes.ReadOnly) != 0)
                {
                    System.IO.File.SetAttributes(targetPath, targetAttributes & ~System.IO.FileAttributes.ReadOnly);
                }
            }
            await using (Stream stream = await file.OpenWriteAsync())
            using (var streamWriter = new StreamWriter(stream))
            {
                await streamWriter.WriteAsync(text);
                
                var filePath = file.Path.LocalPath;
                if (System.IO.File.Exists(filePath))
                {
                    var fileAttributes = System.IO.File.GetAttributes(filePath);
                    if ((fileAttributes & System.IO.FileAttributes.ReadOnly) != 0)
                    {
                        System.IO.File.SetAttributes(filePath, fileAttributes & ~System.IO.FileAttributes.ReadOnly);
                    }
                    
                    // The exported file is then marked read-only, so a later export to the same
                    // path depends on the clearing step above.
                    System.IO.File.SetAttributes(filePath, System.IO.File.GetAttributes(filePath) | System.IO.FileAttributes.ReadOnly);
                }
                
                await UIHelper.ShowDialogAsyncInUI("Success", "Export XML config successfully!", _Window, Icon.Success);
            }
        }
    }

    /// <summary>
    /// Prepares the parameters exactly as the XML export does, then serializes an NFCConfig
    /// carrying all parameters with their enabled flags. EncryptTextHelper writes that text to the
    /// picked local path.
    /// </summary>
    private async Task SelectExportConfigAction(FilePickerFileType writeConfigAllFileFilter)
    {
        if (_Parameters == null)
        {
            await UIHelper.ShowDialogAsyncInUI("Error", "Export failed", _Window, Icon.Error);
            return;
        }
        if (NFCParameterItems.Where(x => x.IsChecked).Count() == 0)
        {
            await UIHelper.ShowDialogAsyncInUI("Error", "Exported configs should contain at least one config.", _Window, Icon.Error);
            return;
        }

        var isDALIExistEnable = _Parameters.parameters.Where(x => x.name.Contains(NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING_NAME)).Count() > 0;
        var isWWEnable = _Parameters.parameters.Where(x => x.name == NFCDataNames.NFC_DATA_ADDR_FUNC_WW_CW_NAME).Count() > 0;

        foreach (var item in NFCParameterItems)
        {
            foreach (var paramItem in _Parameters.parameters)
            {
                if (item.StringValue == paramItem.alias)
                {
                    paramItem.enabled = item.IsChecked;
                }
            }
        }

        if (isDALIExistEnable && isWWEnable)
        {
            var isDALIEnable = _Parameters.parameters.Where(x => x.name.Contains(NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_SETTING_NAME) && x.enabled).Count() > 0;

            var wwItem = _Parameters.parameters.FirstOrDefault(x => x.name == NFCDataNames.NFC_DATA_ADDR_FUNC_WW_CW_NAME);
            if (wwItem == null)
            {
                await UIHelper.ShowDialogAsyncInUI("Error", "No Tunable White found.", _Window, Icon.Error);
                return;
            }
            if (isDALIEnable)
            {
                wwItem.enabled = true;
            }
            var wwDT8Item = wwItem.props.Where(x => x.name == "dt8_operation_mode").FirstOrDefault();
            if (wwDT8Item == null)
            {
                await UIHelper.ShowDialogAsyncInUI("Error", "Tunable White not DT8 Mode Item.", _Window, Icon.Error);
                return;
            }

            var wwDT8ModeDT8 = (int)wwDT8Item.value == 2;

            if (!wwDT8ModeDT8)
            {
                foreach (var p in _Parameters.parameters)
                {
                    if (p.section == SectionNames.SECTION_CHANNEL_02)
                    {
                        p.enabled = false;
                    }
                }
            }
        }

        var topLevel = TopLevel.GetTopLevel(_Window);
        var storageProvider = topLevel.StorageProvider;
        var file = await storageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = "Export NFC config file",
            FileTypeChoices =
            [
                writeConfigAllFileFilter,
            ]
        });
        if (file != null)
        {
            var config = new NFCConfig();
            config.VersionName = VersionName;
            config.Id = ID;
            config.Timestamp = Timestamp;
            config.Params = _Parameters;
            var text = NFCConfigHelper.Serialize(config);
            // The file is written by path rather than through the picker's stream, and no
            // read-only attribute handling is done here.
            EncryptTextHelper.SavePlainTextToEncryptedFile(file.Path.LocalPath, text);
            await UIHelper.ShowDialogAsyncInUI("Success", "Export config successfully!", _Window, Icon.Success);
        }
    }

    /// <summary>
    /// Sets every box except OEM_Protection to the current IsSelectAll value, so the OEM password
    /// item only changes when toggled on its own.
    /// </summary>
    private void SelectAllMethod()
    {
        if (NFCParameterItems != null && NFCParameterItems.Count > 0)
        {
            foreach (var item in NFCParameterItems)
            {
                if (item.Name != "OEM_Protection")
                {
                    item.IsChecked = this.IsSelectAll;
                }
            }
        }
    }
}
