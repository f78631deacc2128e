/*
 * A dialog that adds, renames or deletes a ware group through API_Connector. The constructor and
 * the confirm handler both read the static MainWindow.DialogOpeningMode, so the mode must not
 * change while the dialog is open, or the title and the action taken would disagree. The group is
 * found by taking the main window's list index as a position in Cache.Waregroups, so that list and
 * the cache must be in the same order. Confirm checks the input, makes one API call and closes the
 * dialog; if the call throws, the dialog logs the error, shows it and stays open.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Windows;
using GardaNia.Connectors;
using GardaNia.Classes;

namespace GardaNia.Frontend
{
    /// <summary>
    /// Adds, renames or deletes a group, as MainWindow.DialogOpeningMode says; edit and delete act on
    /// the group selected in the main window's lsb_waregroups.
    /// </summary>
    public partial class DialogConfirmation : MetroWindow
    {
        /// <summary>
        /// Stays null when the list has no selection (index -1); the confirm handler then refuses
        /// edit and delete.
        /// </summary>
        private readonly Waregroup _waregroup;

        public DialogConfirmation()
        {
            InitializeComponent();
            int selectedIndex = ((MainWindow)Application.Current.MainWindow).lsb_waregroups.SelectedIndex;
            if (selectedIndex >= 0)
                _waregroup = Cache.Waregroups[selectedIndex];

            switch (MainWindow.DialogOpeningMode)
            {
                case DialogOpeningMode.add:
                    Title = "Warengruppe hinzufügen";
                    tbl_message.Text = "Name der neuen Warengruppe:";
                    break;
                case DialogOpeningMode.edit:
                    Title = "Warengruppe umbenennen";
                    tbl_message.Text = $"Neuer Name für '{_waregroup?.GetName()}':";
                    // Prefills the current name so a rename starts from it; the null-conditional
                    // keeps a missing selection from throwing here.
                    txb_name.Text = _waregroup?.GetName();
                    break;
                case DialogOpeningMode.delete:
                    Title = "Warengruppe löschen";
                    tbl_message.Text = $"Warengruppe '{_waregroup?.GetName()}' wirklich löschen?";
                    // Delete needs no name, so the box is hidden and the name check in the confirm
                    // handler is skipped for this mode.
                    txb_name.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private async void Btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            // This null check must come first, so the article-count test further down can read
            // _waregroup without meeting a null group.
            if (MainWindow.DialogOpeningMode != DialogOpeningMode.add && _waregroup == null)
            {
                await this.ShowMessageAsync("Fehler", "Bitte wählen Sie eine Warengruppe aus.");
                return;
            }
            if (MainWindow.DialogOpeningMode != DialogOpeningMode.delete && string.IsNullOrWhiteSpace(txb_name.Text))
            {
                await this.ShowMessageAsync("Fehler", "Bitte geben Sie einen gültigen Namen für die Warengruppe ein.");
                return;
            }
            // A group that still holds articles is refused on the client side, using the count
            // stored on the cached group.
            if (MainWindow.DialogOpeningMode == DialogOpeningMode.delete && _waregroup.articleCount > 0)
            {
                await this.ShowMessageAsync("Achtung", "Diese Warengruppe enthält Artikel, sie kann nicht gelöscht werden.");
                return;
            }

            try
            {
                API_Connector api_Connector = new API_Connector();
                // Names are trimmed before sending, so "  Vasen " is stored as "Vasen"; delete
                // sends only the ID.
                if (MainWindow.DialogOpeningMode == DialogOpeningMode.add)
                    api_Connector.Insert_Waregroup(txb_name.Text.Trim());
                else if (MainWindow.DialogOpeningMode == DialogOpeningMode.edit)
                    api_Connector.Edit_Waregroup(_waregroup.Get_ID(), txb_name.Text.Trim());
                else
                    api_Connector.Delete_Waregroup(_waregroup.Get_ID());
            }
            catch (Exception ex)
            {
                // The full exception goes to the log and the user sees only its message; returning
                // here leaves the dialog open for another try.
                Log.Write(Log.MessageType.Error, ex.ToString());
                await this.ShowMessageAsync("Fehler", ex.Message);
                return;
            }

            Close();
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
