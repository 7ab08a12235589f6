using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using NORMEMEX.Common;
using NORMEMEX.Common.Entities;
using NORMEMEX.Common.Enums;
using NORMEMEX.Common.Models;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.ViewModels.DMX;

namespace NORMEMEX.Views.DMX;

public partial class GeneralSettingSubpage : UserControl
{

}
