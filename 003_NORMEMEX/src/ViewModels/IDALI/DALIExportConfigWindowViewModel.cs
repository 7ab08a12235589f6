using Avalonia.Controls;
using NORMEMEX.ViewModels.Controls.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Collections.ObjectModel;
using System.Reactive;

namespace NORMEMEX.ViewModels.IDALI
{
    /// <summary>
    /// Holds the state for the export-configuration window. Tips text shows in TipsColor, which
    /// defaults to a red hex color.
    /// </summary>
    public class DALIExportConfigWindowViewModel : ViewModelBase
    {
        public ObservableCollection<CheckBoxItem> DALIExportConfigItems { get; set; }

        [Reactive] public bool CanSave { get; set; } = false;

        [Reactive] public string GTIN { get; set; } = string.Empty;
        [Reactive] public string ModelName { get; set; } = string.Empty;
        [Reactive] public string Tips { get; set; } = string.Empty;
        [Reactive] public string TipsColor { get; set; } = "#E84026";

        public Window? HostWnd { get; set; }
        public ReactiveCommand<Unit, Unit> ExportCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SaveCommand { get; set; }

        public void SetWindow(Window window) => HostWnd = window;

        /// <summary>
        /// The constructor repeats the property defaults; keep both sets in step if a default
        /// changes.
        /// </summary>
        public DALIExportConfigWindowViewModel()
        {
            CanSave = false;
            GTIN = string.Empty;
            ModelName = string.Empty;
            Tips = string.Empty;
            TipsColor = "#E84026";

            // Starts empty; the items are filled in from outside this class.
            DALIExportConfigItems = new ObservableCollection<CheckBoxItem>();
        }
    }
}
