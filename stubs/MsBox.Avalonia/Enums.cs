// Stand-in for MessageBox.Avalonia 3.x (not served): the button sets, results and icons NORMEMEX uses.
namespace MsBox.Avalonia.Enums;

public enum ButtonEnum { Ok, OkCancel, YesNo }

/// <summary>None is given when the window is closed without a button.</summary>
public enum ButtonResult { None, Ok, Cancel, Yes, No }

public enum Icon { None, Error, Warning, Success, Info, Question, Setting, Stopwatch }
