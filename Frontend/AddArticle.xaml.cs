/*
 * Provides one window that adds, edits or deletes an article, chosen by the opening mode passed to
 * the constructor. The constructor fills the product-group lists from Cache.Waregroups and, for
 * edit and delete, copies the given article into the form. The two image buttons store each chosen
 * file path in the image control's Tag. The save handler reads those Tags and the text fields and
 * then uses API_Connector for the article record and SFTP_Connector for the image files under
 * images/articles/. Front and back images are stored remotely as "<articleID>_1.<ext>" and
 * "<articleID>_2.<ext>".
 */
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Renci.SshNet.Sftp;
using GardaNia.Classes;
using GardaNia.Connectors;

namespace GardaNia.Frontend
{
    /// <summary>
    /// Interaktionslogik für AddArticle.xaml
    /// </summary>
    public partial class AddArticle : MetroWindow
    {
        /// <summary>
        /// Fixed at construction; it selects both the form setup in the constructor and the branch
        /// taken in Btn_save_Click.
        /// </summary>
        private readonly DialogOpeningMode _openMode;

        /// <summary>
        /// The article being edited or deleted; its ID names the remote image files and the API
        /// record.
        /// </summary>
        private readonly Article _article;

        public AddArticle(DialogOpeningMode openingMode, Article articleData)
        {
            InitializeComponent();
            _openMode = openingMode;
            _article = articleData;
            // This must run before LoadArticleDataToForm, which selects the article's product
            // group by matching names among the items already in cbx_waregroup.
            LoadWaregroups();

            switch (openingMode)
            {
                case DialogOpeningMode.add:
                    Title = "Neuen Artikel hinzufügen";
                    break;
                case DialogOpeningMode.edit:
                    Title = "Artikel bearbeiten";
                    LoadArticleDataToForm();
                    break;
                // Delete mode shows the article read-only: every input is disabled, and the save
                // button triggers the deletion branch.
                case DialogOpeningMode.delete:
                    Title = "Artikel löschen";
                    LoadArticleDataToForm();
                    btn_save.Content = "Löschen";
                    tbx_name.IsEnabled = false;
                    tbx_price.IsEnabled = false;
                    tbx_size.IsEnabled = false;
                    tbx_weight.IsEnabled = false;
                    btn_select_image_front.IsEnabled = false;
                    btn_select_image_back.IsEnabled = false;
                    cbx_waregroup.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Lädt alle Warengruppen in die Combobox
        /// </summary>
        private void LoadWaregroups()
        {
            // Each group name goes into three combo boxes, but the save and load logic here reads
            // only cbx_waregroup.
            foreach (Waregroup waregroup in Cache.Waregroups)
            {
                cbx_waregroup.Items.Add(waregroup.GetName());
                cbWaregroup.Items.Add(waregroup.GetName());
                cmb_waregroups.Items.Add(waregroup.GetName());
            }
        }

        /// <summary>
        /// Lädt die Artikeldaten in die Felder
        /// </summary>
        private void LoadArticleDataToForm()
        {
            tbx_name.Text = _article.Name;
            tbx_size.Text = _article.Size.ToString();
            tbx_weight.Text = _article.Weight.ToString();
            tbx_price.Text = _article.Price.ToString();

            // Maps the article's group ID to a name and then selects the combo item with that
            // name. If no cached group has the ID, nothing is selected, and saving in edit mode
            // then reports missing data.
            foreach (Waregroup waregroup in Cache.Waregroups)
            {
                if (waregroup.Get_ID() == _article.Get_WaregroupID())
                {
                    foreach (object item in cbx_waregroup.Items)
                    {
                        if (waregroup.GetName() == item.ToString())
                        {
                            cbx_waregroup.SelectedItem = item;
                            break;
                        }
                    }
                }
            }

            string frontPath = _article.LocalImagePathFront;
            string backPath = _article.LocalImagePathBack;
            // An empty path means the article has no local image. Only Source is set here, not
            // Tag, so in edit mode an image counts as replaced only after the user picks a new
            // file.
            if (frontPath != "")
            {
                BitmapImage bmi = new BitmapImage();
                bmi.BeginInit();
                // Uri needs an absolute path here; a relative one throws UriFormatException.
                bmi.UriSource = new Uri(frontPath);
                bmi.EndInit();
                img_front.Source = bmi;
            }
            if (backPath != "")
            {
                BitmapImage bmi = new BitmapImage();
                bmi.BeginInit();
                bmi.UriSource = new Uri(backPath);
                bmi.EndInit();
                img_back.Source = bmi;
            }
        }

        private void Btn_select_image_front_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog()
            {
                Multiselect = false,
            };
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel
            // (false) and null as no selection.
            if (ofd.ShowDialog() == true)
            {
                BitmapImage bmi = new BitmapImage();
                bmi.BeginInit();
                bmi.UriSource = new Uri(ofd.FileName);
                bmi.EndInit();
                img_front.Source = bmi;
                // The Tag holds the source path that Btn_save_Click later thumbnails and uploads;
                // a null Tag means no new front image.
                img_front.Tag = ofd.FileName;
            }
        }

        private void Btn_select_image_back_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog()
            {
                Multiselect = false,
            };
            if (ofd.ShowDialog() == true)
            {
                BitmapImage bmi = new BitmapImage();
                bmi.BeginInit();
                bmi.UriSource = new Uri(ofd.FileName);
                bmi.EndInit();
                img_back.Source = bmi;
                // Same as the front image: the Tag carries the chosen path, and null means the
                // back image stays unchanged.
                img_back.Tag = ofd.FileName;
            }
        }

