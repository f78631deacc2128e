/*
 * Talks to the HTTP API. Each public method builds a script name with query parameters and passes
 * it to Request; the read calls then turn the JSON body into waregroups, articles or a new article
 * ID. Request reads config.xml on every call, checks the host, port, username and password nodes,
 * and sends the request with the credentials in headers. Failures never reach callers as
 * exceptions: they are logged, and the methods return null, 0 or nothing. The write methods start
 * Request without awaiting it, so they return before the server answers.
 */
using GardaNia.Classes;
using RestSharp;
using System.Windows;
using System.Xml;
using System.IO;
using Newtonsoft.Json;

namespace GardaNia.Connectors
{
    internal class PHP_API_Connector
    {
        public async Task<List<Waregroup>> GetWaregroups()
        {
            try
            {
                Log.Write(Log.MessageType.Info, "Loading waregroups...");
                RestResponse restResponse = await Request("getWaregroup.php");
                // If Request returned null, reading Content throws here and the catch below
                // returns null, so callers receive null rather than an empty list.
                return JsonConvert.DeserializeObject<List<Waregroup>>(restResponse.Content);
            }
            catch (Exception ex)
            {
                Log.Write(Log.MessageType.Error, ex.ToString());
                return null;
            }
        }

        public async Task<List<Article>> Get_Articles()
        {
            try
            {
                Log.Write(Log.MessageType.Info, "Loading articles...");
                RestResponse restResponse = await Request("getArticles.php");
                // Same null handling as GetWaregroups; a body that is not a JSON array of articles
                // also ends in null.
                return JsonConvert.DeserializeObject<List<Article>>(restResponse.Content);
            }
            catch (Exception ex)
            {
                Log.Write(Log.MessageType.Error, ex.ToString());
                return null;
            }
        }

        public async Task<int> Insert_NewArticle(string name, int waregroupID, double size, double price, double weight)
        {
            try
            {
                Log.Write(Log.MessageType.Info, "Inserting New Article...");
                Log.Write(Log.MessageType.Info, name);
                Log.Write(Log.MessageType.Info, waregroupID.ToString());
                Log.Write(Log.MessageType.Info, size.ToString());
                Log.Write(Log.MessageType.Info, price.ToString());
                Log.Write(Log.MessageType.Info, weight.ToString());

                // FormattableString.Invariant writes the doubles with a dot whatever the user's
                // culture, so 12.5 is sent as "size=12.5" and never as "size=12,5". The name is
                // percent-escaped, so "Box & Lid" becomes "Box%20%26%20Lid", and a null name is
                // sent as an empty value.
                RestResponse restResponse = await Request(FormattableString.Invariant($"insertArticle.php?name={Uri.EscapeDataString(name ?? "")}&waregroup_id={waregroupID}&size={size}&price={price}&weight={weight}"));
                // The body must be a bare integer, which the caller uses to name the uploaded
                // images; any failure, including a null response, returns 0.
                return JsonConvert.DeserializeObject<int>(restResponse.Content);
            }
            catch (Exception ex)
            {
                Log.Write(Log.MessageType.Error, ex.ToString());
                return 0;
            }
        }

        public void Delete_Article(int articleID)
        {
            try
            {
                Log.Write(Log.MessageType.Info, "Deleting article...");
                // The task from Request is not awaited, so this returns before the server answers
                // and the reply is never read; errors are logged inside Request.
                Request($"cancelArticle.php?article_id={articleID}");
            }
            catch (Exception ex)
            {
                Log.Write(Log.MessageType.Error, ex.ToString());
            }
        }

        public void Insert_Waregroup(string waregroupName)
        {
            try
            {
                Log.Write(Log.MessageType.Info, "Writing waregroup to database...");
                // Percent-escaping keeps spaces, '&' and '=' in the name from splitting the query
                // string.
                Request($"writeWaregroup.php?waregroup_name={Uri.EscapeDataString(waregroupName ?? "")}");
            }
            catch (Exception ex)
            {
                Log.Write(Log.MessageType.Error, ex.ToString());
            }
        }

