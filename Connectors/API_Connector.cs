/*
 * Reads and changes article and ware-group records held by an HTTP JSON service. The constructor
 * builds one base URL from config.xml, and every call uses it. Reads go through a RestClient, turn
 * the reply into dynamic JSON and copy each element of its "data" array into a Waregroup or
 * Article through its setters. Writes send a dictionary as a JSON body over HttpWebRequest with
 * POST, PATCH or DELETE. Only Update_Article turns a WebException into a result; the other calls
 * let it reach the caller.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GardaNia.Classes;
using System.Net;
using System.Xml;

namespace GardaNia.Connectors
{
	internal class API_Connector
	{
		/// <summary>
		/// Base URL without a trailing slash, so the write methods append paths that start with
		/// "/".
		/// </summary>
		private readonly string _url;
		private RestClient _client = null;

		/// <summary>
		/// Takes the service's address from the api host nodes of config.xml beside the program.
		/// </summary>
		public API_Connector()
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml"));
			XmlElement root = xmlDocument.DocumentElement;
			_url = $"http://{root.SelectSingleNode("api/host/curl_ip").InnerText}:{root.SelectSingleNode("api/host/curl_port").InnerText}";
			_client = new RestClient(_url);
		}

		/// <summary>
		/// Sends a GET whose path is resolved against the client's base URL, so "articles" becomes
		/// "&lt;base&gt;/articles".
		/// </summary>
		private async Task<RestResponse> Make_Response(string requestPath)
		{
			return await _client.GetAsync(new RestRequest(requestPath));
		}

		public async Task<List<Waregroup>> GetWaregroups()
		{
			List<Waregroup> waregroups = new();

			var response = await Make_Response("waregroups");

			// The reply must be an object with a "data" array. The explicit casts convert each
			// JSON token, so a missing or null numeric or date field makes that cast throw.
			dynamic data = JsonConvert.DeserializeObject(response.Content);

			foreach(var waregroup in data.data)
			{
				Waregroup w = new();
				w.Set_ID((int)waregroup.idwaregroups);
				w.Set_Name((string)waregroup.name);
				w.Set_Created((DateTime)waregroup.created);
				w.Set_Changed((DateTime)waregroup.changed);
				waregroups.Add(w);
			}

			return waregroups;
		}

		public async Task<List<Article>> Get_Articles()
		{
			List<Article> articles = new();

			var response = await Make_Response("articles");

			dynamic data = JsonConvert.DeserializeObject(response.Content);

			foreach(var row in data.data)
			{
				Article article = new();
				article.Set_ID((int)row.idarticles);
				article.Set_Name((string)row.name);
				// The service sends the ware group's id in a field named "waregroup", not in an
				// id-style field.
				article.Set_WaregroupID((int)row.waregroup);
				article.Set_Size((double)row.size);
				article.Set_Weight((double)row.weight);
				article.Set_Price((double)row.price);
				article.Set_Stock((int)row.stock);
				article.Set_Created((DateTime)row.created);
				article.Set_Changed((DateTime)row.changed);
				articles.Add(article);
			}

			return articles;
		}

		/// <summary>
		/// The parameters take price before weight, the reverse of Update_Article's order. Callers
		/// must match each method's own order.
		/// </summary>
		public async Task<int> Insert_NewArticle(string name, int waregroupID, double size, double price, double weight)
		{
			var values = new Dictionary<string, object>
			{
				{ "name", name },
				{ "waregroupID", waregroupID },
				{ "size", size },
				{ "price", price },
				{ "weight", weight }
			};

			var httpWebRequest = (HttpWebRequest)WebRequest.Create(_url + "/articles");
			httpWebRequest.ContentType = "application/json";
			httpWebRequest.Method = "POST";

			// Disposing the writer closes the request stream. The whole body must be written and
			// closed before GetResponse sends the request.
			using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
			{
				var json = JsonConvert.SerializeObject(values);
				streamWriter.Write(json);
			}

			// HttpWebRequest throws WebException for error status codes and network failures, and
			// this method lets it reach the caller.
			var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			using var streamReader = new StreamReader(httpResponse.GetResponseStream());
			string result = streamReader.ReadToEnd();
			dynamic resultObject = JsonConvert.DeserializeObject(result) ?? string.Empty;
			// Converted to the int result at return time, so the reply must carry a numeric
			// newArticleID.
			return resultObject.newArticleID;
		}

		/// <summary>
		/// True when the service accepts the change; false when it refuses it.
		/// </summary>
		public bool Update_Article(int articleID, string name, int waregroupID, double size, double weight, double price)
		{
			var values = new Dictionary<string, object>
			{
				{ "name", name },
				{ "waregroupID", waregroupID },
				{ "size", size },
				{ "weight", weight },
				{ "price", price }
			};

			var httpWebRequest = (HttpWebRequest)WebRequest.Create(_url + "/articles/" + articleID);
			httpWebRequest.ContentType = "application/json";
			httpWebRequest.Method = "PATCH";

			// Only WebException is caught, covering error statuses and connection failures. Other
			// exceptions still reach the caller.
			try
			{
				using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
				{
					var json = JsonConvert.SerializeObject(values);
					streamWriter.Write(json);
				}

				// The response is disposed straight away to free the connection. Its body is never
				// read, because reaching this line already means a success status.
				using var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				return true;
			}
			catch (WebException)
			{
				return false;
			}
		}

		/// <summary>
		/// The id goes both in the URL path and in the JSON body. The reply is read and parsed, but
		/// nothing is returned, and failures arrive as WebException.
		/// </summary>
		public void Delete_Article(int articleID)
		{
			var values = new Dictionary<string, object>
			{
				{ "articleID", articleID }
			};

			var httpWebRequest = (HttpWebRequest)WebRequest.Create(_url + "/articles/" + articleID);
			httpWebRequest.ContentType = "application/json";
			httpWebRequest.Method = "DELETE";

			using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
			{
				var json = JsonConvert.SerializeObject(values);
				streamWriter.Write(json);
			}

			var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			using var streamReader = new StreamReader(httpResponse.GetResponseStream());
			string result = streamReader.ReadToEnd();
			dynamic resultObject = JsonConvert.DeserializeObject(result) ?? string.Empty;
		}

		/// <summary>
		/// Posts only the name to "/waregroups". The service assigns the id, and this method does
		/// not return it.
		/// </summary>
		public void Insert_Waregroup(string waregroupName)
		{
			var values = new Dictionary<string, object>
			{
				{ "name", waregroupName },
			};

			var httpWebRequest = (HttpWebRequest)WebRequest.Create(_url + "/waregroups");
			httpWebRequest.ContentType = "application/json";
			httpWebRequest.Method = "POST";

			using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
			{
				var json = JsonConvert.SerializeObject(values);
				streamWriter.Write(json);
			}

			var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			using var streamReader = new StreamReader(httpResponse.GetResponseStream());
			string result = streamReader.ReadToEnd();
			dynamic resultObject = JsonConvert.DeserializeObject(result) ?? string.Empty;
		}

		/// <summary>
		/// PATCH to "/waregroups/{id}" with only the new name in the body.
		/// </summary>
		public void Edit_Waregroup(int waregroupID, string newName)
		{
			var values = new Dictionary<string, object>
			{
				{ "name", newName }
			};

			var httpWebRequest = (HttpWebRequest)WebRequest.Create(_url + "/waregroups/" + waregroupID);
			httpWebRequest.ContentType = "application/json";
			httpWebRequest.Method = "PATCH";

			using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
			{
				var json = JsonConvert.SerializeObject(values);
				streamWriter.Write(json);
			}

			var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			using var streamReader = new StreamReader(httpResponse.GetResponseStream());
			string result = streamReader.ReadToEnd();
			dynamic resultObject = JsonConvert.DeserializeObject(result) ?? string.Empty;
		}

		/// <summary>
		/// The id goes both in the URL path and in the JSON body. Failures reach the caller as
		/// WebException from GetResponse.
		/// </summary>
		public void Delete_Waregroup(int waregroupID)
		{
			var values = new Dictionary<string, object>
			{
				{ "waregroupID", waregroupID }
			};

			var httpWebRequest = (HttpWebRequest)WebRequest.Create(_url + "/waregroups/" + waregroupID);
			httpWebRequest.ContentType = "application/json";
			httpWebRequest.Method = "DELETE";

			using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
			{
				var json = JsonConvert.SerializeObject(values);
				streamWriter.Write(json);
			}

			var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			using var streamReader = new StreamReader(httpResponse.GetResponseStream());
			string result = streamReader.ReadToEnd();
			dynamic resultObject = JsonConvert.DeserializeObject(result) ?? string.Empty;
		}
	}
}
