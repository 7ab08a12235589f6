/*
 * A user control exposing an integer Value stored in an Avalonia attached property, and logging
 * new values from property-change events to the console.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Converters;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using DynamicData;


namespace NORMEMEX.Views.Controls;
public partial class MyNumberInput : UserControl {

    public static readonly AttachedProperty<int> MyInputValueProperty =
        AvaloniaProperty.RegisterAttached<MyNumberInput, int>("Value", typeof(int));

    /// <summary>
    /// Reads and writes go through the property system, so bindings and styles see changes.
    /// </summary>
    public int Value {
        get => GetValue(MyInputValueProperty);
        set => SetValue(MyInputValueProperty, value);
    }


   public MyNumberInput() {
        InitializeComponent();
    }
   
    /// <summary>
    /// Prints only the new value, not which property changed.
    /// </summary>
    private void NumericUpDown_PropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e) {
        Console.WriteLine("e.... {0}", e.NewValue);
    }
}
