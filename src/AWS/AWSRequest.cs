using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.AWS {
	public class AWSRequest {

		protected readonly Action<WWW> _callback;
		protected readonly Dictionary<string, string> _headers;
		protected byte[] _postData;
		protected readonly string _endPointURL;
		protected readonly Dictionary<string, string> _queryString;
		protected readonly string _serviceNamespace;
		protected readonly string _region;

		public AWSRequest(string endPointURL, byte[] postData, Dictionary<string, string> headers,
		                        Dictionary<string, string> queryString, Action<WWW> callback, bool bypassWWWCache) {

			_endPointURL = endPointURL;
			// _endPointURL is assigned first because the helper reads the field as well as its
			// parameter.
			ExtractServiceNamespaceAndRegion(_endPointURL, out _serviceNamespace, out _region);
			
			_headers = headers;
			_postData = postData;
			_callback = callback;
			_queryString = queryString;
			if (bypassWWWCache) {
				if (_queryString == null) {
					_queryString = new Dictionary<string, string>();
				}
				// A UTC timestamp, accurate to the second, is stored under a fixed key so that
				// URLs built in different seconds differ. A caller's dictionary is kept by
				// reference, so it receives this entry too.
				_queryString["aBcDxyZ"] = DateTime.UtcNow.ToString("yyyyMMddTHms");
			}
		}

		public AWSRequest(string endPointURL, byte[] postData, Dictionary<string, string> headers,
		                        Dictionary<string, string> queryString, Action<WWW> callback) : this(endPointURL, postData, headers, queryString, callback, false) {
		}
		
		/// <summary>
		/// Empty dictionaries let the header and query setters be used on this GET-only form.
		/// </summary>
		public AWSRequest(string endPointURL, Action<WWW> callback) : this(endPointURL, null, 
		                     new Dictionary<string, string>(), new Dictionary<string, string>(), callback) {
		}
		
		public EHTTPRequest GetRequestType() {
			if (_postData == null) {
				return EHTTPRequest.GET;
			} else {
				return EHTTPRequest.POST;
			}
		}
		
		public string GetServiceNamespace() {
			return _serviceNamespace;
		}
		
		public string GetRegion() {
			return _region;
		}
		
		public void SetQueryString(string key, string value) {
			_queryString[key] = value;
		}
		
		public string GetQueryString(string key) {
			string value = null;
			_queryString.TryGetValue(key, out value);
			return value;
		}
		
		public void RemoveQueryString(string key) {
			_queryString.Remove(key);
		}
		
		public void SetHeader(string key, string value) {
			_headers[key] = value;
		}

		public bool HaveHeader(string key) {
			return _headers.ContainsKey(key);
		}
		
		public string GetHeader(string key) {
			string value = null;
			if (_headers.ContainsKey(key)) {
				value = _headers[key];
			}
			return value;
		}

		public Dictionary<string, string> GetHeaders() {
			if(_headers != null && _headers.Count == 0) {
				return null;
			}
			return _headers;
		}	

		public void RemoveHeader(string key) {
			_headers.Remove(key);
		}
				
		public void SetPostData(byte[] data) {
			_postData = data;
		}

		public byte[] GetPostData() {
			return _postData;
		}
				
		public string GetFullURL() {
			if (_queryString != null && _queryString.Count > 0) {
				StringBuilder stringBuild = new StringBuilder(_endPointURL);
				stringBuild.Append('?');
				
				foreach (KeyValuePair<string, string> value in _queryString) {
					if (stringBuild[stringBuild.Length - 1] != '?') {
						stringBuild.Append('&');
					}
					stringBuild.Append(WWW.EscapeURL(value.Key));
					stringBuild.Append('=');
					stringBuild.Append(WWW.EscapeURL(value.Value));
				}
				return stringBuild.ToString();
			} else {
				return _endPointURL;
			}
		}

		/// <summary>
		/// Run this through StartCoroutine. The URL and headers are read when it first runs, so
		/// later changes do not reach the sent request. The callback gets the WWW once it is done,
		/// with or without an error.
		/// </summary>
		public virtual IEnumerator StartRequestCoroutine() {
			WWW www = null;
			string fullUrl = GetFullURL();
			var header = GetHeaders(); 
			
			www = new WWW(fullUrl, _postData, header);

			yield return www;
			if (_callback != null) {
				_callback(www);
			}
		}
		
		/// <summary>
		/// Both outputs stay empty unless the URL contains .amazonaws.com. The first matching
		/// branch wins: iam maps to us-east-1, s3-&lt;region&gt; yields that region, and s3 or
		/// s3-external-1 map to us-east-1.
		/// </summary>
		private void ExtractServiceNamespaceAndRegion(string endPointUrl, out string serviceNamespace, out string region) {
			int amazonDotComIndex = endPointUrl.IndexOf(".amazonaws.com");
			if (amazonDotComIndex != -1) {
				serviceNamespace = string.Empty;
				region = string.Empty;
				int iamIndex = _endPointURL.IndexOf("iam.amazonaws");

				int s3DashIndex = _endPointURL.IndexOf("s3-");
				int s3DotAmazonIndex = _endPointURL.IndexOf("s3.amazonaws.");
				int s3ExternalDotAmazonIndex = _endPointURL.IndexOf("s3-external-1.amazonaws");
				if (iamIndex > 0 && iamIndex < amazonDotComIndex) {
					serviceNamespace = "iam";
					region = "us-east-1";
				} else if (s3DashIndex > 0 && s3DashIndex < amazonDotComIndex && s3DashIndex != s3ExternalDotAmazonIndex) { // https://s3-ap-northeast-1.amazonaws.com/<BUCKETNAME>
					serviceNamespace = "s3";
					// For the URL above, s3DashIndex is 8, so the region runs from index 11 to the
					// .amazonaws.com dot, giving ap-northeast-1.
					region = _endPointURL.Substring(s3DashIndex + 3, amazonDotComIndex - s3DashIndex - 3);
				} else if ((s3DotAmazonIndex > 0 && s3DotAmazonIndex < amazonDotComIndex) || 
				           (s3ExternalDotAmazonIndex > 0 && s3ExternalDotAmazonIndex < amazonDotComIndex)) {
					// Either https://s3.amazonaws.com/<BUCKETNAME>/ or 
					// https://s3-external-1.amazonaws.com/<BUCKETNAME>/ for US Standard
					serviceNamespace = "s3";
					region = "us-east-1";
				} else {
					// http://sdb.amazonaws.com/ or https://sdb.amazonaws.com/ or https://dynamodb.us-east-1.amazonaws.com/
					int namespaceIndex = endPointUrl.IndexOf("://") + 3;
					if (namespaceIndex == 2) {
						// No namespace, protocol was not found.
						namespaceIndex = 0;
					}
					int i;
					for(i = namespaceIndex; i <= amazonDotComIndex; ++i) {
						if(endPointUrl[i] == '.') {
							serviceNamespace = endPointUrl.Substring(namespaceIndex, i - namespaceIndex);
							break;
						}
					}

					// A region exists only if that first dot lies before .amazonaws.com. The loop
					// never breaks, so the region ends at the last dot up to the .amazonaws.com
					// dot: us-east-1 for dynamodb, and nothing for sdb.
					if (i < amazonDotComIndex) {
						if (i > namespaceIndex) {
							int regionIndex = i + 1;
							for(i = regionIndex; i <= amazonDotComIndex; ++i) {
								if(endPointUrl[i] == '.') {
									region = endPointUrl.Substring(regionIndex, i - regionIndex);
								}
							}
						}
					}
				}
			} else {
				serviceNamespace = string.Empty;
				region = string.Empty;
			}
		}
	}

}
