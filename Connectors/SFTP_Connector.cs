/*
 * Handles image files on the SFTP server: listing the article image folder, downloading a file to
 * disk, uploading a local file and deleting a remote one. Each method reads the host, port, root
 * directory and account nodes from config.xml beside the executable. It then opens a new
 * password-authenticated connection, which is disposed when its single operation ends. Remote
 * paths given by callers are relative to the configured root directory. Errors are logged and
 * turned into null, false or a plain return instead of exceptions.
 */
using Renci.SshNet.Sftp;
using Renci.SshNet;
using System.IO;
using System.Windows;
using System.Xml;

namespace GardaNia.Connectors
{
    internal class SFTP_Connector
    {
        /// <summary>
        /// Returns every entry of "{root_dir}/images/articles", including non-file entries, which
        /// Cache.Update_ArticleImages filters out. Returns null when config.xml is missing or
        /// anything throws.
        /// </summary>
        public List<SftpFile> Get_ArticleImages()
        {
            try
            {
                Log.Write(Log.MessageType.Info, "Loading image URLs...");
                string ip, port, root_dir, username, password;
                XmlDocument xmlDocument = new XmlDocument();
                string appDirectoryPath = AppDomain.CurrentDomain.BaseDirectory;
                // Without config.xml the user is told, shutdown is requested and null is returned.
                if (!File.Exists(Path.Combine(appDirectoryPath, "config.xml")))
                {
                    Log.Write(Log.MessageType.Error, $"Missing 'config.xml' in '{appDirectoryPath}'.");
                    MessageBox.Show($"Missing 'config.xml' in '{appDirectoryPath}'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error);
                    Application.Current.Shutdown(0);
                    return null;
                }

                xmlDocument.Load(Path.Combine(appDirectoryPath, "config.xml"));
                XmlElement root = xmlDocument.DocumentElement;

                // Each of the five SFTP nodes must exist and hold text. A failing check shows a
                // message box and requests shutdown.
                if (root.SelectSingleNode("sftp/host/ip") == null) { MessageBox.Show("SFTP IP was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/host/ip").InnerText.Length == 0) { MessageBox.Show("SFTP IP was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/host/port") == null) { MessageBox.Show("SFTP Port was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/host/port").InnerText.Length == 0) { MessageBox.Show("SFTP Port was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/host/root_dir") == null) { MessageBox.Show("SFTP root-directory was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/host/root_dir").InnerText.Length == 0) { MessageBox.Show("SFTP root-directory was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/account/username") == null) { MessageBox.Show("SFTP Username was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/account/username").InnerText.Length == 0) { MessageBox.Show("SFTP Username was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/account/password") == null) { MessageBox.Show("SFTP Password was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/account/password").InnerText.Length == 0) { MessageBox.Show("SFTP Password was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }

                ip = root.SelectSingleNode("sftp/host/ip").InnerText;
                port = root.SelectSingleNode("sftp/host/port").InnerText;
                root_dir = root.SelectSingleNode("sftp/host/root_dir").InnerText;
                username = root.SelectSingleNode("sftp/account/username").InnerText;
                password = root.SelectSingleNode("sftp/account/password").InnerText;

                // Convert.ToInt32 throws on a port such as "22a", and the catch logs that and
                // returns null. The username is passed both to the connection and to the password
                // method.
                var connectionInfo = new ConnectionInfo(ip, Convert.ToInt32(port), username, new AuthenticationMethod[]
                {
                    new PasswordAuthenticationMethod(username, password)
                });

                using (var sftpClient = new SftpClient(connectionInfo))
                {
                    // Connect throws on an unreachable host or a rejected login; the catch logs it
                    // and returns null.
                    sftpClient.Connect();
                    // With root_dir "/srv/shop", the listing comes from
                    // "/srv/shop/images/articles". ToList builds the returned list before the
                    // using block disposes the client.
                    return sftpClient.ListDirectory($"{root_dir}/images/articles").ToList();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.MessageType.Error, ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Copies the remote file "{root_dir}/{source}" to the local path destination. A relative
        /// destination such as "image_Back.png" lands in the process's current directory. Failures
        /// are only logged, so callers cannot tell whether the file was written.
        /// </summary>
        public void DownloadFile(string source, string destination)
        {
            try
            {
                Log.Write(Log.MessageType.Info, "Downloading image...");
                string ip, port, root_dir, username, password;
                XmlDocument xmlDocument = new XmlDocument();
                string appDirectoryPath = AppDomain.CurrentDomain.BaseDirectory;
                // Without config.xml the user is told, shutdown is requested and the method
                // returns.
                if (!File.Exists(Path.Combine(appDirectoryPath, "config.xml")))
                {
                    Log.Write(Log.MessageType.Error, $"Missing 'config.xml' in '{appDirectoryPath}'.");
                    MessageBox.Show($"Missing 'config.xml' in '{appDirectoryPath}'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error);
                    Application.Current.Shutdown(0);
                    return;
                }

                xmlDocument.Load(Path.Combine(appDirectoryPath, "config.xml"));
                XmlElement root = xmlDocument.DocumentElement;

                if (root.SelectSingleNode("sftp/host/ip") == null) { MessageBox.Show("SFTP IP was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/host/ip").InnerText.Length == 0) { MessageBox.Show("SFTP IP was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/host/port") == null) { MessageBox.Show("SFTP Port was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/host/port").InnerText.Length == 0) { MessageBox.Show("SFTP Port was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/host/root_dir") == null) { MessageBox.Show("SFTP root-directory was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/host/root_dir").InnerText.Length == 0) { MessageBox.Show("SFTP root-directory was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/account/username") == null) { MessageBox.Show("SFTP Username was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/account/username").InnerText.Length == 0) { MessageBox.Show("SFTP Username was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/account/password") == null) { MessageBox.Show("SFTP Password was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/account/password").InnerText.Length == 0) { MessageBox.Show("SFTP Password was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }

                ip = root.SelectSingleNode("sftp/host/ip").InnerText;
                port = root.SelectSingleNode("sftp/host/port").InnerText;
                root_dir = root.SelectSingleNode("sftp/host/root_dir").InnerText;
                username = root.SelectSingleNode("sftp/account/username").InnerText;
                password = root.SelectSingleNode("sftp/account/password").InnerText;

                var connectionInfo = new ConnectionInfo(ip, Convert.ToInt32(port), username, new AuthenticationMethod[]
                {
                    new PasswordAuthenticationMethod(username, password)
                });

                using (var sftpClient = new SftpClient(connectionInfo))
                using (var sourceStream = new MemoryStream())
                {
                    sftpClient.Connect();
                    // The whole file is buffered in memory first, so the local file is created
                    // only after the download has succeeded.
                    sftpClient.DownloadFile($"{root_dir}/{source}", sourceStream);
                    // Rewinding is required: after the download the position is at the stream's
                    // end, and CopyTo would write an empty file.
                    sourceStream.Seek(0, SeekOrigin.Begin);
                    // FileMode.Create truncates any existing file of that name before writing.
                    using (var destinationStream = new FileStream(destination, FileMode.Create, FileAccess.Write))
                        sourceStream.CopyTo(destinationStream);
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.MessageType.Error, ex.ToString());
            }
        }

        /// <summary>
        /// True when the file was stored on the server; false when the upload failed.
        /// </summary>
        public bool UploadFile(string source, string destination)
        {
            try
            {
                Log.Write(Log.MessageType.Info, "Image uploading...");
                string ip, port, root_dir, username, password;
                XmlDocument xmlDocument = new XmlDocument();
                string appDirectoryPath = AppDomain.CurrentDomain.BaseDirectory;
                // A missing config.xml returns false after shutdown is requested.
                if (!File.Exists(Path.Combine(appDirectoryPath, "config.xml")))
                {
                    Log.Write(Log.MessageType.Error, $"Missing 'config.xml' in '{appDirectoryPath}'.");
                    MessageBox.Show($"Missing 'config.xml' in '{appDirectoryPath}'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error);
                    Application.Current.Shutdown(0);
                    return false;
                }

                xmlDocument.Load(Path.Combine(appDirectoryPath, "config.xml"));
                XmlElement root = xmlDocument.DocumentElement;

                if (root.SelectSingleNode("sftp/host/ip") == null) { MessageBox.Show("SFTP IP was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/host/ip").InnerText.Length == 0) { MessageBox.Show("SFTP IP was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/host/port") == null) { MessageBox.Show("SFTP Port was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/host/port").InnerText.Length == 0) { MessageBox.Show("SFTP Port was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/host/root_dir") == null) { MessageBox.Show("SFTP root-directory was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/host/root_dir").InnerText.Length == 0) { MessageBox.Show("SFTP root-directory was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/account/username") == null) { MessageBox.Show("SFTP Username was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/account/username").InnerText.Length == 0) { MessageBox.Show("SFTP Username was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/account/password") == null) { MessageBox.Show("SFTP Password was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("sftp/account/password").InnerText.Length == 0) { MessageBox.Show("SFTP Password was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }

                ip = root.SelectSingleNode("sftp/host/ip").InnerText;
                port = root.SelectSingleNode("sftp/host/port").InnerText;
                root_dir = root.SelectSingleNode("sftp/host/root_dir").InnerText;
                username = root.SelectSingleNode("sftp/account/username").InnerText;
                password = root.SelectSingleNode("sftp/account/password").InnerText;

                var connectionInfo = new ConnectionInfo(ip, Convert.ToInt32(port), username, new AuthenticationMethod[]
                {
                    new PasswordAuthenticationMethod(username, password)
                });

                // The local source file is opened before Connect, so a missing file throws and
                // returns false without any connection attempt.
                using (var sftpClient = new SftpClient(connectionInfo))
                using (var sourceStream = new MemoryStream())
                using (var fileStream = new FileStream(source, FileMode.Open, FileAccess.Read))
                {
                    sftpClient.Connect();
                    // The local file is read fully into memory and then rewound, so the upload
                    // starts from its first byte.
                    fileStream.CopyTo(sourceStream);
                    sourceStream.Seek(0, SeekOrigin.Begin);
                    sftpClient.BufferSize = (uint)sourceStream.Length;
                    // The remote path is "{root_dir}/{destination}"; with destination "42_1.png"
                    // the file is placed directly under the root directory.
                    sftpClient.UploadFile(sourceStream, $"{root_dir}/{destination}");
                }
                // true is returned only when every step above finished without throwing.
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(Log.MessageType.Error, ex.ToString());
                return false;
            }
        }

        public void DeleteFile(string file)
        {
            try
            {
                Log.Write(Log.MessageType.Info, "Deleting file...");
                string ip, port, root_dir, username, password;
                XmlDocument xmlDocument = new XmlDocument();
                string appDirectoryPath = AppDomain.CurrentDomain.BaseDirectory;
                // Here config.xml is neither checked for existence nor validated. A missing file
                // or node throws, and the catch only logs it.
                xmlDocument.Load(Path.Combine(appDirectoryPath, "config.xml"));
                XmlElement root = xmlDocument.DocumentElement;
                ip = root.SelectSingleNode("sftp/host/ip").InnerText;
                port = root.SelectSingleNode("sftp/host/port").InnerText;
                root_dir = root.SelectSingleNode("sftp/host/root_dir").InnerText;
                username = root.SelectSingleNode("sftp/account/username").InnerText;
                password = root.SelectSingleNode("sftp/account/password").InnerText;

                var connectionInfo = new ConnectionInfo(ip, Convert.ToInt32(port), username, new AuthenticationMethod[]
                {
                    new PasswordAuthenticationMethod(username, password)
                });

                using (var sftpClient = new SftpClient(connectionInfo))
                {
                    sftpClient.Connect();
                    // The path is "{root_dir}/{file}". A server error, such as a file that is not
                    // there, is thrown here and only logged, so callers get no signal.
                    sftpClient.DeleteFile($"{root_dir}/{file}");
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.MessageType.Error, ex.ToString());
            }
        }
    }
}
