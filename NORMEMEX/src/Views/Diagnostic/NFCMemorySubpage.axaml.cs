/*
 * Code-behind for a user control whose constructor only loads its XAML layout and adds no logic.
 */
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.Views.Diagnostic;

public partial class NFCMemorySubpage : UserControl {
    public NFCMemorySubpage() {
        this.InitializeComponent();
    }
}
