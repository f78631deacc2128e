/*
 * Main window that shows waregroups in a grid and articles in a tree. Both are loaded from the API
 * connector at startup and copied into the shared Cache that AddArticle reads. The article buttons
 * open AddArticle in add, edit or delete mode; edit and delete first download the selected
 * article's images into Cache.CacheDirectory. The waregroup buttons add, rename or delete through
 * the API after checking names against the grid rows. These actions end by calling
 * RefreshGUI_Waregroup. The text filters narrow articles into filteredArticles and rebuild the
 * tree from that list.
 */
using GardaNia.Connectors;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using GardaNia.Frontend;
using System;
using System.IO;
using System.Windows;
using GardaNia.Classes;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace GardaNia
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        API_Connector api_Connector = new();
        SFTP_Connector sftp_Connector = new();

        /// <summary>
        /// articles holds the full loaded list; filteredArticles is the subset currently drawn in
        /// the tree, and the filter handlers rebuild it from articles.
        /// </summary>
        List<Waregroup> waregroups = new();
        List<Article> articles = new();
        List<Article> filteredArticles = new();

        public MainWindow()
        {
            InitializeComponent();
            try
            {
                // Run off the UI thread: blocking it on a task that resumes on it would deadlock.
                waregroups = Task.Run(() => api_Connector.GetWaregroups()).GetAwaiter().GetResult();
                articles = Task.Run(() => api_Connector.Get_Articles()).GetAwaiter().GetResult();
            }
            catch(Exception e)
            {
                // A failed load is shown as red text in the status bar instead of letting the
                // exception end window construction.
                spStatusbar.Children.Add(new TextBlock
                {
                    Text = e.Message,
                    Foreground = System.Windows.Media.Brushes.Red,
                    VerticalAlignment = VerticalAlignment.Center
                });
                // Returning here leaves Cache empty until a later load fills it.
                return;
            }
            
            // With no waregroup list, the grid and the tree stay empty and Cache is not filled.
            if (waregroups == null)
            {
                spStatusbar.Children.Add(new TextBlock
                {
                    Text = "Keine Warengruppen in der Datenbank vorhanden.",
                    Foreground = System.Windows.Media.Brushes.Red,
                    VerticalAlignment = VerticalAlignment.Center
                });
                return;
            }

            dgWaregroups.ItemsSource = waregroups;

            // The tree starts unfiltered with every loaded article.
            filteredArticles.AddRange(articles);
            AddArticlesToTree(filteredArticles);

            Cache.Waregroups = waregroups;
            Cache.Articles = articles;
        }

        private void BtnAddArticle_Click(object sender, RoutedEventArgs e)
        {
            // Add mode passes no article. ShowDialog blocks until the window closes, so the
            // refresh sees the Cache state it left behind; the returned task is discarded because
            // this handler is not async.
            new AddArticle(DialogOpeningMode.add, null).ShowDialog();
            _ = RefreshGUI_Waregroup();
        }

        private void BtnDeleteArticle_Click(object sender, RoutedEventArgs e)
        {
            OpenArticleDialog(DialogOpeningMode.delete);
        }

        private void BtnEditArticle_Click(object sender, RoutedEventArgs e)
        {
            OpenArticleDialog(DialogOpeningMode.edit);
        }

        /// <summary>
        /// Opens AddArticle for the article selected in the tree, with its photos downloaded from
        /// the server into Cache.CacheDirectory; with no article selected nothing happens.
        /// </summary>
        private async void OpenArticleDialog(DialogOpeningMode mode)
        {
            // Selecting an article's details row selects its StackPanel, and the panel's Parent
            // leads back to the TreeViewItem. The "not on offer" placeholder rows carry no Article
            // in Tag and end the method here.
            object selected = tvArticles.SelectedItem is StackPanel details ? details.Parent : tvArticles.SelectedItem;
            if ((selected as TreeViewItem)?.Tag is not Article article)
                return;

            // Clearing both paths first means a path from an earlier opening cannot stay set when
            // the server has no image for that side.
            article.Set_LocalImagePathFront("");
            article.Set_LocalImagePathBack("");
            Directory.CreateDirectory(Cache.CacheDirectory);
            Cache.Update_ArticleImages();
            // Image names start with "<id>_", so for article 7 the prefix "7_" matches "7_1.png"
            // but not "17_1.png". "_1." is the front image and "_2." the back; other suffixes are
            // downloaded but not assigned.
            foreach (string image in Cache.ArticleImages.FindAll(image => image.StartsWith(article.Get_ID() + "_")))
            {
                string localPath = Path.Combine(Cache.CacheDirectory, image);
                sftp_Connector.DownloadFile("images/articles/" + image, localPath);
                if (image.StartsWith(article.Get_ID() + "_1."))
                    article.Set_LocalImagePathFront(localPath);
                else if (image.StartsWith(article.Get_ID() + "_2."))
                    article.Set_LocalImagePathBack(localPath);
            }

            new AddArticle(mode, article).ShowDialog();
            await RefreshGUI_Waregroup();
        }

        private void BtnClearArticleFilter_Click(object sender, RoutedEventArgs e)
        {
            WaregroupName.Clear();
            ArticleName.Clear();
            filteredArticles.Clear();
            filteredArticles.AddRange(articles);
            AddArticlesToTree(filteredArticles);
        }

        private void FilterArticles(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // With both boxes empty, only Delete or Backspace does anything, and it restores the
            // full list through the clear handler.
            if (WaregroupName.Text == "" && ArticleName.Text == "" && e.Key != System.Windows.Input.Key.Delete && e.Key != System.Windows.Input.Key.Back)
                return;
            else if (WaregroupName.Text == "" && ArticleName.Text == "" && (e.Key == System.Windows.Input.Key.Delete || e.Key == System.Windows.Input.Key.Back))
            {
                BtnClearArticleFilter_Click(this, new RoutedEventArgs());
                return;
            }

            // Both filters apply together as case-insensitive substring tests; an empty box
            // matches everything because Contains("") is true. For example, "ros" matches "Rose".
            filteredArticles = articles.FindAll(article => article.Get_Name().ToLower().Contains(ArticleName.Text.ToLower()));

            filteredArticles = filteredArticles.FindAll(article => article.WaregroupName.ToLower().Contains(WaregroupName.Text.ToLower()));


            AddArticlesToTree(filteredArticles);
        }

        private async void BtnAddWaregroup_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(tbxNewWaregroup.Text))
            {
                await this.ShowMessageAsync("Fehler", "Bitte geben Sie einen gültigen Namen für die neue Warengruppe ein.");
                return;
            }
            // The name check is case-insensitive against every grid row, but unlike the edit
            // handler it does not trim the input.
            for (int i = 0; i < dgWaregroups.Items.Count; i++)
            {
                Waregroup existingWaregroup = (Waregroup)dgWaregroups.Items.GetItemAt(i);
                if (existingWaregroup.GetName().ToLower().Equals(tbxNewWaregroup.Text.ToLower()))
                {
                    await this.ShowMessageAsync("Fehler", "Die neue Warengruppe existiert bereits.");
                    return;
                }
            }

            api_Connector.Insert_Waregroup(tbxNewWaregroup.Text);
            tbxNewWaregroup.Clear();

            await RefreshGUI_Waregroup();
        }

        private async void BtnDeleteWaregroup_Click(object sender, RoutedEventArgs e)
        {
            if (dgWaregroups.SelectedItem == null)
                return;

            Waregroup selectedWaregroup = (Waregroup) dgWaregroups.SelectedItem;
            // Groups with a non-zero articleCount are refused, so that articles are not left
            // without a group.
            if(selectedWaregroup.articleCount > 0) { await this.ShowMessageAsync("Achtung", "Diese Warengruppe enthält Artikel, sie können nicht gelöscht werden."); return;}

            api_Connector.Delete_Waregroup(selectedWaregroup.Get_ID());

            // The deleted row was the selection, so the buttons tied to it are hidden.
            spWaregroupButtons.Visibility = Visibility.Hidden;

            await RefreshGUI_Waregroup();
        }

        private async void BtnEditWaregroup_Click(object sender, RoutedEventArgs e)
        {
            if(string.IsNullOrWhiteSpace(tbxEditWaregroup.Text)) { await this.ShowMessageAsync("Fehler", "Bitte geben Sie einen gültigen Namen für diese Warengruppe ein."); return;}
            foreach (Waregroup existingWaregroup in dgWaregroups.Items)
            {
                // The selected group's own row is included, so renaming a group to its current
                // name in any letter case is rejected.
                if (existingWaregroup.GetName().ToLower().Equals(tbxEditWaregroup.Text.Trim().ToLower())) { await this.ShowMessageAsync("Ungültiger Name", "Die neue Warengruppe existiert bereits mit diesem Name."); return;}
            }

            // Assumes a selected row; the buttons are shown only while one is.
            Waregroup selectedWaregroup = (Waregroup)dgWaregroups.SelectedItem;
            api_Connector.Edit_Waregroup(selectedWaregroup.Get_ID(), tbxEditWaregroup.Text.Trim());

            await RefreshGUI_Waregroup();

            tbxEditWaregroup.Clear();
        }

        private void DgWaregroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The edit and delete waregroup buttons are visible only while a grid row is selected.
            spWaregroupButtons.Visibility = dgWaregroups.SelectedItem != null ? Visibility.Visible : Visibility.Hidden;
        }

        // Functions
        private void AddArticlesToTree(List<Article> articleItems)
        {
            // The tree is rebuilt from scratch on each call, sorted by article name.
            tvArticles.Items.Clear();
            TreeViewItem articleItem;
            StackPanel articleStackPanel;
            IOrderedEnumerable<Article> sortedArticles = articleItems.OrderBy(article => article.Get_Name());

            foreach (Article article in sortedArticles)
            {
                articleItem = new() { Header = article.Get_Name(), Tag = article, Foreground = Brushes.Snow, VerticalContentAlignment = VerticalAlignment.Center };
                // Out-of-stock articles are disabled and get a disabled placeholder child instead
                // of the details panel.
                if (article.Get_Stock() == 0)
                {
                    articleItem.IsEnabled = false;

                    TreeViewItem disabledItem = new() { Header = "Zurzeit nicht im Angebot", IsEnabled = false, Foreground = Brushes.Snow, VerticalContentAlignment = VerticalAlignment.Center };
                    articleItem.Items.Add(disabledItem);
                    tvArticles.Items.Add(articleItem);
                    continue;
                }

                // Size, weight and price sit in one StackPanel, the article's single child.
                // OpenArticleDialog maps a selection of this panel back to the article.
                articleStackPanel = new();

                TextBlock textBlockSize = new TextBlock { Text = "Größe: " + article.Get_Size() + "mm", Foreground = Brushes.Snow };
                articleStackPanel.Children.Add(textBlockSize);

                TextBlock textBlockWeight = new TextBlock { Text = "Gewicht: " + article.Get_Weight() + "g", Foreground = Brushes.Snow };
                articleStackPanel.Children.Add(textBlockWeight);

                TextBlock textBlockPrice = new TextBlock { Text = "Preis: " + article.Price + "€", Foreground = Brushes.Snow };
                articleStackPanel.Children.Add(textBlockPrice);
                articleItem.Items.Add(articleStackPanel);

                tvArticles.Items.Add(articleItem);
            }
        }
    }
}
