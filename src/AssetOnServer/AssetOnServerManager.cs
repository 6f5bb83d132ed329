/*
 * Resolves named assets to loaded objects by fetching a JSON file mapping from S3 and then each
 * asset from local storage or from S3. GetAsset never waits: it returns a cached object when one
 * exists, and otherwise starts a load and returns null, so callers poll until it succeeds. A set
 * of in-flight names stops duplicate requests. The mapping and asset loads end in callbacks that
 * fill the mapping or the cache and write downloaded bytes to local storage.
 */
using Fenrivel.AWS;
using System;
using System.Collections.Generic;
using Fenrivel.Config;
using UnityEngine;
using Fenrivel.Utility;
using Fenrivel.Version;
using JsonFx.Json;

namespace Fenrivel.AssetOnServer
{
	/// <summary>
	/// Asset On Server Manager.
	/// Using JSON file Mapping
	/// 
    /// How to define Asset using JSON files.
    /// 
    /// {
    ///  "fileName" : {
    ///     "fn"    : "fileName",      // Asset file name.
    ///     "bn"                       // Build Name
    ///     "fsize" : // Logical File Size
    ///   }
    ///  }
    /// 
	/// Behaviour
	///  - Asset will be discarded when the game terminated.
	/// </summary>
    public class AssetOnServerManager
    {
        /// <summary>
        /// fileMapping's name.
        /// </summary>
        private static string _version;

		private static Fenrivel.Version.BundleVersion _bv;

        private static string _mapping_file_name;

        /// <summary>
        /// The name is built lazily from the bundle version read from Resources and then reused.
        /// For example, a version of 1.2 gives fileMapping1.2.json.
        /// </summary>
        public static string MAPPING_FILE_NAME
        {
            get
            {
                if (_bv == null || _version != _bv.m_version)
                {
                    _bv = Version.BundleVersion.LoadBundleVersionFromResources();
                    _version = _bv.m_version;
                    _mapping_file_name = "fileMapping" + _version + ".json";
                }
                return _mapping_file_name;
            }
        }

		private AWSS3 _s3;

		private AssetOnServerConfig _config;

        /// <summary>
        /// Mapping of filess
        /// </summary>
        private Dictionary<string, AssetInfo> _fileMapping;

		/// <summary>
		/// Cach remain in there until game terminates.
		/// Don't call Resources.UnloadAsset.
		/// </summary>
		private Dictionary<string, object> _cachAsset;

		/// <summary>
		/// Set of loading file name.
		/// </summary>
		private HashSet<string> _loadingFile;

        private AssetLocalStorageManager _assetLocalStorageManager;

        /// <summary>
        /// Null until the mapping has loaded; after that, the sum of every entry's logical size.
        /// </summary>
        public long? m_logicalTotalFileSize
        {
            get
            {
                if (_fileMapping != null)
                {
                    long sum = 0;
                    foreach (AssetInfo file in _fileMapping.Values)
                    {
                        sum += file.m_logicalFileSizeInBytes;
                    }
                    return sum;
                }

                return null;
            }

        }


        /// <summary>
        /// Maximum Cach Count
        /// </summary>
        private int _maxCachCount;

        /// <summary>
        /// Null while the mapping is not loaded. True when the total size fits with the storage
        /// manager's headroom, or when free space cannot be determined.
        /// </summary>
        public bool? m_isThereEnoughSpaceForSavingDownloadedAsset
        {
            get
            {
                long? totalFileSize = m_logicalTotalFileSize;
                if (totalFileSize != null)
                {
                    EDetermineEnoughSpace space = _assetLocalStorageManager.IsThereEnoughSpaceForThisLogicalSize(totalFileSize.Value);
                    return space == EDetermineEnoughSpace.ENOUGH_SPACE || space == EDetermineEnoughSpace.CANNOT_DETEMINE;
                }
                return null;
            }
        }

		/// <summary>
		/// Asset Server Manager
		/// Loading assets mapped in FILE_MAPPING.JSON.
		/// The mapping is name - path mapping.
		/// </summary>
		/// <param name="config"></param>
		/// <param name="s3"></param>
		/// <param name="monoCallback"></param>
		public AssetOnServerManager(AssetOnServerConfig config, AWSS3 s3, MonoCallback monoCallback) : this(config, s3, monoCallback, int.MaxValue)
		{
		}

