/*
 * Gives subclasses a shared abstract base. Subclasses implement the scan, backup, restore and
 * stream operations declared abstract here, while the concrete members keep a string option bag,
 * named value lists, error state and four event slots. Callers store options through the
 * Set*Properties helpers, and code reads them back through the typed GetProperty overloads and
 * getters, which fall back to defaults on missing or unparsable text. ResetPropertiesIterator must
 * run before GetNextProperty walks the options. The last-error string is per thread, while the
 * server error record and the enumerated-lists collection are static and so shared by every
 * instance and thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using MileRelInterfaceNamespace;
using CVSPUtilsNamespace;

namespace DalriNia
{
    /// <summary>
    /// Subclasses supply every abstract operation; none of the concrete members here call them, so
    /// they only store and read shared state.
    /// </summary>
    public abstract class MileRel : MileRelInterface
    {
        /// <summary>
        /// 131072 bytes is 128 KiB; it is protected so subclasses can size read buffers with it.
        /// </summary>
        protected const int DEFAULT_READ_BUFFER_SIZE = 131072;

        /// <summary>
        /// Every typed setter stores its value here as text, and the typed getters parse that text
        /// back.
        /// </summary>
        private Dictionary<string, string> m_properties = new Dictionary<string, string>();
        /// <summary>
        /// Lists are stored by reference, so changes a caller makes to a list after SetPropertyList
        /// show up here.
        /// </summary>
        private Dictionary<string, ArrayList> m_propertyValues = new Dictionary<string, ArrayList>();

        /// <summary>
        /// Read by isObjectSkipped; this class never sets it, so whoever sets it owns its meaning.
        /// </summary>
        public bool m_skippedObject = false;

        /// <summary>
        /// Backing delegates for the four events; null means no subscriber, and each On* method
        /// checks for null before invoking.
        /// </summary>
        private BackupObjectFailedEventHandler m_backupObjectFailedEventHandler = null;
        private RestoreObjectFailedEventHandler m_restoreObjectFailedEventHandler = null;
        private RestoreObjectSucceededEventHandler m_restoreObjectSucceededEventHandler = null;
        private RestoreObjectSkippedEventHandler m_restoreObjectSkippedEventHandler = null;

        // shared methods
        public abstract bool Initialize();

        public abstract bool Scan(string spPath, out object scanHandle);
        public abstract bool GetNextForScan(object scanHandle, out string spPath);
        
        public abstract bool CheckIfObjectExists(string spPath);
        public abstract string GetContentPath(string spPathXml);
        
        public abstract bool PreBackup(string spPath);
        public abstract bool Backup(string spPath);
        public abstract bool PostBackup(string spPath);

        public abstract bool GetNextForBackup(out string spPath, out CVSPObjectInfo info);

        public abstract bool CleanUp();

        public abstract bool PreRestore(string spPath);
        public abstract bool Restore(string spPath);
        public abstract bool PostRestore(string spPath);

        public abstract bool OpenForBackup(string spPath);
        public abstract bool OpenForRestore(string spPath);

        public abstract bool Read(out int bufferType, out string bufferName, out int bufferSize, out byte[] buffer);
        public abstract bool Write(int bufferType, string bufferName, int bufferSize, byte[] buffer);

        public abstract bool Close();
        /// <summary>
        /// Static and public, so every instance and thread shares one list; GetEnumeratedLists
        /// returns this same reference, not a copy.
        /// </summary>
        public static ArrayList m_EnumeratedLists = new ArrayList();

        public ArrayList GetEnumeratedLists()
        {
            return m_EnumeratedLists;
        }

        /// <summary>
        /// Lock-free accessors take a snapshot, build the new delegate and publish it with
        /// CompareExchange only if the field still holds the snapshot; if another thread changed it
        /// in between, the loop retries on the fresh value, so no concurrent subscription is lost.
        /// </summary>
        public event BackupObjectFailedEventHandler BackupObjectFailed
        {
            add
            {
                BackupObjectFailedEventHandler snapshot;
                BackupObjectFailedEventHandler newEventHandler;

                do
                {
                    snapshot = m_backupObjectFailedEventHandler;
                    // Delegate.Combine treats a null snapshot as empty, so the first subscriber
                    // simply becomes the handler.
                    newEventHandler = (BackupObjectFailedEventHandler)System.Delegate.Combine(snapshot, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_backupObjectFailedEventHandler,
                                                                          newEventHandler, snapshot) != snapshot);
            }
            remove
            {
                BackupObjectFailedEventHandler snapshot;
                BackupObjectFailedEventHandler newEventHandler;

                do
                {
                    snapshot = m_backupObjectFailedEventHandler;
                    // Removing the last subscriber yields null, which returns the event to its
                    // no-subscriber state.
                    newEventHandler = (BackupObjectFailedEventHandler)System.Delegate.Remove(snapshot, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_backupObjectFailedEventHandler,
                                                                          newEventHandler, snapshot) != snapshot);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern as BackupObjectFailed, over the restore-failure delegate.
        /// </summary>
        public event RestoreObjectFailedEventHandler RestoreObjectFailed
        {
            add
            {
                RestoreObjectFailedEventHandler snapshot;
                RestoreObjectFailedEventHandler newEventHandler;

                do
                {
                    snapshot = m_restoreObjectFailedEventHandler;
                    newEventHandler = (RestoreObjectFailedEventHandler)System.Delegate.Combine(snapshot, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_restoreObjectFailedEventHandler,
                                                                          newEventHandler, snapshot) != snapshot);
            }
            remove
            {
                RestoreObjectFailedEventHandler snapshot;
                RestoreObjectFailedEventHandler newEventHandler;

                do
                {
                    snapshot = m_restoreObjectFailedEventHandler;
                    newEventHandler = (RestoreObjectFailedEventHandler)System.Delegate.Remove(snapshot, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_restoreObjectFailedEventHandler,
                                                                          newEventHandler, snapshot) != snapshot);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, over the restore-success delegate.
        /// </summary>
        public event RestoreObjectSucceededEventHandler RestoreObjectSucceeded
        {
            add
            {
                RestoreObjectSucceededEventHandler snapshot;
                RestoreObjectSucceededEventHandler newEventHandler;

                do
                {
                    snapshot = m_restoreObjectSucceededEventHandler;
                    newEventHandler = (RestoreObjectSucceededEventHandler)System.Delegate.Combine(snapshot, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_restoreObjectSucceededEventHandler,
                                                                          newEventHandler, snapshot) != snapshot);
            }
            remove
            {
                RestoreObjectSucceededEventHandler snapshot;
                RestoreObjectSucceededEventHandler newEventHandler;

                do
                {
                    snapshot = m_restoreObjectSucceededEventHandler;
                    newEventHandler = (RestoreObjectSucceededEventHandler)System.Delegate.Remove(snapshot, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_restoreObjectSucceededEventHandler,
                                                                          newEventHandler, snapshot) != snapshot);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, over the restore-skip delegate.
        /// </summary>
        public event RestoreObjectSkippedEventHandler RestoreObjectSkipped
        {
            add
            {
                RestoreObjectSkippedEventHandler snapshot;
                RestoreObjectSkippedEventHandler newEventHandler;

                do
                {
                    snapshot = m_restoreObjectSkippedEventHandler;
                    newEventHandler = (RestoreObjectSkippedEventHandler)System.Delegate.Combine(snapshot, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_restoreObjectSkippedEventHandler,
                                                                          newEventHandler, snapshot) != snapshot);
            }
            remove
            {
                RestoreObjectSkippedEventHandler snapshot;
                RestoreObjectSkippedEventHandler newEventHandler;

                do
                {
                    snapshot = m_restoreObjectSkippedEventHandler;
                    newEventHandler = (RestoreObjectSkippedEventHandler)System.Delegate.Remove(snapshot, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_restoreObjectSkippedEventHandler,
                                                                          newEventHandler, snapshot) != snapshot);
            }
        }

        /// <summary>
        /// Starts a fresh pass over the option bag and must precede GetNextProperty; adding a new
        /// option afterwards invalidates this Dictionary enumerator, so reset again after changing
        /// options.
        /// </summary>
        public void ResetPropertiesIterator()
        {
            m_propertyIterator = m_properties.GetEnumerator();
        }

        /// <summary>
        /// Returns false once every pair has been visited, with both outputs empty; a null value
        /// comes back as an empty string so callers need no null checks.
        /// </summary>
        public bool GetNextProperty(out string property, out string value)
        {
            property = "";
            value = "";

            bool bStatus = m_propertyIterator.MoveNext();
            if (bStatus)
            {
                KeyValuePair<string, string> currentItem = m_propertyIterator.Current;
				property = (currentItem.Key == null) ? "" : currentItem.Key;
				value = (currentItem.Value == null) ? "" : currentItem.Value;
            }

            return bStatus;
        }

        /// <summary>
        /// ThreadStatic gives each thread its own string, so SetLastError on one thread is
        /// invisible to GetLastError on another; each thread starts with null until it sets or
        /// clears it.
        /// </summary>
        [ThreadStatic]
        private static string m_lastErrorString;

        /// <summary>
        /// Unlike the error string this record is static and not thread-local: every instance and
        /// thread shares one object, and GetLastServerError hands out that object itself.
        /// </summary>
        private static CVSPUtilsNamespace.CMessageInfo m_serverlasterror = new CVSPUtilsNamespace.CMessageInfo();
        /// <summary>
        /// A struct enumerator kept in a field so successive GetNextProperty calls continue where
        /// the last one stopped.
        /// </summary>
        Dictionary<string, string>.Enumerator m_propertyIterator;
        /// <summary>
        /// Public restore counters; this class only reads them, and each restore event captures
        /// both values at the moment it is raised.
        /// </summary>
        public int m_totalobjectstoberestored;
        public int m_objectsrestored;

        //---Event Calls--------

        public void OnBackupObjectFailed(string spPath, string reason)
        {
            // Handlers run synchronously on the calling thread; with no subscriber the
            // notification is dropped.
            if (m_backupObjectFailedEventHandler != null)
            {
                CVSPObjectEventArgs eventArgs = new CVSPObjectEventArgs(spPath, reason);
                m_backupObjectFailedEventHandler(eventArgs);
            }
        }
        public void OnRestoreObjectFailed(string spPath, string reason)
        {
            if (m_restoreObjectFailedEventHandler != null)
            {
                // Restore events also carry the total and restored counts as they stand now, so a
                // handler can report progress such as 7 of 10.
                CVSPObjectEventArgs eventArgs = new CVSPObjectEventArgs(spPath, reason, m_totalobjectstoberestored, m_objectsrestored);
                m_restoreObjectFailedEventHandler(eventArgs);
            }
        }
        public void OnRestoreObjectSucceeded(string spPath)
        {
            if (m_restoreObjectSucceededEventHandler != null)
            {
                // Success and skip events pass an empty reason.
                CVSPObjectEventArgs eventArgs = new CVSPObjectEventArgs(spPath, "", m_totalobjectstoberestored, m_objectsrestored);
                m_restoreObjectSucceededEventHandler(eventArgs);
            }
        }
        public void OnRestoreObjectSkipped(string spPath)
        {
            if (m_restoreObjectSkippedEventHandler != null)
            {
                CVSPObjectEventArgs eventArgs = new CVSPObjectEventArgs(spPath, "", m_totalobjectstoberestored, m_objectsrestored);
                m_restoreObjectSkippedEventHandler(eventArgs);
            }
        }

        // context management methods

        public void SetLastError(string lastError)
        {
            // Goes into the thread-static field, so only later GetLastError calls on this same
            // thread see it.
            m_lastErrorString = lastError;
        }

        public void SetServerLastError(CMessageInfo lasterror)
        {
            // Copies the ID and the argument strings into the shared record instead of keeping the
            // caller's object, so later changes to lasterror do not leak in; when
            // lasterror.arguments is null the previous arguments stay in place.
            m_serverlasterror.MessageID = lasterror.MessageID;
            if (lasterror.arguments != null)
            {
                m_serverlasterror.arguments = new List<string>(lasterror.arguments.Count);
                foreach (string s in lasterror.arguments)
                {
                    m_serverlasterror.arguments.Add(s);
                }
            }
        }

        public void SetMessageId(int MessageId)
        {
            m_serverlasterror.MessageID = MessageId;
        } 

        /// <summary>
        /// Appends to the shared record's current list; after ClearLastServerError that list is
        /// empty, not null.
        /// </summary>
        public void Addarguments(string Messageinfo)
        {
            m_serverlasterror.AddArguments(Messageinfo);
        }

        /// <summary>
        /// Replaces the arguments with a copy of args; args must not be null because its Count is
        /// read first.
        /// </summary>
        public void SetMessageArguments(List<string> args)
        {
            m_serverlasterror.arguments = new List<string>(args.Count);
            foreach (string s in args)
            {
                m_serverlasterror.arguments.Add(s);
            }
        }

        /// <summary>
        /// Clears the per-thread string and also the shared server record, which affects every
        /// thread.
        /// </summary>
        public void ClearLastError()
        {
            m_lastErrorString = "";
            ClearLastServerError();
        }

        public void ClearLastServerError() 
        {
            // Resets to message ID 0 and a fresh empty list so Addarguments can append without a
            // null check.
            m_serverlasterror.MessageID = 0;
            m_serverlasterror.arguments = null;
            m_serverlasterror.arguments = new List<string>();
        }

        public string GetLastError()
        {
            return m_lastErrorString;
        }

        public CMessageInfo GetLastServerError()
        {
            return m_serverlasterror;
        }

        /// <summary>
        /// The ref parameter is only read; the list itself is stored, not copied, and replaces any
        /// list already under that name.
        /// </summary>
        public void SetPropertyList(string propertyName, ref ArrayList arrayValues)
        {
            m_propertyValues[propertyName] = arrayValues;
        }

        /// <summary>
        /// Null means no list was ever stored under this name, which callers can tell apart from an
        /// empty list.
        /// </summary>
        public ArrayList GetPropertyList(string propertyName)
        {
            ArrayList pList;
            if (!m_propertyValues.TryGetValue(propertyName, out pList))
                return null;

            return pList;
        }

        /// <summary>
        /// A missing name gets a new list, while an existing list is appended in place; two calls
        /// with "a" then "b" leave that name holding [a, b].
        /// </summary>
        public void AppendPropertyList(string propertyName, string sValue)
        {
            ArrayList pList = GetPropertyList(propertyName);
            if (pList == null)
                pList = new ArrayList();

            pList.Add(sValue);
            SetPropertyList(propertyName, ref pList);
        }

        /// <summary>
        /// Last write wins; the int and bool overloads below go through ToString, so true is stored
        /// as "True".
        /// </summary>
        public void SetProperty(string propertyName, string propertyValue)
        {
            m_properties[propertyName] = propertyValue;
        }

        public void SetProperty(string propertyName, int propertyValue)
        {
            SetProperty(propertyName, propertyValue.ToString());
        }
        public void SetProperty(string propertyName, bool propertyValue)
        {
            SetProperty(propertyName, propertyValue.ToString());
        }
        /// <summary>
        /// Stores the enum member's name, which GetScanLevel later parses back with Enum.Parse.
        /// </summary>
        public void SetScanProperties(CVSPBrowseLevel scanLevel, bool relativePaths)
        {
            SetProperty("DeepScan", scanLevel.ToString());
            SetProperty("RelativeScan", relativePaths.ToString());
        }

        /// <summary>
        /// Backup and restore setup share the StagingDir key, so whichever runs last decides what
        /// GetStagingDir returns.
        /// </summary>
        public void SetBackupProperties(string subclientDir, bool allVersions, bool aclCollectionEnabled)
        {
            SetProperty("StagingDir", subclientDir);
            SetProperty("AllVersions", allVersions);
            SetProperty("IsAclCollectionEnabled", aclCollectionEnabled);
        }

        public void SetRestoreProperties(string subclientDir, CVSPRestoreOptionType option, int spVersion)
        {
            SetProperty("StagingDir", subclientDir);
            SetProperty("RestoreOption", option.ToString());
            SetProperty("SharePointVersion", spVersion);
        }

        /// <summary>
        /// Seeds a default without overwriting: any value already stored, even an empty one, is
        /// kept.
        /// </summary>
        protected void InitProperty(string propertyName, string propertyValue)
        {
            if (!IsPropertySet(propertyName))
            {
                SetProperty(propertyName, propertyValue);
            }
        }

        /// <summary>
        /// True for any stored key, including one whose value is null or empty.
        /// </summary>
        public bool IsPropertySet(string propertyName)
        {
            string propertyValue;
            return m_properties.TryGetValue(propertyName, out propertyValue);
        }

        /// <summary>
        /// A missing key and a stored null both yield defaultValue, while an empty string is
        /// returned as is.
        /// </summary>
        public string GetProperty(string propertyName, string defaultValue)
        {
            string propertyValue;
            if (!m_properties.TryGetValue(propertyName, out propertyValue))
                propertyValue = defaultValue;

            if (propertyValue == null)
                propertyValue = defaultValue;

            return propertyValue;
        }

        public string GetProperty(string propertyName)
        {
            return GetProperty(propertyName, "");
        }

        /// <summary>
        /// The default goes in as text so a missing key parses straight back to it; text that is
        /// not an Int32, such as "12a" or a number beyond the int range, also yields defaultValue.
        /// </summary>
        public int GetProperty(string propertyName, int defaultValue)
        {
            int propertyValue;
            string propertyStrValue = GetProperty(propertyName, defaultValue.ToString());
            if (!Int32.TryParse(propertyStrValue, out propertyValue))
                propertyValue = defaultValue;

            return propertyValue;
        }

        /// <summary>
        /// Accepts "true" or "false" in any case, then falls back to integers, so "1" or "-3" mean
        /// true and "0" means false; anything else, such as "yes", yields defaultValue.
        /// </summary>
        public bool GetProperty(string propertyName, bool defaultValue)
        {
            bool propertyValue;
            string propertyStrValue = GetProperty(propertyName, defaultValue.ToString());
            int intPropertyValue;

            if (!Boolean.TryParse(propertyStrValue, out propertyValue))
            {
                if (Int32.TryParse(propertyStrValue, out intPropertyValue))
                    propertyValue = (intPropertyValue != 0);
                else
                    propertyValue = defaultValue;
            }

            return propertyValue;
        }

        public string GetStagingDir()
        {
            return GetProperty("StagingDir");
        }

        public string GetNetworkShareDir()
        {
            return GetProperty("networkShareStaged");
        }

        /// <summary>
        /// False when KeepStagedFiles is unset or unparsable.
        /// </summary>
        public bool GetKeepFiles()
        {
            return GetProperty("KeepStagedFiles", false);
        }

        public string GetRestoreOption()
        {
            return GetProperty("RestoreOption");
        }

        /// <summary>
        /// The two fallbacks differ: an unset option gives object level, while a stored value
        /// Enum.Parse rejects gives site level; Enum.Parse also accepts numeric text, so a stored
        /// number maps to the member with that value.
        /// </summary>
        public CVSPBrowseLevel GetScanLevel()
        {
            string deepScanValue = GetProperty("DeepScan", CVSPBrowseLevel.RALNEREX_BrowseLevelObject.ToString());
            try
            {
                return (CVSPBrowseLevel)Enum.Parse(typeof(CVSPBrowseLevel), deepScanValue);
            }
            catch (ArgumentException)
            {
                return CVSPBrowseLevel.RALNEREX_BrowseLevelSite;
            }
        }

        public bool GetRelativeScan()
        {
            return GetProperty("RelativeScan", false);
        }

        public bool GetAllVersions()
        {
            return GetProperty("AllVersions", false);
        }

        public bool GetAclCollectionEnabled()
        {
            return GetProperty("IsAclCollectionEnabled", false);
        }

        /// <summary>
        /// Derived as total minus restored; with a total of 10 and 7 restored it returns 3.
        /// </summary>
        public int GetFailedObjects()
        {
            return m_totalobjectstoberestored - m_objectsrestored;
        }

        public int GetSucceededObjects()
        {
            return m_objectsrestored;
        }

        public bool isObjectSkipped()
        {
            return m_skippedObject ;
        }

        public bool DiskSpaceIsEnough(string subclientDir)
        {
            // Threshold in MiB, since bytes are divided by 1024 twice below: 524288000 bytes free
            // gives exactly 500 and passes, while 400 MiB fails.
            const int LIMIT = 500;
            long freespace = 0;
            long remaining = 0;
            
            bool bReturn = true;
            string root = subclientDir;
            try
            {
                DriveInfo di = new DriveInfo(root);

                // If DriveInfo or the query throws, the error is logged and freespace stays 0, so
                // the check then reports too little space.
                freespace = di.AvailableFreeSpace;             
            }
            catch (Exception exe)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Caught exception while checking for disk space. Error {0}", exe.ToString());
            }
            
            remaining = freespace / 1024 / 1024;
   
            if (remaining < LIMIT)
            {
                bReturn = false;
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "staging directory does not have enough disk space.");
            }


            return bReturn;            
        }
    }
}
