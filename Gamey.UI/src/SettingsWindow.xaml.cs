using System;
using Gamey.Settings;
using System.Windows;
using Elysium.Controls;
using System.Windows.Controls;
using System.IO;

namespace Gamey.UI
{
    public partial class SettingsWindow : Elysium.Controls.Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            propertyGrid.SelectedObject = Env.Settings;
            // Settings are shown in the grid before any guess, so paths found automatically appear
            // in it; the warning shows only when settings are empty and the search failed.
            if (Env.Settings.IsEmpty && !TryToFindSettingsAutomatically())
                MessageBox.Show("You must specify where your MAME executable is located.");
        }

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            Env.SaveSettings();
            MessageBox.Show("Settings saved.");
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // if this is the first time and we don't specify a path, we will close Gamey on purpose
            // cancelling the close isn't an option
            // the "OK" button is misleading as we didn't save, so at least we let the user know
            // that he will quit without having saved
            if (Env.Settings.IsEmpty)
            {
                // Cancel keeps this window open; OK makes ShowDialog return false, which the main
                // window treats as a signal to close.
                if (MessageBox.Show("Mammy will close, since you haven't specified a MAME path. OK?", "Really quit?", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    e.Cancel = true;
                else
                    this.DialogResult = false;
            }
            else
                this.DialogResult = true;
        }

        /// <summary>
        /// Looks only in the current working directory, trying mame.exe before mame64.exe; the
        /// first with a roms folder beside it wins. Returns false and leaves settings untouched
        /// when neither qualifies.
        /// </summary>
        private bool TryToFindSettingsAutomatically()
        {
            var mames = new[] { "mame.exe", "mame64.exe" };
            foreach (var mame in mames)
            {
                var fullMamePath = Path.Combine(Environment.CurrentDirectory, mame);
                var mameDir = Path.GetDirectoryName(fullMamePath);
                var romsPath = Path.Combine(mameDir, "roms");
                if (File.Exists(fullMamePath) && Directory.Exists(romsPath))
                {
                    Env.Settings.MamePath = fullMamePath;
                    Env.Settings.RomsPath = romsPath;
                    return true;
                }
            }

            return false;
        }
    }
}
