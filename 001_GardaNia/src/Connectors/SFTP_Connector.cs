using Renci.SshNet;
using Renci.SshNet.Sftp;

namespace GardaNia.Connectors
{
    /// <summary>
    /// Moves article pictures to and from the web server over SFTP.
    /// </summary>
    internal class SFTP_Connector
    {
        public List<SftpFile> Get_ArticleImages() { return null; }

        public void DownloadFile(string source, string destination)
        {
            
        }

        public void UploadFile(string source, string destination)
        {
            
        }

        public void DeleteFile(string file)
        {
            
        }
    }
}
