/*
 * Covers the waregroup side of the main window. On startup it loads waregroups, articles and image
 * names into Cache. It rebuilds the waregroup list with article counts and opens the confirmation
 * dialog for adding, editing or deleting a group. Each group button sets the static
 * DialogOpeningMode before showing the dialog, and a refresh follows once the modal dialog closes.
 * Each refresh fetches both lists from the API again and replaces the Cache lists before counting.
 */
using MahApps.Metro.Controls;
using System.Windows;
using GardaNia.Frontend;
using GardaNia.Connectors;
using GardaNia.Classes;
using System.Runtime.CompilerServices;

namespace GardaNia
{
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// The mode the group buttons set before they open DialogConfirmation.
        /// </summary>
        public static DialogOpeningMode DialogOpeningMode { get; set; }

        /// <summary>
        /// Mind the argument order: title becomes the window caption and message the body.
        /// </summary>
        public static void Dialog_Notification(string title, string message)
        {
            MessageBox.Show(message, title);
        }

        private void Btn_DownloadImages(object sender, RoutedEventArgs e)
        {
            // Fetches the fixed remote files "1_1.png" and "1_2.png" from the SFTP root directory.
            // They are saved as "image_Back.png" and "image_Front.png" in the current directory,
            // overwriting earlier copies.
            SFTP_Connector sftp_Connector = new SFTP_Connector();

            sftp_Connector.DownloadFile("1_1.png", "image_Back.png");
            sftp_Connector.DownloadFile("1_2.png", "image_Front.png");
        }

        private void Btn_DialogAddWaregroup(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the dialog closes, so the refresh starts only afterwards.
            // Its task is discarded, and it logs its own errors.
            DialogOpeningMode = DialogOpeningMode.add;
            Frontend.DialogConfirmation dialogConfirmation = new Frontend.DialogConfirmation();
            dialogConfirmation.ShowDialog();
            _ = RefreshGUI_Waregroup();
        }

        private void Btn_DialogEditWaregroup(object sender, RoutedEventArgs e)
        {
            DialogOpeningMode = DialogOpeningMode.edit;
            Frontend.DialogConfirmation dialogConfirmation = new Frontend.DialogConfirmation();
            dialogConfirmation.ShowDialog();
            _ = RefreshGUI_Waregroup();
        }

        private void Btn_DialogDeleteWaregroup(object sender, RoutedEventArgs e)
        {
            DialogOpeningMode = DialogOpeningMode.delete;
            Frontend.DialogConfirmation dialogConfirmation = new Frontend.DialogConfirmation();
            dialogConfirmation.ShowDialog();
            _ = RefreshGUI_Waregroup();
        }

        /// <summary>
        /// The handler is async void to match the event signature, so the catch here is the only
        /// place its errors are handled.
        /// </summary>
        private async void WindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                API_Connector api_Connector = new API_Connector();
                Cache.Waregroups = await api_Connector.GetWaregroups();
                Cache.Articles = await api_Connector.Get_Articles();
                // Runs synchronously on the UI thread, so the window waits for the SFTP listing
                // before the list is built.
                Cache.Update_ArticleImages();
                // RefreshGUI_Waregroup fetches waregroups and articles again and replaces the
                // lists just loaded.
                await RefreshGUI_Waregroup();

                if (lsb_waregroups.Items.Count > 0)
                    lsb_waregroups.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                Log.Write(Log.MessageType.Error, ex.ToString());
            }
        }

        private async Task RefreshGUI_Waregroup()
        {
            try
            {
                API_Connector api_Connector = new API_Connector();
                Cache.Waregroups = await api_Connector.GetWaregroups();
                Cache.Articles = await api_Connector.Get_Articles();

                // The list box is cleared before the loop. If either API call returned null, Count
                // throws below, and the catch leaves the box empty.
                lsb_waregroups.Items.Clear();
                // For each group the count is reset and every article is checked. With groups A
                // (ID 1) and B (ID 2) and articles in groups 1, 1 and 2, the list shows "A (2)"
                // and "B (1)". Each matching article also gets the group's name.
                for (int i = 0; i < Cache.Waregroups.Count; i++)
                {
                    Cache.Waregroups[i].articleCount = 0;
                    for (int u = 0; u < Cache.Articles.Count; u++)
                        if (Cache.Waregroups[i].Get_ID() == Cache.Articles[u].Get_WaregroupID())
                        {
                            Cache.Waregroups[i].articleCount++;
                            Cache.Articles[u].Set_WaregroupName(Cache.Waregroups[i].GetName());
                        }
                    lsb_waregroups.Items.Add($"{Cache.Waregroups[i].GetName()} ({Cache.Waregroups[i].articleCount})");
                }

                // The grid, the article tree and the filter show the same current lists.
                waregroups = Cache.Waregroups;
                articles = Cache.Articles;
                dgWaregroups.ItemsSource = waregroups;
                BtnClearArticleFilter_Click(this, new RoutedEventArgs());
            }
            catch (Exception ex)
            {
                Log.Write(Log.MessageType.Error, ex.ToString());
            }
        }
    }
}
