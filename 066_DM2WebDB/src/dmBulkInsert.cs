/*
 * Writes lines to a per-user temporary text file under the restore folder. The constructor fixes
 * the path, initialize creates the folder and opens the file, and setValuesOnFile appends lines.
 * After that, close closes the file, and dispose deletes it and clears all fields.
 * setValuesOnFile, close and dispose only take effect after initialize has run.
 */
using System;
using DM2WebLib.Utils;
using System.IO;
using DM2WebLib;
using DM2WebDB;

namespace DM2WebDB
{
	public class dmBulkInsert
	{
		string _fileNameWithPath;
		EvDebugDM2Wrapper _debug;
		string _loggedInUserGUID, _restorePathWithUserGUID, _fileName;
		TextFileWriter _txtWriterObj;
		bool isInit = false, hasException = false;
		
		/// <summary>
		/// A null or empty user GUID throws DM2Exception; otherwise the file name is a new GUID
		/// plus .txt, so each instance gets its own file.
		/// </summary>
		public dmBulkInsert(string UserGUID)
		{
			string methodName = "dmBulkInsert:Constructor";
			_debug = LogUtil.getLogger();
			if (!string.IsNullOrEmpty(UserGUID))
			{
				_loggedInUserGUID = UserGUID;
				if (_restorePathWithUserGUID == null)
					_restorePathWithUserGUID = dmConf.getRestoreFolderPath() + @"\" + _loggedInUserGUID;
				if (_fileName == null)
					_fileName = Guid.NewGuid().ToString() + ".txt";
				_debug.DebugLvl(methodName, 5, "Intializing...FileNameWithPath:[{0}]", FileNameWithPath);
			}
			else
			{
				hasException = true;
				throw new DM2WebLib.DM2Exception();
			}
		}

		public bool initialize()
		{
			if (hasException) return false;

			if (!string.IsNullOrEmpty(_restorePathWithUserGUID)
				&& !Directory.Exists(_restorePathWithUserGUID))
				{
					Directory.CreateDirectory(_restorePathWithUserGUID);
				}

			if (_txtWriterObj == null)
				_txtWriterObj = new TextFileWriter(_restorePathWithUserGUID, _fileName);
			isInit = true;
			// Returns what openFile reports, but isInit is already true, so later writes are
			// attempted even if opening failed.
			return _txtWriterObj.openFile(true);
		}

		public bool setValuesOnFile(string eachLine)
		{
			string methodName = "dmBulkInsert:setValuesOnFile";
			if(isInit)
			{
			_debug.DebugLvl(methodName, 5, "writing to file [{0}], eachLine: [{1}]", FileNameWithPath, eachLine);
			return _txtWriterObj.write(eachLine, false, true);
			}
			else
			{
				_debug.DebugLvl(methodName, 1, "DMBulkInsert not intialized correctly, hence returning from here{0}.", string.Empty);
				return isInit;
			}
		}

		public void close()
		{
			if (isInit)
				_txtWriterObj.close(null);
		}

		public void dispose()
		{
			if (isInit)
			{
				_txtWriterObj.delete();
				_fileNameWithPath = null;
				_debug = null;
				_loggedInUserGUID = null;
				_restorePathWithUserGUID = null;
				_fileName = null;
				_txtWriterObj = null;
				isInit = false;
				hasException = false;
			}
		}

		/// <summary>
		/// Built lazily from the restore folder, user GUID and file name on first read; the setter
		/// discards any value.
		/// </summary>
		public string FileNameWithPath
		{
			get
			{
				if (_fileNameWithPath == null)
				{
					_fileNameWithPath = dmConf.getRestoreFolderPath() + @"\" + _loggedInUserGUID + @"\" + _fileName;
				}
				return _fileNameWithPath;
			}
			set { }
		}
	}
}
