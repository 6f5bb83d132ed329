using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.AWS {
    public class AWSS3 {
        private string _defaultRegion;
        private MonoBehaviour _awsBehaviour;
        private AWSCredentials _credential;
        private static readonly string _emptyHashString;

        public AWSS3(string defaultRegion, AWSCredentials credential, MonoBehaviour awsBehaviour) {
            _defaultRegion = defaultRegion;
            _credential = credential;
            _awsBehaviour = awsBehaviour;
        }

        /// <summary>
        /// Computes, once, the lowercase hex SHA-256 of the empty string. A GET carries no body, so
        /// this is the payload hash sent in x-amz-content-sha256.
        /// </summary>
        static AWSS3() {
            using (SHA256 sha = SHA256.Create()) {
                byte[] hashResult = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(string.Empty));
                StringBuilder hashResultStr = new StringBuilder();
                for (int i = 0; i < hashResult.Length; ++i) {
                    hashResultStr.AppendFormat("{0:x2}", hashResult[i]);
                }
                _emptyHashString = hashResultStr.ToString();
            }
        }

        public string m_defaultRegion {
            get { return _defaultRegion; }
        }

        /// <summary>
        /// us-east-1 gives s3.amazonaws.com, and eu-west-1 gives s3-eu-west-1.amazonaws.com.
        /// AWSRequest parses these same forms back into namespace s3 and the region.
        /// </summary>
        private string GetHost(string region) {
            StringBuilder hostStr = new StringBuilder();
            hostStr.Append("s3");
            if (region == "us-east-1") {
                hostStr.Append(".amazonaws.com");
            } else {
                hostStr.Append('-');
                hostStr.Append(region);
                hostStr.Append(".amazonaws.com");
            }
            
            return hostStr.ToString();
        }

        private string GetEndPoint(string host, string bucketName, string path) {
            StringBuilder endPointStr = new StringBuilder();
            endPointStr.Append("https://");
            endPointStr.Append(host);
            endPointStr.Append('/');
            endPointStr.Append(bucketName);
            endPointStr.Append('/');
            endPointStr.Append(path);
            return endPointStr.ToString();
        }
        public void LoadInDefaultRegion(string bucketName, string path, Action<WWW> callback) {
            Load(_defaultRegion, bucketName, path, callback, false);
        }

        public void LoadInDefaultRegion(string bucketName, string path, Action<WWW> callback, bool byPassCache) {
            Load(_defaultRegion, bucketName, path, callback, byPassCache);
        }

        public void Load(string region, string bucketName, string path, Action<WWW> callback) {
            Load(region, bucketName, path, callback, false);
        }

        public void Load(string region, string bucketName, string path, Action<WWW> callback, bool byPassCache) {
            string host = GetHost(region);
            string endPoint = GetEndPoint(host, bucketName, path);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("x-amz-content-sha256", _emptyHashString);
            KeyValuePair<string, string> dateHeader = AWSCredentialsUtility.GetAWSDateHeaderEntry();
            headers.Add(dateHeader.Key, dateHeader.Value);
            headers.Add("host", host);
            // Null post data makes this a GET, and the query dictionary stays null unless
            // byPassCache adds the timestamp entry.
            AWSRequest request = new AWSRequest(endPoint, null, headers, null, callback, byPassCache);
            // Signing is called after every header is in place and before the coroutine starts.
            _credential.AddAuthorizationSignature(ref request);
            // The coroutine runs on _awsBehaviour, so it stops if that component's object is
            // destroyed.
            _awsBehaviour.StartCoroutine(request.StartRequestCoroutine());
        }
    }
}
