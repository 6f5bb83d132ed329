using Fenrivel.AWS;
using UnityEngine;
using Fenrivel.Config;

namespace Fenrivel.AssetOnServer
{
	/// <summary>
	/// Asset Request for AssetOnServerManager.
	/// </summary>
	public class AssetRequest
	{
		/// <summary>
		/// Holds one S3 download. The S3 path is the asset's build name, and the mapping file name
		/// is kept only to label the result.
		/// </summary>
		public AssetRequest(string file, string region, string bucket, string path, AWSS3 s3, AssetRequestCallback callback)
		{
			_file = file;
			_callback = callback;
			_s3 = s3;
			_region = region;
			_bucket = bucket;
			_path = path;
		}

		public void StartLoading()
		{
			_s3.Load(_region, _bucket, _path, OnFinishLoad);
		}

		/// <summary>
		/// Passes every result, failed or not, to the callback, tagged with that file name.
		/// </summary>
		private void OnFinishLoad(UnityEngine.WWW www)
		{
			if (_callback != null)
			{
				_callback(_file, www);
			}
		}

		#region Private
		private string _file;

		private AssetRequestCallback _callback;

		private AWSS3 _s3;

		private string _region;

		private string _bucket;

		private string _path;
		#endregion
	}
}
