/*
 * Signs requests to AWS services with Signature Version 4 and makes the x-amz-date header the
 * signature needs. AddAuthorizationSignature builds the canonical request from the request's URL,
 * headers and payload, hashes it into the string to sign, and signs that with a key derived from
 * the secret key. The request must already carry every header to be signed, x-amz-date among them,
 * because the signature covers them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Fenrivel.AWS
{
	/// <summary>
	/// An access key pair; signs requests with AWS Signature Version 4 (Authorization header).
	/// </summary>
	public class AWSCredentials
	{
		private readonly string _accessKey;
		private readonly string _secretKey;

		public AWSCredentials(string accessKey, string secretKey)
		{
			_accessKey = accessKey;
			_secretKey = secretKey;
		}

		/// <summary>
		/// Signs the method, path, query, every header already set (x-amz-date among them) and the
		/// payload hash from x-amz-content-sha256 (or of the post data), for the request's region
		/// and service.
		/// </summary>
		public void AddAuthorizationSignature(ref AWSRequest request)
		{
			Uri uri = new Uri(request.GetFullURL());
			SortedDictionary<string, string> query = new SortedDictionary<string, string>(StringComparer.Ordinal);
			// Keys and values are unescaped, then escaped again, so a query given raw or already
			// escaped gives the same canonical form; the sorted dictionary orders them by escaped
			// key, in ordinal order.
			foreach (string pair in uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = pair.Split('=');
				query[Uri.EscapeDataString(WWW.UnEscapeURL(kv[0]))] = Uri.EscapeDataString(WWW.UnEscapeURL(kv.Length > 1 ? kv[1] : ""));
			}
			SortedDictionary<string, string> headers = new SortedDictionary<string, string>(StringComparer.Ordinal);
			foreach (KeyValuePair<string, string> h in request.GetHeaders() ?? new Dictionary<string, string>())
			{
				// Names are lower-cased before sorting, so two headers that differ only in case
				// collapse into one and the later value is kept.
				headers[h.Key.ToLowerInvariant()] = h.Value.Trim();
			}
			string signedHeaders = string.Join(";", headers.Keys);
			string payloadHash = request.GetHeader("x-amz-content-sha256") ?? Hex(SHA256.HashData(request.GetPostData() ?? new byte[0]));
			StringBuilder canonical = new StringBuilder();
			canonical.Append(request.GetRequestType()).Append('\n').Append(uri.AbsolutePath).Append('\n');
			foreach (KeyValuePair<string, string> q in query)
			{
				canonical.Append(q.Key).Append('=').Append(q.Value).Append('&');
			}
			if (query.Count > 0)
			{
				// Drops the '&' after the last pair; with no query the line stays empty.
				canonical.Length--;
			}
			canonical.Append('\n');
			foreach (KeyValuePair<string, string> h in headers)
			{
				canonical.Append(h.Key).Append(':').Append(h.Value).Append('\n');
			}
			// The blank line closes the header block before the signed-header list.
			canonical.Append('\n').Append(signedHeaders).Append('\n').Append(payloadHash);

			// Throws when x-amz-date was not set beforehand; its first eight characters, e.g.
			// "20240131" from "20240131T235959Z", begin the scope.
			string date = headers["x-amz-date"];
			string scope = date.Substring(0, 8) + "/" + request.GetRegion() + "/" + request.GetServiceNamespace() + "/aws4_request";
			string stringToSign = "AWS4-HMAC-SHA256\n" + date + "\n" + scope + "\n" + Hex(SHA256.HashData(Encoding.UTF8.GetBytes(canonical.ToString())));
			byte[] key = Encoding.UTF8.GetBytes("AWS4" + _secretKey);
			// The scope's four parts, date, region, service and "aws4_request", are chained
			// through HMAC in that order to derive the signing key.
			foreach (string part in scope.Split('/'))
			{
				key = HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(part));
			}
			string signature = Hex(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(stringToSign)));
			request.SetHeader("Authorization", "AWS4-HMAC-SHA256 Credential=" + _accessKey + "/" + scope + ", SignedHeaders=" + signedHeaders + ", Signature=" + signature);
		}

		private static string Hex(byte[] bytes)
		{
			// Lower-cased because the signature format wants lowercase hex.
			return Convert.ToHexString(bytes).ToLowerInvariant();
		}
	}

	public static class AWSCredentialsUtility
	{
		/// <summary>
		/// The x-amz-date header for now, e.g. "20240131T235959Z".
		/// </summary>
		public static KeyValuePair<string, string> GetAWSDateHeaderEntry()
		{
			return new KeyValuePair<string, string>("x-amz-date", DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture));
		}
	}
}
