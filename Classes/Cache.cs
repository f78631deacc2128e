/*
 * Keeps the loaded waregroups, articles and article image file names in static lists, and
 * refreshes the image names from the SFTP server. Update_ArticleImages empties the list first. If
 * the server listing comes back null, the list stays empty. When the listing holds no usable file,
 * the single name default_image.png is added instead.
 */
using System.IO;
using System.Windows;

namespace GardaNia.Classes
{
    /// <summary>
    /// Process-wide static lists shared by all windows; empty until the main window loads
    /// successfully.
    /// </summary>
    internal class Cache
    {
        /// <summary>
        /// Resolved against the application's base directory, not the current working directory.
        /// </summary>
        public readonly static string CacheDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cache");
        public static List<Waregroup> Waregroups { get; set; } = new();
        public static List<Article> Articles { get; set; } = new();
        public static List<string> ArticleImages { get; set; } = new();
        public static string ArticleImages_BaseURL => _articleImages_BaseURL;

        public static void Update_ArticleImages()
        {
            try
            {
                Connectors.SFTP_Connector sftp_Connector = new Connectors.SFTP_Connector();
                ArticleImages.Clear();

                List<Renci.SshNet.Sftp.SftpFile> images = sftp_Connector.Get_ArticleImages();

                if (images == null) { return; }

                for (int i = 0; i < images.Count; i++)
                {
                    // Directory entries and other special entries are skipped; only regular files
                    // and symbolic links count as images.
                    if (images[i].IsRegularFile || images[i].IsSymbolicLink)
                    {
                        // A name containing "thumb" anywhere is dropped, so "5_1_thumb.png" is
                        // skipped while "5_1.png" is kept.
                        if (!images[i].Name.Contains("thumb"))
                        {
                            Log.Write(Log.MessageType.Info, "Found image '" + images[i].Name + "'.");
                            ArticleImages.Add(images[i].Name);
                        }
                    }
                }

                if (ArticleImages.Count == 0) { ArticleImages.Add("default_image.png"); }
            }
            catch (Exception ex)
            {
                Log.Write(Log.MessageType.Error, ex.ToString());
            }
        }

        private static string _articleImages_BaseURL;
    }
}
