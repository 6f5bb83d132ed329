/*
 * Loads one locally stored asset through a WWW request inside a coroutine and reports it under its
 * mapping file name.
 */
using System.Collections;
using UnityEngine;

namespace Fenrivel.AssetOnServer
{
	/// <summary>
	/// Asset Local Storage Request.
	/// Implemented with C# coroutine.
	/// </summary>
    public class AssetLocalStorageRequest
    {
        private string _fileName;

		private string _localFilePath;

        private AssetRequestCallback _callback;

        public AssetLocalStorageRequest(string fileName, string localFilePath, AssetRequestCallback callback)
        {
            _fileName = fileName;
            _localFilePath = localFilePath;
            _callback = callback;
        }

        public IEnumerator StartRequest()
        {
            WWW www = new WWW(_localFilePath);

            yield return www;

            if (_callback != null)
            {
                _callback(_fileName, www);
            }

        }
    }

}
