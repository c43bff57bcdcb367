/*
 * Keeps a rolling set of per-session text log files under persistentDataPath/LanternLogs. The
 * constructor creates the folder and syncs a PlayerPrefs counter to the actual file count. It also
 * records existing file paths newest first, then opens a new session file. Each write is flushed
 * at once and also collected in an in-memory string. Reading the newest file or uploading closes
 * the writer, and WriteMessageToLogFile ignores messages after that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace DRARITEC.PatrolQuest.Log
{
    public class SaveLogs
    {
        private const int MaxLogFilesCount = 10;
        
		private const string _saveLogsCount = "saveLogsCount";
		private const string _saveLogsFolder = "/LanternLogs";

        private StreamWriter _streamWriter;
				private string currentLog;

				private string targetFilePath;
				private DirectoryInfo directoryInfo;

				public List<string> LogFileNames { get; private set; }

				public int SaveLogFileCount
				{
						get { return GetSaveLogFilesCount(); }
				}

				public SaveLogs()
				{
					string logFilePath = Application.persistentDataPath + _saveLogsFolder;
					if (!Directory.Exists(logFilePath))
					{
						Directory.CreateDirectory(logFilePath);
					}
					InitLogFilesCount();
					InitFileStream();
				}

		private void InitFileStream()
        {
			// The check passes at 10 or more files. The oldest is deleted before the new one is
			// created, so a fresh start keeps at most 10 files.
			if (GetSaveLogFilesCount() > MaxLogFilesCount - 1)
            {
                DeleteOldestSaveLogFile();
            }

			// Named by time to the second. Two sessions starting in the same second append to the
			// same file.
			targetFilePath = Application.persistentDataPath + string.Format("/LanternLogs/log_{0}.txt",DateTime.Now.ToString ("dd-MM_HH-mm-ss"));
			_streamWriter = File.AppendText(targetFilePath);
            IncrementSaveLogFilesCount();
        }

		private void InitLogFilesCount()
		{
			directoryInfo = new DirectoryInfo (Application.persistentDataPath + _saveLogsFolder);
			// Runs before InitFileStream, so LogFileNames lists only earlier sessions and never
			// includes the current file.
			SetSaveLogFilesCount(directoryInfo.GetFiles().Count());
			var files = directoryInfo.GetFiles().OrderByDescending(file => file.CreationTime).ToArray();

			LogFileNames = new List<string>();
			foreach (var file in files)
			{
				LogFileNames.Add(file.FullName);
			}
		}

        private void SetSaveLogFilesCount(int count)
        {
            PlayerPrefs.SetInt(_saveLogsCount, count);
        }

        private void IncrementSaveLogFilesCount()
        {
            PlayerPrefs.SetInt(_saveLogsCount, GetSaveLogFilesCount() + 1);
        }

        private void DecrementSaveLogFilesCount()
        {
            PlayerPrefs.SetInt(_saveLogsCount, GetSaveLogFilesCount() - 1);
        }

        private int GetSaveLogFilesCount()
        {
            return PlayerPrefs.GetInt(_saveLogsCount);
        }

        private void DeleteOldestSaveLogFile()
        {
			DirectoryInfo directory = new DirectoryInfo (Application.persistentDataPath + _saveLogsFolder);
			FileInfo[] fi = directory.GetFiles ();
			if (fi.Length > 0) {
				FileInfo disfile = fi.ToArray ().OrderBy (p => p.CreationTime).First ();
				disfile.Delete ();
				DecrementSaveLogFilesCount ();
			}
        }

		public void WriteMessageToLogFile(string str)
		{
			// Once FinishWrite has run, the writer is null and messages are dropped, both from the
			// file and from currentLog.
			if (_streamWriter != null) 
			{
				currentLog += "\\n"+str;
				_streamWriter.WriteLine(str);
				_streamWriter.Flush();
			}
		}

		private string GetLogData(string selectedlog)
		{
			var infoArray = GetLogDirectoryInfo().GetFiles();
			// First throws if no file in the folder has exactly this full path.
			var file = infoArray.First(p => p.FullName == selectedlog);
			var path = file.FullName;
			// The newest file by creation time is taken to be the one being written. Reading it
			// closes the writer so the read sees flushed content.
			var currentFile = GetLogDirectoryInfo().GetFiles().ToArray().OrderBy(p => p.CreationTime).Last();
			if (file.Name == currentFile.Name)
			{
				FinishWrite();
			}
			var sr = new StreamReader(path);
			var data = sr.ReadToEnd();
			sr.Dispose();
			sr.Close();
			return data;
		}

		public string LoadCurrentLog()
		{
			return currentLog;
		}

		public string ReadLogFile(string selectedlog)
		{
			return GetLogData(selectedlog);
		}

		public DirectoryInfo GetLogDirectoryInfo()
		{
			return new DirectoryInfo (Application.persistentDataPath + _saveLogsFolder);
		}

		public void FinishWrite()
		{
			if (_streamWriter != null) 
			{
				_streamWriter.Dispose ();
				_streamWriter.Close ();
				_streamWriter = null;
			}
		}

		/// <summary>
		/// A coroutine that must be started with StartCoroutine. It always closes the writer first,
		/// then picks the current session file when isCurrent is set. The body is sent as UTF-8 via
		/// PUT with the file name on the first line. The outcome is only logged.
		/// </summary>
		public IEnumerator UploadToServer(string selectedlog, bool isCurrent = false)
		{
			FinishWrite();
			var fileName = isCurrent ? targetFilePath : selectedlog;
			var data = GetLogData(fileName);
			var targetUrl = "http://testlogs.example/save.py";

			data = fileName + "\r\n" + data;
			var request = UnityWebRequest.Put(targetUrl, System.Text.Encoding.UTF8.GetBytes(data));
			yield return request.Send();
			if (request.isError)
			{
				Debug.Log("Error:\n" + request.error);
			}
			else
			{
				Debug.Log("Form upload complete! " + System.Text.Encoding.UTF8.GetString(request.downloadHandler.data));
				Debug.Log("Log lenght: " + data.Length);
			}
		}
    }
}
