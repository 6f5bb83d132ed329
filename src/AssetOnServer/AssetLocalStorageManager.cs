/*
 * Writes downloaded asset bytes to a folder under the persistent data path and reads them back
 * through file URLs. SaveAsset queues saves, and Update runs them one at a time as each one moves
 * through its own states. Loads start at once as coroutines on this component. Local files are
 * named by the asset's build name, and a file counts as present only if its size matches the
 * logical size in the mapping.
 */
using Fenrivel.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Fenrivel;
namespace Fenrivel.AssetOnServer
{
    public class AssetLocalStorageManager : MonoBehaviour
    {
        private string _storagePathWithFileProtocol;

        private Queue<AssetSaveProcess> _saveProcessQueue;

        private AssetSaveProcess _currentSaveProcess;

        private bool _isInitialize;

		private AssetOnServerManager _assetOnServerManager;

		public string m_storagePath { get; private set; }


        /// <summary>
        /// Only queues the bytes; nothing is written until a later Update starts this process, so
        /// IsThereAssetInLocal stays false until then.
        /// </summary>
        public void SaveAsset(AssetInfo assetInfo, byte[] content)
        {
            string localFilePath = GetLocalFilePath(assetInfo);
            AssetSaveProcess saveProcess = new AssetSaveProcess(localFilePath, content);
            _saveProcessQueue.Enqueue(saveProcess);
        }


        public bool IsThereAssetInLocal(AssetInfo assetInfo)
        {
            string localFilePath = GetLocalFilePath(assetInfo);
            FileInfo fi = new FileInfo(localFilePath);
            // A missing file, a partial file or one of a different size all count as absent, so
            // the caller fetches the asset from the server again.
            return fi.Exists && fi.Length == assetInfo.m_logicalFileSizeInBytes;
        }

        public EDetermineEnoughSpace IsThereEnoughSpaceForThisLogicalSize(long logicalSize)
        {
            long freeSpace = DiskSpace.GetPhysicalFreeSpace(m_storagePath);
            
            // A negative result from DiskSpace is treated as unknown free space.
            if (freeSpace < 0)
            { 
                return EDetermineEnoughSpace.CANNOT_DETEMINE;
            }

            // Requires ten percent headroom. For a 1000-byte asset, 1100 free bytes or more is
            // enough and 1099 is not.
            if (freeSpace >= 1.1 * logicalSize)
            {
                return EDetermineEnoughSpace.ENOUGH_SPACE;
            }
            return EDetermineEnoughSpace.NOT_ENOUGH_SPACE;
        }

        public void LoadAssetInLocalStorage(AssetInfo assetInfo, AssetRequestCallback callback)
        {
            string localFileUrl = GetLocalFileUrl(assetInfo);
            AssetLocalStorageRequest request = new AssetLocalStorageRequest(assetInfo.m_fileName, localFileUrl, callback);
            StartCoroutine(request.StartRequest());
        }


        #region MonoBehaviour
        void Awake()
        {
            _isInitialize = false;
            _saveProcessQueue = new Queue<AssetSaveProcess>();
            // Assets are stored under Application.persistentDataPath in the AssetLocalStorage folder.
            m_storagePath = Application.persistentDataPath + Path.DirectorySeparatorChar + "AssetLocalStorage";
            if (Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.WindowsWebPlayer ||
                Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WP8Player)
            {
                _storagePathWithFileProtocol = "file:///" + m_storagePath;
            }
            else
            {
                _storagePathWithFileProtocol = "file://" + m_storagePath;
            }
        }

        #endregion

        #region Private
        private string GetLocalFileUrl(AssetInfo assetInfo)
        {
            return _storagePathWithFileProtocol + Path.DirectorySeparatorChar + assetInfo.m_buildName;
        }

        private string GetLocalFilePath(AssetInfo assetInfo)
        {
            return m_storagePath + Path.DirectorySeparatorChar + assetInfo.m_buildName;
        }

        void Update()
        {
            // A new process is taken only after the previous one has ended, so saves never
            // overlap. The dequeued process is handled in the same frame.
            if (_currentSaveProcess == null && _saveProcessQueue.Count > 0)
            {
                _currentSaveProcess = _saveProcessQueue.Dequeue();
            }

            if (_currentSaveProcess != null)
            {
                // States not listed here are left alone, so a save in progress keeps the slot
                // until it reports finish or failure.
                switch (_currentSaveProcess.m_state)
                {
                    case ESaveProcessState.IDLE:
                        _currentSaveProcess.StartSaveProcess();
                        break;
                    case ESaveProcessState.FINISH_SAVING:
                        _currentSaveProcess = null;
                        break;
                    case ESaveProcessState.FAIL_SAVING:
                        // A failed save is logged and dropped without a retry.
                        Debug.LogException(_currentSaveProcess.m_saveFileException);
                        _currentSaveProcess = null;
                        break;
                }
            }
        }

        #endregion
    }
}
