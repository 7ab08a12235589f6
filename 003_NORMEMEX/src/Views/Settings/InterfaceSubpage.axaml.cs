using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace NORMEMEX.Views.Settings;

/// <summary>
/// Code-behind for the NFC interface settings page; all device listing, selection and commands come
/// through bindings on the DataContext, since the XAML disables compiled bindings.
/// </summary>
public class InterfaceSubpage : UserControl
{

    /// <summary>
    /// Null if the XAML lacks a control with this name or no name scope exists.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.5.0")]
    internal global::Avalonia.Controls.ComboBox GetDeviceComboBox;

    public InterfaceSubpage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Méthode générée pour le remplacement de l'initialisation. Ne pas modifier manuellement.
    /// </summary>
    /// <param name="loadXaml">Indique si nous devons charger le XAML ou les ressources binaires pour l'initialisation.</param>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.5.0")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
            if (loadXaml) {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }
            var scope = this.FindNameScope();

            GetDeviceComboBox = scope?.Find<ComboBox>("GetDeviceComboBox");
        }
}
