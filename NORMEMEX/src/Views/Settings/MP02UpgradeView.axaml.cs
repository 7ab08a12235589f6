/*
 * Code-behind for the settings upgrade screen, which creates its own view model, has it fetch
 * version information once the control is loaded, and runs a password check then an upgrade from
 * either the button or the Enter key. Both triggers share one order: confirm the password, then
 * start the upgrade only if the flag shows it was right.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using NORMEMEX.ViewModels.Settings;

namespace NORMEMEX.Views.Settings
{
    public partial class MP02UpgradeView : UserControl
    {
        public MP02UpgradeView()
        {
            InitializeComponent();
            // Every handler pattern-matches this type, so replacing DataContext elsewhere silently
            // disables them.
            DataContext = new MP02UpgradeViewModel();

            Loaded += MP02UpgradeView_Loaded;

            btn_upgrade.Click += Btn_upgrade_Click;
        }

        private void Btn_upgrade_Click(object? sender, RoutedEventArgs e)
        {
            if (DataContext is MP02UpgradeViewModel dataContext)
            {
                // Calling Subscribe is what makes the command run; the password flag is read
                // immediately afterward.
                dataContext.ConfirmPasswordCommand.Execute().Subscribe();

                if (dataContext.IsRightPassword)
                {
                    dataContext.StartUpgradeCommand.Execute().Subscribe();
                }
            }
        }

        private void MP02UpgradeView_Loaded(object? sender, RoutedEventArgs e)
        {
            if (DataContext is MP02UpgradeViewModel dataContext)
            {
                dataContext.GetVersion();
            }
        }

        private void TextBox_KeyDown(object? sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (DataContext is MP02UpgradeViewModel dataContext)
                {
                    dataContext.ConfirmPasswordCommand.Execute().Subscribe();

                    if (dataContext.IsRightPassword)
                    {
                        dataContext.StartUpgradeCommand.Execute().Subscribe();
                    }
                }
            }
        }
    }
}