        /// <summary>
        /// Async void because it is an event handler. Exceptions from the API, SFTP or NetVips
        /// calls are not caught here.
        /// </summary>
        private async void Btn_save_Click(object sender, RoutedEventArgs e)
        {
            API_Connector api = new API_Connector();
            SFTP_Connector connector = new SFTP_Connector();

            if (_openMode == DialogOpeningMode.add)
            {
                // Short-circuit order matters: each TryParse only assigns its out variable when
                // the earlier checks have passed, and the branch needs all three numbers.
                if (tbx_name.Text != "" && double.TryParse(tbx_price.Text, out double price) && double.TryParse(tbx_size.Text, out double size) && double.TryParse(tbx_weight.Text, out double weight) && cbx_waregroup.SelectedIndex != -1 && img_front.Tag != null && img_back.Tag != null)
                {
                    // Warengruppen ID ermitteln
                    int wgID = 0;
                    // The ID is found by name. If two groups share a name, the last one wins; if
                    // none matches, wgID stays 0.
                    foreach(Waregroup wg in Cache.Waregroups)
                    {
                        if(wg.GetName() == cbx_waregroup.SelectedValue.ToString())
                        {
                            wgID = wg.Get_ID();
                        }
                    }

                    // The record is inserted first so that its returned ID can name the uploaded
                    // image files.
                    int insertedID = await api.Insert_NewArticle(tbx_name.Text, wgID, size, price, weight);

                    // Both Tags are checked above, so add mode needs a front and a back photo.
                    // The last dot segment is the extension, e.g. "mug.front.PNG"
                    // gives "PNG", and with insertedID 42 the front is uploaded as "42_1.PNG".
                    string[] parts_front = img_front.Tag.ToString().Split(".");
                    string[] parts_back = img_back.Tag.ToString().Split(".");

                    // Generating Thumbnail
                    string CacheDir = "Cache/";
                    if (!System.IO.Directory.Exists(CacheDir)) System.IO.Directory.CreateDirectory(CacheDir);
                    // Writes a thumbnail at most 500 pixels wide to a fixed cache file. A later
                    // save overwrites the same file.
                    NetVips.Image.Thumbnail(img_front.Tag.ToString(), 500).WriteToFile(CacheDir + "out_front.jpg");
                    NetVips.Image.Thumbnail(img_back.Tag.ToString(), 500).WriteToFile(CacheDir + "out_back.jpg");

                    // Vorderseite
                    connector.UploadFile(CacheDir + "out_front.jpg", "images/articles/" + insertedID.ToString() + "_1." + parts_front[(parts_front.Length - 1)]);
                    // Rückseite
                    connector.UploadFile(CacheDir + "out_back.jpg", "images/articles/" + insertedID.ToString() + "_2." + parts_back[(parts_back.Length - 1)]);

                    // Möchte der Benutzer einen weiteren Artikel erstellen?
                    MetroDialogSettings settings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "Ja",
                        NegativeButtonText = "Nein"
                    };
                    MessageDialogResult result = await DialogManager.ShowMessageAsync(this, "Artikel erstellt", "Willst du noch einen Artikel erstellen?", MessageDialogStyle.AffirmativeAndNegative, settings);

                    // On "Ja" only the text and image fields are cleared; the selected product
                    // group stays, so the next article reuses it.
                    if (result == MessageDialogResult.Affirmative)
                    {
                        tbx_name.Text = "";
                        tbx_price.Text = "";
                        tbx_size.Text = "";
                        tbx_weight.Text = "";
                        img_front.Source = null;
                        img_front.Tag = null;
                        img_back.Source = null;
                        img_back.Tag = null;
                    }
                    else
                    {
                        Close();
                    }
                }
                else
                {
                    await DialogManager.ShowMessageAsync(this, "Es ist ein Fehler aufgetreten", "Es fehlen Daten");
                }
            }
            else if (_openMode == DialogOpeningMode.edit)
            {
                // Unlike add mode, images are optional here; a side without a Tag keeps its
                // current remote file.
                if (tbx_name.Text != "" && double.TryParse(tbx_price.Text, out double price) && double.TryParse(tbx_size.Text, out double size) && double.TryParse(tbx_weight.Text, out double weight) && cbx_waregroup.SelectedIndex != -1)
                {
                    // Warengruppen ID ermitteln
                    int wgID = 0;
                    foreach (Waregroup wg in Cache.Waregroups)
                    {
                        if (wg.GetName() == cbx_waregroup.SelectedValue.ToString())
                        {
                            wgID = wg.Get_ID();
                        }
                    }

                    // The argument order here is size, weight, price, unlike Insert_NewArticle
                    // above.
                    bool successArticle = api.Update_Article(_article.Get_ID(), tbx_name.Text, wgID, size, weight, price);
                    bool successImageFront = false;
                    bool successImageBack = false;

                    // The remote listing is fetched once and used for both sides; a null result is
                    // treated as an empty list.
                    List<SftpFile> files = connector.Get_ArticleImages() ?? new();
                    string imageBasePath = "images/articles/";
                    
                    // Vorderseite
                    if (img_front.Tag != null)
                    {
                        // Alte Bilder löschen

                        foreach (SftpFile file in files)
                        {
                            // The prefix "<ID>_1" removes the old front image whatever its
                            // extension. For ID 4 it matches "4_1.png" but not "14_1.png", because
                            // StartsWith checks from the start of the name.
                            if (file.Name.StartsWith(_article.Get_ID().ToString() + "_1"))
                                connector.DeleteFile("images/articles/" + file.Name);
                        }

                        // Bild hochladen
                        string CacheDir = "Cache/";
                        if (!System.IO.Directory.Exists(CacheDir)) System.IO.Directory.CreateDirectory(CacheDir);
                        NetVips.Image.Thumbnail(img_front.Tag.ToString(), 500).WriteToFile(CacheDir + "out_front.jpg");

                        // Vorderseite
                        string[] parts_front = img_front.Tag.ToString().Split(".");
                        successImageFront = connector.UploadFile(CacheDir + "out_front.jpg", imageBasePath + _article.Get_ID().ToString() + "_1." + parts_front[(parts_front.Length - 1)]);

                        // Cache löschen
                        System.IO.File.Delete(CacheDir + "out_front.jpg");
                    }
                    else
                    {
                        // A side the user did not change counts as successful, so only the updates
                        // actually tried can fail the save.
                        successImageFront = true;
                    }

                    // Rückseite
                    if (img_back.Tag != null)
                    {
                        // Alte Bilder löschen

                        foreach (SftpFile file in files)
                        {
                            // Same deletion as for the front, with the "_2" suffix for the back
                            // image.
                            if (file.Name.StartsWith(_article.Get_ID().ToString() + "_2"))
                                connector.DeleteFile("images/articles/" + file.Name);
                        }

                        // Bild hochladen
                        string CacheDir = "Cache/";
                        if (!System.IO.Directory.Exists(CacheDir)) System.IO.Directory.CreateDirectory(CacheDir);
                        NetVips.Image.Thumbnail(img_back.Tag.ToString(), 500).WriteToFile(CacheDir + "out_back.jpg");                        

                        // Rückseite
                        string[] parts_back = img_back.Tag.ToString().Split(".");
                        successImageBack = connector.UploadFile(CacheDir + "out_back.jpg", imageBasePath + _article.Get_ID().ToString() + "_2." + parts_back[(parts_back.Length - 1)]);

                        // Cache löschen
                        System.IO.File.Delete(CacheDir + "out_back.jpg");
                    }
                    else
                    {
                        successImageBack = true;
                    }

                    // The window closes only if the record update and both image steps succeeded;
                    // otherwise it stays open with the user's input.
                    if(successArticle == true && successImageFront == true && successImageBack == true)
                    {
                        await DialogManager.ShowMessageAsync(this, "Erfolg", "Der Artikel wurde erfolgreich bearbeitet!");
                        Close();
                    }
                    else
                    {
                        await DialogManager.ShowMessageAsync(this, "Fehler", "Der Artikel konnten nicht bearbeitet werden!");
                    }
                }
                else
                {
                    await DialogManager.ShowMessageAsync(this, "Es ist ein Fehler aufgetreten", "Es fehlen Daten");
                }
            }
            else if (_openMode == DialogOpeningMode.delete)
            {
                List<SftpFile> files = connector.Get_ArticleImages() ?? new();
                foreach (SftpFile file in files)
                {
                    // The prefix "<ID>_" removes both images of this article. For ID 4 it matches
                    // "4_1.jpg" and "4_2.png" but not "42_1.jpg".
                    if(file.Name.StartsWith(_article.Get_ID().ToString() + "_"))
                        connector.DeleteFile("images/articles/" + file.Name);
                }
                // The images are removed before the record, and the window then closes without
                // showing any confirmation.
                api.Delete_Article(_article.Get_ID());

                Close();
            }
        }

        /// <summary>
        /// Closes without saving; nothing has been sent to the API or the server at this point.
        /// </summary>
        private void btn_abort_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
