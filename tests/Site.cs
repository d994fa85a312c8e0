/*
 * Acts as a browser on the served site and as a reader of its SQLite database. A Site signs in
 * once through SignIn.axd and keeps the session cookie for later Get, Post, PostXml and PostFile
 * calls. Each of these calls goes through Send, which packs the response into a Reply. The static
 * Scalar and Text open a new connection for each query.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using Mono.Data.Sqlite;

namespace Elderel.Tests
{
	/// <summary>A browser on the served site (ELDEREL_URL), signed in as a user, and the site's database (ELDEREL_DB).</summary>
	public class Site
	{
		/// <summary>
		/// Both locations come from the environment, but only the URL has a default.
		/// </summary>
		public static readonly string Url = Environment.GetEnvironmentVariable("ELDEREL_URL") ?? "http://127.0.0.1:8181/";
		public static readonly string Db = Environment.GetEnvironmentVariable("ELDEREL_DB");
		private readonly HttpClient client;

		public Site(int? userId = 1)
		{
			// Redirects are not followed, so tests see the 302 status and its Location. The cookie
			// container keeps the sign-in session.
			client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(Url) };
			// Passing null leaves the Site anonymous.
			if (userId != null) Get("SignIn.axd?UserID=" + userId);
		}

		public Reply Get(string path) { return Send(new HttpRequestMessage(HttpMethod.Get, path)); }

		/// <summary>Posts a form: name, value, name, value...</summary>
		public Reply Post(string path, params string[] fields)
		{
			List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
			// Fields come as name and value pairs in order. Repeated names are kept, which forms
			// with several detail rows rely on.
			for (int i = 0; i < fields.Length; i += 2) pairs.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
			return Send(new HttpRequestMessage(HttpMethod.Post, path) { Content = new FormUrlEncodedContent(pairs) });
		}

		public Reply PostXml(string path, string xml)
		{
			return Send(new HttpRequestMessage(HttpMethod.Post, path) { Content = new StringContent(xml, Encoding.UTF8, "text/xml") });
		}

		public Reply PostFile(string path, string fileName, string contentType, byte[] content, params string[] fields)
		{
			MultipartFormDataContent form = new MultipartFormDataContent();
			for (int i = 0; i < fields.Length; i += 2) form.Add(new StringContent(fields[i + 1]), fields[i]);
			ByteArrayContent file = new ByteArrayContent(content);
			file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType);
			// The file part is always named File1.
			form.Add(file, "File1", fileName);
			return Send(new HttpRequestMessage(HttpMethod.Post, path) { Content = form });
		}

		private Reply Send(HttpRequestMessage request)
		{
			// Each call blocks until the response arrives. The body is read both as text and as
			// bytes so tests can check either.
			HttpResponseMessage response = client.SendAsync(request).Result;
			return new Reply
			{
				Status = (int)response.StatusCode,
				Body = response.Content.ReadAsStringAsync().Result,
				Bytes = response.Content.ReadAsByteArrayAsync().Result,
				ContentType = response.Content.Headers.ContentType == null ? null : response.Content.Headers.ContentType.MediaType,
				Location = response.Headers.Location == null ? null : response.Headers.Location.OriginalString,
			};
		}

		public static object Scalar(string sql, params object[] values)
		{
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + Db))
			{
				connection.Open();
				SqliteCommand command = new SqliteCommand(sql, connection);
				// Values bind to @p0, @p1 and so on, by position.
				for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
				return command.ExecuteScalar();
			}
		}

		public static string Text(string sql, params object[] values)
		{
			object value = Scalar(sql, values);
			// No row or a database null gives null. Other values are formatted with the invariant
			// culture, so 12.5 stays 12.5.
			return value == null || value is DBNull ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>A name no other test run uses.</summary>
		public static string Unique(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }
	}

	public class Reply
	{
		public int Status;
		public string Body;
		public byte[] Bytes;
		public string ContentType;
		public string Location;
	}
}
