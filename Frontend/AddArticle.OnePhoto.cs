/*
 * Checks the add-article form, creates the article through the API connector and uploads the
 * chosen image by SFTP under a name built from the new ID. It then reloads the shared Cache lists
 * and closes the window. Two other handlers feed Confirm: the image picker stores the file path
 * and shows a preview, and the waregroup combo sets the selected group. Confirm stops with a
 * message while either of these is still null.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using GardaNia.Connectors;
using System.Windows;
using GardaNia.Classes;
using System.Collections.Generic;
using System.Windows.Controls;

namespace GardaNia.Frontend
{
    /// <summary>
    /// Interaktionslogik für AddArticle.xaml
    /// </summary>
    public partial class AddArticle : MetroWindow
    {
        API_Connector api_Connector = new();
        SFTP_Connector sftp_Connector = new();

        /// <summary>
        /// Set by CbWaregroup_SelectionChanged and BtnOpenMedia_Click; BtnConfirm_Click refuses to
        /// continue while either is null.
        /// </summary>
        Waregroup? selectedWaregroup;
        string? imagePath = null;
        List<string> filenames = new();

        private async void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (imagePath == null) 
            { 
                await this.ShowMessageAsync("Fehler", "Bitte geben Sie ein Artikelbild mit an."); 
                return; 
            }

            if(string.IsNullOrWhiteSpace(tbName.Text)){ await this.ShowMessageAsync("Fehler", "Geben Sie einen gültigen Namen ein."); return; }
            foreach (Article existingArticle in Cache.Articles)
            {
                // The input is trimmed before the comparison, which is exact and case-sensitive,
                // so "Rose" and "rose" count as different names.
                if (existingArticle.Get_Name().Equals(tbName.Text.Trim())) { await this.ShowMessageAsync("Fehler", "Dieser Artikelname wird bereits verwendet."); return; }
            }

            if (selectedWaregroup == null) { await this.ShowMessageAsync("Fehler", "Bitte geben Sie eine Warengruppe an."); return; }
            // Double.TryParse uses the current culture, so the decimal separator the user must
            // type follows the system settings.
            if(string.IsNullOrWhiteSpace(tbSize.Text) || !Double.TryParse(tbSize.Text, out double size)) { 
                await this.ShowMessageAsync("Fehler", "Bitte geben Sie eine gültige Größe ein."); 
                return;
            }

            if(string.IsNullOrWhiteSpace(tbWeight.Text) || !Double.TryParse(tbWeight.Text, out double weight)) { 
                await this.ShowMessageAsync("Fehler", "Bitte geben Sie ein gültiges Gewicht ein."); 
                return;
            }

            if (string.IsNullOrWhiteSpace(tbPrice.Text) || !Double.TryParse(tbPrice.Text, out double price)) { 
                await this.ShowMessageAsync("Fehler", "Bitte geben Sie einen gültigen Preis ein."); 
                return;
            }

            int newID = await api_Connector.Insert_NewArticle(tbName.Text, selectedWaregroup.Get_ID(), size, price, weight);

            // Keeps everything after the last dot, so "C:\pics\rose.png" gives ".png"; a path with
            // no dot yields the whole path after the added dot.
            string shopInternalFileExtension = "." + imagePath[(imagePath.LastIndexOf('.') + 1)..];
            // Rounds the size to an integer: ID 42, waregroup 3 and size 12.6 give "42-3-13.png".
            string newShopInternalFileName = newID + "-" + selectedWaregroup.Get_ID() + "-" + Convert.ToInt32(size) + shopInternalFileExtension;
            sftp_Connector.UploadFile(imagePath, "/images/" + newShopInternalFileName);

            // Reloads both Cache lists so that the main window's refresh sees the new article and
            // the updated waregroup data.
            Cache.Waregroups = await api_Connector.GetWaregroups();
            Cache.Articles = await api_Connector.Get_Articles();

            this.Close();
        }

        private void CbWaregroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index maps into Cache.Waregroups, so the combo's items must be in the same order
            // as that list.
            selectedWaregroup = Cache.Waregroups[cbWaregroup.SelectedIndex];
        }

        private void BtnOpenMedia_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.FileName = "image";
            dialog.DefaultExt = "*.png;*.jpg;*.svg;*.tif;";
            dialog.Filter = "Images (*.png, *.jpg, *.svg, *.tif)|*.png;*.jpg;*.svg;*.tif";


            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                imageReview.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(dialog.FileName));
                imagePath = dialog.FileName;

                // Keeps only the part after the last backslash, so "C:\pics\rose.png" shows as
                // "rose.png".
                string originalFileName = dialog.FileName[(dialog.FileName.LastIndexOf('\\') + 1)..];

                lblFileName.Content = originalFileName;
                filenames.Add(originalFileName);
            }
        }
    }
}