        /// <summary>
        /// The mapping download starts here, before any GetAsset call, and the storage component is
        /// created on a new GameObject. maxCach caps the in-memory cache; the other constructor
        /// passes int.MaxValue, so eviction effectively never runs.
        /// </summary>
        public AssetOnServerManager(AssetOnServerConfig config, AWSS3 s3, MonoCallback monoCallback, int maxCach)
		{
			_config = config;
			_s3 = s3;
			_cachAsset = new Dictionary<string, object>();
			_loadingFile = new HashSet<string>();
			_fileMapping = null;
			LoadMappingFile();

            GameObject go = new GameObject("AssetOnServerBehaviour", typeof(AssetLocalStorageManager));
            _assetLocalStorageManager = go.GetComponent(typeof(AssetLocalStorageManager)) as AssetLocalStorageManager;

			// Releasing on quit destroys cached textures and audio clips, because Unity objects
			// are not freed along with the dictionary.
			monoCallback.me_onApplicationQuit += ReleaseAsset;

            _maxCachCount = maxCach;
        }


		/// <summary>
		/// Return mapping.
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, AssetInfo> GetFileMapping()
		{
			if (_fileMapping == null)
			{
				LoadMappingFile();
			}
			return _fileMapping;
		}

		/// <summary>
		/// Get Asset.
		/// Return null if there is no asset.
		/// </summary>
		/// <param name="file"> File name </param>
		/// <returns></returns>
		public object GetAsset(string file)
		{
			// A hit is returned only when the mapping is loaded and still lists the name.
			if (_fileMapping != null && _fileMapping.ContainsKey(file) && _cachAsset.ContainsKey(file))
			{
				return _cachAsset[file];
			}

			// Until the mapping arrives, every call just requests it again (ignored while a
			// request is in flight) and returns null.
			if ((_fileMapping == null))
			{
				LoadMappingFile();
			}
			else if (_fileMapping.ContainsKey(file) && !_loadingFile.Contains(file) && _assetLocalStorageManager.IsThereAssetInLocal(_fileMapping[file]))
			{
                // This access time decides which entry is evicted first when the cache is full.
                _fileMapping[file].m_accessTimeStamp = DateTime.Now;
				_loadingFile.Add(file);
				_assetLocalStorageManager.LoadAssetInLocalStorage(_fileMapping[file], LoadFileCallback);
			}
            else if (_fileMapping.ContainsKey(file))
            {
                // Reached when the file is not stored locally or is already loading; in the second
                // case LoadFileFromServer sees the in-flight name and does nothing. A name missing
                // from the mapping starts no load.
                _fileMapping[file].m_accessTimeStamp = DateTime.Now;
                LoadFileFromServer(file);
            }
			return null;
		}
		
		/// <summary>
		/// Load File specified in mapping from server.
		/// </summary>
		/// <param name="file"></param>
		private void LoadFileFromServer(string file)
		{
			// The guard lets repeated calls for one name start at most one request. The path in
			// the bucket is the asset's build name.
			if (_fileMapping != null && _fileMapping.ContainsKey(file) && !_loadingFile.Contains(file))
			{
				AssetRequest request = new AssetRequest(file, _config.m_awsS3Region, _config.m_awsS3BucketName, _fileMapping[file].m_buildName, _s3, LoadFileCallback);
				request.StartLoading();
				_loadingFile.Add(file);
			}
		}

        /// <summary>
        /// Load Mapping File.
        /// </summary>
        private void LoadMappingFile()
        {
            // The mapping's own file name goes into the same in-flight set as the assets, so only
            // one mapping request runs at a time.
            if (_fileMapping == null && !_loadingFile.Contains(MAPPING_FILE_NAME))
            {
                _loadingFile.Add(MAPPING_FILE_NAME);
                _s3.Load(_config.m_awsS3Region, _config.m_awsS3BucketName, MAPPING_FILE_NAME, LoadFileMappingCallback, true);
            }
        }

        private bool IsTextureFile(string file)
        {
            // These are case-sensitive suffix tests, so a name ending in .PNG falls through to raw
            // bytes in CacheAsset.
            return file.EndsWith(".png") || file.EndsWith(".jpg");
        }

        private bool IsAudioFile(string file)
        {
            return file.EndsWith(".ogg") || file.EndsWith(".mp3");
        }

        private bool IsTextFile(string file)
        {
            return file.EndsWith(".json") || file.EndsWith(".txt") || file.EndsWith(".xml");
        }

        private void LoadFileMappingCallback(WWW www)
        {
            // The in-flight mark is cleared on failure too, so the next GetAsset retries the
            // download; after a failure the mapping stays null.
            _loadingFile.Remove(MAPPING_FILE_NAME);
            if (string.IsNullOrEmpty(www.error))
            {
                Dictionary<string, object> jsonDict = JsonReader.Deserialize(www.text) as Dictionary<string, object>;

                _fileMapping = new Dictionary<string, AssetInfo>();
                foreach (KeyValuePair<string, object> kvp in jsonDict)
                {
                    // Each top-level key is the name GetAsset is called with, and its object holds
                    // the fn, bn and fsize fields.
                    _fileMapping.Add(kvp.Key, AssetInfo.ReadJsonDict(kvp.Value as Dictionary<string, object>));
                }
            }
        }

