using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.Controls.Configs
{
    /// <summary>
    /// One channel's state shown as a number box, with Trgt bound through NumberElemConverter.
    /// </summary>
    public class DALIChannelViewModel : ViewModelBase
    {

        [Reactive]
        public ushort Channel { get; set; }
        [Reactive]
        public int Trgt { get; set; }

    }
}
