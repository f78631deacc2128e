/*
 * Runs the window for creating an article. The add button checks the form, sends the new article
 * to the API, then uploads the chosen back and front images to the SFTP server under names built
 * from the returned article ID. The two browse buttons fill the image path boxes from a PNG file
 * dialog, and the price box keeps at most two digits after a dot while the user types. A failed
 * upload does not undo the article; the user is told and the window still closes.
 */
using MahApps.Metro.Controls;
using System.Windows;
using GardaNia.Connectors;
using GardaNia.Classes;
using System.Windows.Controls;
using System.Globalization;

namespace GardaNia.Frontend
{
    /// <summary>
    /// Interaction logic for AddArticle.xaml
    /// </summary>
    public partial class AddArticle : MetroWindow
    {
        public AddArticle()
        {
            Log.Write(Log.MessageType.Info, "Opening add new article window.");
            InitializeComponent();
        }

        private async void btn_AddArticle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                API_Connector api_connector = new API_Connector();

                // The checks run in order and stop at the first failure. Name and size each need
                // at least four characters, so a size of "120" is rejected while "1200" passes;
                // weight and price only need to be non-empty.
                if (txb_articleName.Text.Length < 4)
                {
                    MainWindow.Dialog_Notification("Bitte gebe einen gültigen Artikel-Namen an", "Zu wenige Zeichen sind vorhanden");
                    return;
                }

                if (txb_articleSize.Text.Length < 4)
                {
                    MainWindow.Dialog_Notification("Bitte gebe eine gültige Größe an", "Zu wenige Zeichen sind vorhanden");
                    return;
                }

                if (txb_articleWeight.Text.Length == 0)
                {
                    MainWindow.Dialog_Notification("Bitte gebe ein Gewicht an", "Zu wenige Zeichen sind vorhanden");
                    return;
                }

                if (txb_articlePrice.Text.Length == 0)
                {
                    MainWindow.Dialog_Notification("Bitte gebe einen Preis an", "Zu wenige Zeichen sind vorhanden");
                    return;
                }

                // SelectedIndex -1 means nothing is chosen. The index is then used directly on
                // Cache.Waregroups, so the combo's items must be in the same order as that list.
                if (cmb_waregroups.SelectedIndex == -1)
                {
                    MainWindow.Dialog_Notification("Bitte wähle eine Warengruppe aus", "-----------------------------------------------");
                    return;
                }

                Log.Write(Log.MessageType.Info, "Adding new article to database.");
                // Commas in the price become dots and it is parsed with the invariant culture, so
                // "12,50" and "12.50" both give 12.5. Size and weight are parsed with the current
                // culture, and text that does not parse throws into the catch below. articleID is
                // 0 when the API call failed.
                int articleID = await api_connector.Insert_NewArticle(txb_articleName.Text, Cache.Waregroups[cmb_waregroups.SelectedIndex].Get_ID(), Convert.ToDouble(txb_articleSize.Text), Convert.ToDouble(txb_articlePrice.Text.Replace(",", "."), CultureInfo.InvariantCulture), Convert.ToDouble(txb_articleWeight.Text));

                // The back image is uploaded as "{articleID}_1.png" and the front as
                // "{articleID}_2.png", so ID 42 gives "42_1.png" and "42_2.png".
                if (txb_ImgPathBack.Text.Length > 0)
                {
                    Log.Write(Log.MessageType.Info, "Image_1: Uploading...");
                    SFTP_Connector sftp_connector = new SFTP_Connector();
                    if (!sftp_connector.UploadFile(txb_ImgPathBack.Text, articleID + "_1.png"))
                        MainWindow.Dialog_Notification("Das Bild der Rückseite konnte nicht hochgeladen werden", "Der Artikel wurde ohne dieses Bild angelegt");
                }

                if (txb_ImgPathFront.Text.Length > 0)
                {
                    Log.Write(Log.MessageType.Info, "Image_2: Uploading...");
                    SFTP_Connector sftp_connector = new SFTP_Connector();
                    if (!sftp_connector.UploadFile(txb_ImgPathFront.Text, articleID + "_2.png"))
                        MainWindow.Dialog_Notification("Das Bild der Vorderseite konnte nicht hochgeladen werden", "Der Artikel wurde ohne dieses Bild angelegt");
                }

                // Reached even after a failed upload, since those failures only show a
                // notification.
                this.Close();
            }
            catch (Exception ex)
            {
                // Parsing and indexing errors land here, and the window stays open so the user can
                // correct the input.
                Log.Write(Log.MessageType.Error, ex.ToString());
                MainWindow.Dialog_Notification("Der Artikel konnte nicht angelegt werden", ex.Message);
            }
        }

        /// <summary>
        /// A cancelled dialog leaves the path box unchanged, and the filter offers only .png files.
        /// </summary>
        private void btn_OpenFileDialogBack_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog OFD = new System.Windows.Forms.OpenFileDialog();
            OFD.DefaultExt = ".png";
            OFD.Filter = "PNG Files (*.png)|*.png";
            System.Windows.Forms.DialogResult dialogResult = OFD.ShowDialog();

            if (dialogResult == System.Windows.Forms.DialogResult.OK)
                txb_ImgPathBack.Text = OFD.FileName;
        }

        /// <summary>
        /// Cuts the text to two digits after the first dot. In "12.345" the dot sits at index 2 and
        /// the length 6 exceeds 5, so the text becomes "12.34". A comma is not checked here, so
        /// "12,345" stays as typed.
        /// </summary>
        private void txb_articlePrice_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txb_articlePrice.Text.Length >= 2)
            {
                int index = txb_articlePrice.Text.IndexOf('.');
                if (index >= 0 && txb_articlePrice.Text.Length > index + 3)
                {
                    txb_articlePrice.Text = txb_articlePrice.Text.Substring(0, index + 3);
                    // Assigning Text moves the caret to the start, so it is put back at the end.
                    // The assignment raises this handler again, which then finds nothing left to
                    // cut.
                    txb_articlePrice.CaretIndex = txb_articlePrice.Text.Length;
                }
            }
        }

        private void btn_OpenFileDialogFront_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog OFD = new System.Windows.Forms.OpenFileDialog();
            OFD.DefaultExt = ".png";
            OFD.Filter = "PNG Files (*.png)|*.png";
            System.Windows.Forms.DialogResult dialogResult = OFD.ShowDialog();

            if (dialogResult == System.Windows.Forms.DialogResult.OK)
                txb_ImgPathFront.Text = OFD.FileName;
        }
    }
}