        public void Edit_Waregroup(int waregroupID, string newName)
        {
            try
            {
                Log.Write(Log.MessageType.Info, "Editing a waregroup...");
                Log.Write(Log.MessageType.Info, $"WaregroupID: {waregroupID}");
                Log.Write(Log.MessageType.Info, $"New Name: {newName}");
                // Only the new name needs escaping; the ID is an int and formats as plain digits.
                Request($"editWaregroup.php?waregroup_id={waregroupID}&new_name={Uri.EscapeDataString(newName ?? "")}");
            }
            catch (Exception ex)
            {
                Log.Write(Log.MessageType.Error, ex.ToString());
            }
        }

        public void Delete_Waregroup(int waregroupID)
        {
            try
            {
                Log.Write(Log.MessageType.Info, "Deleting a waregroup...");
                Log.Write(Log.MessageType.Info, $"WaregroupID: {waregroupID}");
                Request($"deleteWaregroup.php?waregroup_id={waregroupID}");
            }
            catch (Exception ex)
            {
                Log.Write(Log.MessageType.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Returns null when config.xml is missing or any exception occurs. Otherwise it returns
        /// the RestSharp response, which reports an HTTP error status inside the response rather
        /// than by throwing, so callers see such a failure only through its content.
        /// </summary>
        private async Task<RestResponse> Request(string requestPath)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                string appDirectoryPath = AppDomain.CurrentDomain.BaseDirectory;
                // config.xml is looked up beside the executable. Without it the user is told,
                // shutdown is requested and null is returned.
                if (!File.Exists(Path.Combine(appDirectoryPath, "config.xml")))
                {
                    Log.Write(Log.MessageType.Error, $"Missing 'config.xml' in '{appDirectoryPath}'.");
                    MessageBox.Show($"Missing 'config.xml' in '{appDirectoryPath}'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error);
                    Application.Current.Shutdown(0);
                    return null;
                }

                xmlDocument.Load(Path.Combine(appDirectoryPath, "config.xml"));
                XmlElement root = xmlDocument.DocumentElement;

                // Each required node must exist and hold non-empty text. A failing check shows a
                // message box and requests shutdown with exit code 0.
                if (root.SelectSingleNode("api/host/curl_ip") == null) { MessageBox.Show("API CURL IP was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("api/host/curl_ip").InnerText.Length == 0) { MessageBox.Show("API CURL IP was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("api/host/curl_port") == null) { MessageBox.Show("API CURL Port was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("api/host/curl_port").InnerText.Length == 0) { MessageBox.Show("API CURL Port was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("api/account/username") == null) { MessageBox.Show("API Username was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("api/account/username").InnerText.Length == 0) { MessageBox.Show("API Username was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("api/account/password") == null) { MessageBox.Show("API password was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }
                if (root.SelectSingleNode("api/account/password").InnerText.Length == 0) { MessageBox.Show("API password was not found in 'config.xml'.", "GardaNia", MessageBoxButton.OK, MessageBoxImage.Error); Application.Current.Shutdown(0); }


                string restURL = $"http://{root.SelectSingleNode("api/host/curl_ip").InnerText}:{root.SelectSingleNode("api/host/curl_port").InnerText}/";
                string api_username = root.SelectSingleNode("api/account/username").InnerText;
                string api_key = root.SelectSingleNode("api/account/password").InnerText;

                // A RestRequest with no method set is sent as GET, so even the insert, edit and
                // delete scripts get their data only through the query string.
                RestClient restClient = new RestClient();
                var request = new RestRequest($"{restURL}{requestPath}");
                // The credentials travel as custom headers named "username" and "api_key", not as
                // query parameters.
                request.AddHeader("username", api_username);
                request.AddHeader("api_key", api_key);

                return await restClient.ExecuteAsync(request);
            }
            catch (Exception ex)
            {
                Log.Write(Log.MessageType.Error, ex.ToString());
                return null;
            }
        }
    }
}
