/*
 * Keeps a nullable reference to the window passed to SetWindow; nothing else in the class reads
 * it.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using NORMEMEX;

namespace NORMEMEX.ViewModels.Tools
{
    public class ValidationWindowViewModel : ViewModelBase
    {
        private Window? window;

        public void SetWindow(Window? window)
        {
            this.window = window;
        }
    }
}
