// Stand-in for the Unity engine's WWW (not the real engine): real HTTP on a background task, but only to hosts the host maps to this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// A web request. Network safety: the URL's host is looked up in WWW.HostMap (host name →
	/// "127.0.0.1:PORT"); a mapped host is rewritten to that address (https becomes http). A URL
	/// whose host is not loopback after mapping is never sent: the request completes at once with
	/// the error "stand-in: host NAME is not mapped to this machine". file:// URLs read local files.
	/// Yielding a WWW in a coroutine waits until it is done.
	/// </summary>
	public class WWW : IDisposable, IYieldWait
	{
		/// <summary>Host name → "127.0.0.1:PORT" (or "localhost:PORT"), filled by StandInServers.</summary>
		public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Seconds before a request fails with "timed out".</summary>
		public static double TimeoutSeconds = 30;

		private static readonly HttpClient s_Client = CreateClient();

		private static int s_Pending;

		private readonly string m_Url;

		private volatile bool m_IsDone;

		private string m_Error;

		private byte[] m_Bytes = new byte[0];

		private Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();

		private Texture2D m_Texture;

		private AudioClip m_AudioClip;

		private static HttpClient CreateClient()
		{
			SocketsHttpHandler handler = new SocketsHttpHandler();
			handler.UseProxy = false;
			handler.AllowAutoRedirect = true;
			handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			HttpClient client = new HttpClient(handler);
			client.Timeout = Timeout.InfiniteTimeSpan;
			return client;
		}

		/// <summary>Number of requests still running (for hosts that wait for the network).</summary>
		internal static int PendingCount
		{
			get { return Volatile.Read(ref s_Pending); }
		}

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url ?? "";
			Begin(postData, headers);
		}

		// ---- results ----------------------------------------------------------------------

		bool IYieldWait.KeepWaiting
		{
			get { return !m_IsDone; }
		}

		/// <summary>Null on success; the failure otherwise (for HTTP errors, "404 Not Found"...).</summary>
		public string error
		{
			get { return m_IsDone ? m_Error : null; }
		}

		public byte[] bytes
		{
			get { return m_IsDone ? m_Bytes : new byte[0]; }
		}

		public string text
		{
			get
			{
				if (!m_IsDone)
				{
					return "";
				}
				byte[] b = m_Bytes;
				int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, start, b.Length - start);
			}
		}

		/// <summary>A blank placeholder of the image's size (no decoding).</summary>
		public Texture2D texture
		{
			get
			{
				// This stub builds one blank, undecoded placeholder and returns that same object
				// on every later read, unlike Unity, which decodes PNG or JPG bytes into the
				// texture and allocates a new Texture2D on each read.
				if (m_Texture == null)
				{
					int w;
					int h;
					Texture2D.TryReadImageSize(bytes, out w, out h);
					m_Texture = Texture2D.Placeholder(NameFromUrl(), w, h);
				}
				return m_Texture;
			}
		}

		public AudioClip audioClip
		{
			get
			{
				if (m_AudioClip == null)
				{
					// The downloaded bytes are ignored in this stub, unlike Unity, which builds
					// the clip from the downloaded audio data.
					m_AudioClip = AudioClip.Placeholder(NameFromUrl(), 1f);
				}
				return m_AudioClip;
			}
		}

		/// <summary>
		/// The body is empty in this stub, so a request that is still running goes on to the end,
		/// unlike Unity, where Dispose aborts the download.
		/// </summary>
		public void Dispose()
		{
		}

		private string NameFromUrl()
		{
			try
			{
				string path = new Uri(m_Url).AbsolutePath;
				return Path.GetFileNameWithoutExtension(path);
			}
			catch (Exception)
			{
				return "";
			}
		}

		// ---- escaping ---------------------------------------------------------------------

		public static string EscapeURL(string s)
		{
			return EscapeURL(s, Encoding.UTF8);
		}

		/// <summary>Form-style escaping: spaces become '+', other reserved characters %XX (lowercase hex).</summary>
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
				{
					sb.Append(c);
				}
				else if (c == ' ')
				{
					sb.Append('+');
				}
				else
				{
					sb.Append('%').Append(((int)b).ToString("x2"));
				}
			}
			return sb.ToString();
		}

		public static string UnEscapeURL(string s)
		{
			return UnEscapeURL(s, Encoding.UTF8);
		}

		public static string UnEscapeURL(string s, Encoding e)
		{
			if (s == null)
			{
				return null;
			}
			// The encoding e is ignored here, because WebUtility.UrlDecode always decodes as
			// UTF-8, unlike Unity, which decodes with e.
			return WebUtility.UrlDecode(s);
		}

		// ---- sending ----------------------------------------------------------------------

		private void Fail(string error)
		{
			m_Error = error;
			m_Bytes = new byte[0];
			m_IsDone = true;
		}

		internal static bool IsLoopback(string host)
		{
			if (string.IsNullOrEmpty(host))
			{
				return false;
			}
			if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			IPAddress ip;
			return IPAddress.TryParse(host.Trim('[', ']'), out ip) && IPAddress.IsLoopback(ip);
		}

		/// <summary>The URL to send after HostMap rewriting, or null (with the error) when it may not be sent.</summary>
		internal static Uri MapUrl(string url, out string error)
		{
			error = null;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				error = "malformed URL: " + url;
				return null;
			}
			string target;
			if (HostMap.TryGetValue(uri.Host, out target) && !string.IsNullOrEmpty(target))
			{
				UriBuilder b = new UriBuilder(uri);
				if (b.Scheme == Uri.UriSchemeHttps)
				{
					b.Scheme = Uri.UriSchemeHttp;
				}
				string host = target;
				int port = -1;
				int colon = target.LastIndexOf(':');
				if (colon > 0 && target.IndexOf(']') < colon && int.TryParse(target.Substring(colon + 1), out int p))
				{
					host = target.Substring(0, colon);
					port = p;
				}
				b.Host = host.Trim('[', ']');
				b.Port = port > 0 ? port : 80;
				uri = b.Uri;
			}
			if (!IsLoopback(uri.Host))
			{
				error = "stand-in: host " + new Uri(url).Host + " is not mapped to this machine";
				return null;
			}
			return uri;
		}

		private void Begin(byte[] postData, Dictionary<string, string> headers)
		{
			if (m_Url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
			{
				BeginFile();
				return;
			}
			string error;
			Uri target = MapUrl(m_Url, out error);
			if (target == null)
			{
				Fail(error);
				return;
			}
			if (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps)
			{
				Fail("unsupported URL scheme: " + target.Scheme);
				return;
			}
			HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
			}
			bool hasContentType = false;
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (h.Key == null)
					{
						continue;
					}
					if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
					{
						request.Content.Headers.Remove(h.Key);
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
						{
							hasContentType = true;
						}
					}
					else if (!string.Equals(h.Key, "Host", StringComparison.OrdinalIgnoreCase))
					{
						request.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
			}
			if (request.Content != null && !hasContentType)
			{
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			Interlocked.Increment(ref s_Pending);
			Task.Run(() => SendAsync(request));
		}

		private async Task SendAsync(HttpRequestMessage request)
		{
			try
			{
				using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(TimeoutSeconds)))
				{
					using (HttpResponseMessage response = await s_Client.SendAsync(request, cts.Token).ConfigureAwait(false))
					{
						byte[] body = await response.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
						Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						int code = (int)response.StatusCode;
						headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + code + " " + response.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
						{
							headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						}
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
						{
							headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						}
						m_ResponseHeaders = headers;
						m_Bytes = body;
						if (code >= 400)
						{
							m_Error = code + " " + response.ReasonPhrase;
						}
					}
				}
			}
			catch (OperationCanceledException)
			{
				m_Error = "timed out";
				m_Bytes = new byte[0];
			}
			catch (HttpRequestException e)
			{
				SocketException se = e.InnerException as SocketException;
				m_Error = se != null && se.SocketErrorCode == SocketError.ConnectionRefused ? "couldn't connect to host" : "request failed: " + e.Message;
				m_Bytes = new byte[0];
			}
			catch (Exception e)
			{
				m_Error = "request failed: " + e.Message;
				m_Bytes = new byte[0];
			}
			finally
			{
				request.Dispose();
				Interlocked.Decrement(ref s_Pending);
				m_IsDone = true;
			}
		}

		private void BeginFile()
		{
			string path;
			try
			{
				path = new Uri(m_Url).LocalPath;
			}
			catch (Exception)
			{
				path = m_Url.Substring(5).TrimStart('/');
				path = "/" + path;
			}
			Interlocked.Increment(ref s_Pending);
			Task.Run(() =>
			{
				try
				{
					m_Bytes = File.ReadAllBytes(path);
				}
				catch (Exception)
				{
					m_Error = "Couldn't open file " + path;
					m_Bytes = new byte[0];
				}
				finally
				{
					Interlocked.Decrement(ref s_Pending);
					m_IsDone = true;
				}
			});
		}
	}
}
