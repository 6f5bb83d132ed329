/*
 * Writes a byte array to a file on a thread-pool worker and reports progress through a
 * lock-guarded state and exception that other threads can poll. StartSaveProcess marks the job
 * queued and hands SaveProcess to the pool. The worker moves the state to SAVING, then to
 * FINISH_SAVING, or to FAIL_SAVING with the caught exception stored. A failed job can be started
 * again; a finished one cannot.
 */
using System;
using System.IO;
using System.Threading;

namespace Fenrivel.AssetOnServer {
	public class AssetSaveProcess {
		private ESaveProcessState _state;
		private Exception _exception = null;

		private object _lockKey = new object();

		private string _filePathName;
		private byte[] _content;

		public AssetSaveProcess(string filePathName, byte[] content) {
			_filePathName = filePathName;
			_content = content;
		}

		public ESaveProcessState m_state {
			get {
				lock (_lockKey) {
					return _state;
				}
			}
			set {
				lock (_lockKey) {
					_state = value;
				}
			}
		}

		public Exception m_saveFileException {
			get {
				lock (_lockKey) {
					return _exception;
				}
			}
			set {
				lock (_lockKey) {
					_exception = value;
				}
			}
		}


		public void StartSaveProcess() {
			// Only idle or failed jobs start, so calls made while queued, saving or finished do
			// not launch a second writer.
			if (m_state == ESaveProcessState.IDLE || m_state == ESaveProcessState.FAIL_SAVING) {
				// State is set before queuing, so the worker's SAVING or later state is never
				// overwritten by QUEUED_THREAD.
				ESaveProcessState previousState = m_state;
				m_state = ESaveProcessState.QUEUED_THREAD;
				if (!ThreadPool.QueueUserWorkItem(new WaitCallback(SaveProcess))) {
					// If the pool refuses the work item, the earlier state is put back so a later
					// call can retry.
					m_state = previousState;
				}
			}
		}


		private void SaveProcess(object obj) {
			m_state = ESaveProcessState.SAVING;

			try {
				string directory = Path.GetDirectoryName(_filePathName);
				if (!Directory.Exists(directory)) {
					Directory.CreateDirectory(directory);
				}

				// FileMode.Create truncates any existing file, so afterwards it holds exactly
				// _content.
				using (FileStream fs = new FileStream(_filePathName, FileMode.Create)) {
					using (BinaryWriter writer = new BinaryWriter(fs)) {
						writer.Write(_content);
					}
				}
				m_state = ESaveProcessState.FINISH_SAVING;
			} catch (Exception exc) {
				m_saveFileException = exc;
				m_state = ESaveProcessState.FAIL_SAVING;
			}
		}
	}
}
