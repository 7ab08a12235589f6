using Avalonia.Controls;

namespace NORMEMEX.Views.Tools;

public partial class FirmwareBurningWindow : Window
{
}
