using Avalonia.Controls;

namespace NORMEMEX
{
    public partial class CloView : UserControl
    {

    }

    


}
