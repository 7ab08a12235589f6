/*
 * Collects a DALI sequence item through a fixed-size window whose view model is created in the
 * constructor, and passes the result to subscribers through events. The Add button first checks
 * that a command is chosen. In edit mode it then raises ItemUpdated and closes; otherwise it
 * raises ItemAdded and resets the form, so several items can be entered in a row. Callers
 * configure it after construction with SetEditMode or SetDefaultDevType, which both forward to
 * that view model.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using NORMEMEX.Common.Devices.DALI;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;

namespace NORMEMEX.Views.IDALI
{
    public partial class DaliSequenceAddDialog : Window
    {
        public event Action<DaliSequenceItem>? ItemAdded;
        public event Action<DaliSequenceItem>? ItemUpdated;

        public DaliSequenceAddDialog()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            CanResize = false;

            DataContext = new ViewModels.IDALI.DaliSequenceAddDialogViewModel();

            var btnAdd = this.FindControl<Button>("AddButton")!;
            btnAdd.Click += async (s, e) =>
            {
                var result = (DataContext as ViewModels.IDALI.DaliSequenceAddDialogViewModel)?.GetResult();
                // An empty or missing command name, including when the view model is absent, shows
                // a notice and leaves the dialog open without raising either event.
                if (string.IsNullOrEmpty(result?.CommandName))
                {
                    var box = MessageBoxManager.GetMessageBoxStandard(
                        "Notice", "Please select a command first.",
                        ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Info, WindowStartupLocation.CenterScreen);
                    await box.ShowAsync();
                    return;
                }
                var vm = DataContext as ViewModels.IDALI.DaliSequenceAddDialogViewModel;
                if (vm?.IsEditMode == true)
                {
                    ItemUpdated?.Invoke(result);
                    Close();
                }
                else
                {
                    ItemAdded?.Invoke(result);
                    // In add mode the window stays open and only the form is cleared for the next
                    // entry.
                    vm?.ResetForNextEntry();
                }
            };

            var btnClose = this.FindControl<Button>("CloseButton")!;
            btnClose.Click += (s, e) => Close();
        }

        public void SetEditMode(DaliSequenceItem? item)
        {
            if (DataContext is ViewModels.IDALI.DaliSequenceAddDialogViewModel vm)
                vm.LoadFromItem(item);
        }

        public void SetDefaultDevType(ViewModels.IDALI.DaliDevTypeItem devType)
        {
            if (DataContext is ViewModels.IDALI.DaliSequenceAddDialogViewModel vm)
                vm.SetDefaultDevType(devType);
        }
    }
}