        /// <summary>
        /// Cache asset from www.
        /// </summary>
        private void CacheAsset(string file, WWW www, Dictionary<string, AssetInfo> fileMapping, int maxCachCount, ref Dictionary<string, object> cache)
        {
            // Eviction happens before insertion, so the cache does not grow past its limit.
            if (cache.Count >= _maxCachCount)
            {
                RemoveCachAssetWithLestAccessTimestamp(fileMapping, maxCachCount, ref cache);
            }

            // Textures and audio clips are stored as Unity objects, text files as strings, and
            // anything else as raw bytes.
            if (IsTextureFile(file))
            {
                cache[file] = www.texture;
            }
            else if (IsAudioFile(file))
            {
                cache[file] = www.audioClip;
            }
            else if(IsTextFile(file))
            {
                cache[file] = www.text;
            }
            else
            {
                cache[file] = www.bytes;
            }
        }

        /// <summary>
        /// Remove Cached Asset with Lest Access Timestamp.
        /// Call this function before you add new cach Asset.
        /// </summary>
        private void RemoveCachAssetWithLestAccessTimestamp(Dictionary<string, AssetInfo> fileMapping, int maxCacheCount, ref Dictionary<string, object> cache)
        {
            // Scans all cached keys for the oldest access time, and the strict comparison keeps
            // the first of equal times. Example: of entries last accessed at times 5 and 3, the
            // one at 3 is removed. Only Unity objects are destroyed; strings and byte arrays are
            // simply dropped.
            if (fileMapping != null && cache.Count >= maxCacheCount)
            {
                string removeKey = string.Empty;
                DateTime leastAccessTimestamp = DateTime.MaxValue;
                foreach (string key in cache.Keys)
                {
                    if (fileMapping[key].m_accessTimeStamp < leastAccessTimestamp)
                    {
                        leastAccessTimestamp = fileMapping[key].m_accessTimeStamp;
                        removeKey = key;
                    }
                }

                object willRemoveObject = cache[removeKey];
                cache.Remove(removeKey);
                if (willRemoveObject is UnityEngine.Object)
                {
                    UnityEngine.Object.Destroy(willRemoveObject as UnityEngine.Object);
                }
            }
        }

        /// <summary>
        /// Load File callback.
        /// </summary>
        private void LoadFileCallback(string file, WWW www)
        {
            // Server loads and local loads both end here. The in-flight mark is cleared first, so
            // a later GetAsset can retry after a failure.
            _loadingFile.Remove(file);
            if (string.IsNullOrEmpty(www.error))
            {
                CacheAsset(file, www, _fileMapping, _maxCachCount, ref _cachAsset);

                EDetermineEnoughSpace determineEnoughSpace = _assetLocalStorageManager.IsThereEnoughSpaceForThisLogicalSize(_fileMapping[file].m_logicalFileSizeInBytes);
                // A file loaded from local storage already matches on disk, so it is not saved
                // again. Unknown free space is treated as enough.
                if (_assetLocalStorageManager.IsThereAssetInLocal(_fileMapping[file]) == false &&
                    (determineEnoughSpace == EDetermineEnoughSpace.ENOUGH_SPACE || determineEnoughSpace == EDetermineEnoughSpace.CANNOT_DETEMINE))
                {
                    
					_assetLocalStorageManager.SaveAsset(_fileMapping[file], www.bytes);
                    
                }
                else if (determineEnoughSpace == EDetermineEnoughSpace.NOT_ENOUGH_SPACE)
                {
                    // The warning depends only on the space check, so it also appears when the
                    // file already exists locally.
                    Debug.LogWarning("Not enough space");
                }
            }
            else
            {
                Debug.LogError(www.error);
            }
        }

		/// <summary>
		/// Release asset
		/// </summary>
		private void ReleaseAsset()
		{
			if (_fileMapping != null)
			{
				_fileMapping.Clear();
				_fileMapping = null;
			}
			if (_cachAsset != null)
			{
				foreach (object asset in _cachAsset.Values)
				{
					UnityEngine.Object unityObject = asset as UnityEngine.Object;
					if (unityObject != null)
					{
						// DestroyImmediate frees each texture and clip at once during quit.
						UnityEngine.Object.DestroyImmediate(unityObject);
					}
				}
			}
			if (_cachAsset != null)
			{
				_cachAsset.Clear();
				_cachAsset = null;
			}
			if (_loadingFile != null)
			{
				_loadingFile.Clear();
				_loadingFile = null;
			}

			Debug.Log("Release Asset in AssetOnServerManager");
		}
    }
}
