/*
 * Loads the game table on a background worker, then lets the user browse, filter and launch games.
 * When the settings are empty, loading waits for the settings dialog, and the window closes if
 * that dialog is not accepted. The worker fills dataSet.Games, and the completion handler binds
 * that table through a BindingSource to the grid. The search box, the player box and the checkbox
 * handlers each rebuild the BindingSource filter as an AND of parenthesized clauses.
 * Double-clicking a row starts the configured MAME executable with the row's Name as its argument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Gamey.Internal;
using Gamey.Settings;
using System.Diagnostics;
using Elysium.Controls;
using System.Windows.Media.Effects;

namespace Gamey.UI
{
    public partial class MainWindow : Elysium.Controls.Window
    {
        GameyDataSet dataSet;
        System.Windows.Forms.BindingSource bindingSource;
        BackgroundWorker gameLoader; 

        public MainWindow()
        {
            this.dataSet = new GameyDataSet();
            // The starting filter has the same locale and Present clauses UpdateFilter builds, so
            // it applies before any filter control changes.
            this.bindingSource = new System.Windows.Forms.BindingSource { Filter = "(Locale IS NULL OR Locale = 'USA') AND Present" };

            this.gameLoader = new BackgroundWorker();
            gameLoader.DoWork += gameLoader_DoWork;
            gameLoader.RunWorkerCompleted += gameLoader_RunWorkerCompleted;

            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The settings dialog is shown only when settings are empty.
            if (Env.Settings.IsEmpty)
                if (new SettingsWindow().ShowDialog() != true)
                {
                    this.Close();
                    return;
                }

            statusLabel.Content = "Loading games...";
            // DoWork runs off the UI thread, and RunWorkerCompleted is raised back on the UI
            // thread that started the worker.
            gameLoader.RunWorkerAsync();            
        }

        private void exitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void settingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new SettingsWindow().ShowDialog();
        }

        void gameLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            // Rows are added while the table is still unbound, so the grid never sees a
            // half-filled table.
            new MameXmlLoader().LoadGames(dataSet.Games);
        }

        void gameLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The progress bar is removed on both success and failure.
            statusBar.Items.Remove(progressBarItem);
            // A failed load is reported, and its empty or partial table is not bound.
            if (e.Error != null)
            {
                statusLabel.Content = "Loading games failed";
                MessageBox.Show(this, e.Error.Message, "Loading games failed", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            bindingSource.DataSource = dataSet;
            // DataMember picks the Games table out of the data set.
            bindingSource.DataMember = dataSet.Games.TableName;

            dataGrid.ItemsSource = bindingSource;
            statusLabel.Content = "Ready";
        }

        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var rowView = dataGrid.SelectedItem as DataRowView;
            if (rowView == null)
                return; // nothing selected
            
            var row = rowView.Row as GameyDataSet.GamesRow;
            if (row == null)
                return; // invalid row

            var mamePath = Env.Settings.MamePath;
            var gameName = row.Name;
            // MAME is started from its own folder.
            var workingDirectory = System.IO.Path.GetDirectoryName(mamePath);
            var processStartInfo = new ProcessStartInfo { FileName = mamePath, Arguments = gameName, WorkingDirectory = workingDirectory };
            try
            {
                Process.Start(processStartInfo);
            }
            catch (Win32Exception ex)
            {
                // MAME could not be started, e.g. MamePath no longer points at it.
                MessageBox.Show(this, ex.Message, "Starting the game failed", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region Search/Local filtering
               
        private void searchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateFilter();
        }

        private void minimumPlayersTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateFilter();
            HighlightMinimumPlayers();
        }        

        private void minimumPlayersTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            HighlightMinimumPlayers();
        }

        private void HighlightMinimumPlayers()
        {
            // SelectAll is queued to run after the current focus or text event finishes.
            Dispatcher.BeginInvoke(new Action(() => minimumPlayersTextBox.SelectAll()));
        }
        #endregion

        #region Presence filtering

        private void showAvailableGamesCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            UpdateFilter();
        }

        private void showLocalGamesCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            UpdateFilter();
        }

        #endregion

        void UpdateFilter()
        {
            // TextChanged or Checked can fire before the window is shown, and the constructor's
            // filter then stays in place.
            if (!IsVisible)
                return;

            var filter = new List<string>();

            if (searchTextBox.Text.Length > 0)
            {
                // Name must start with the text, while Description only needs to contain it. For
                // example, a'b gives Name LIKE 'a''b%' OR Description LIKE '%a''b%'.
                filter.Add(string.Format("Name LIKE '{0}%' OR Description LIKE '%{0}%'", EscapeLikeValue(searchTextBox.Text)));
            }

            int minimumPlayers;
            // Empty, non-numeric, zero or negative input adds no clause.
            if (int.TryParse(minimumPlayersTextBox.Text, out minimumPlayers))
            {
                if (minimumPlayers > 0)
                    filter.Add(string.Format("Players IS NOT NULL AND Players >= {0}", minimumPlayers));
            }

            if (showLocalGamesCheckBox.IsChecked ?? false)
            {
                filter.Add(string.Format("Locale IS NULL OR Locale = '{0}'", GetCurrentLocale()));
            }

            if (showAvailableGamesCheckBox.IsChecked ?? false)
            {
                filter.Add("Present");
            }

            // For example, the search pac with only Present checked gives (Name LIKE 'pac%' OR
            // Description LIKE '%pac%') AND (Present). An empty list gives an empty string, which
            // removes all filtering.
            bindingSource.Filter = string.Join(" AND ", filter.Select(f => string.Format("({0})", f)));
        }

        private MameLocale GetCurrentLocale()
        {
            // Always returns USA, whatever the machine's culture.
            return MameLocale.USA;
        }

        /// <summary>
        /// Escapes text for a DataColumn LIKE pattern. Wildcards and brackets are wrapped in
        /// brackets so they match literally, and a single quote is doubled so it cannot end the
        /// string literal. For example, 50%' becomes 50[%]''.
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            var builder = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    builder.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    builder.Append("''");
                else
                    builder.Append(c);
            }
            return builder.ToString();
        }

    }
}
