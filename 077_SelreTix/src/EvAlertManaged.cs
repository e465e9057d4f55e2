using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
namespace SelreTix
{
    /// <summary>
    /// This Object mimics the EvAlert interface which is used to send out alerts
    /// </summary>
    public partial class EvAlertManaged : IDisposable
    {
        #region Enumerations
        public enum CV_ALERT_TYPE
        {
            SCHED_ALERT = 1001,
            NO_ALERT = 1
        }

        public enum CV_ALERT_ACTION
        {
            FAILED_TO_SCHEDULE_ACTION = 1007,
            ADD_ACTION = 11,
            DELETE_ACTION = 10,
            MODIFY_ACTION = 9
        }
        #endregion Enumerations

        /// <summary>
        /// This is the core pointer to the associated c++ object
        /// </summary>
        unsafe EvAlertEx* m_pEvAlert;

        /// <summary>
        /// clears the entire class data and deletes the class
        /// </summary>
        unsafe void __alert()
        {
            if ( m_pEvAlert != null )
            {
                ClearAlert( m_pEvAlert );
                delete ( m_pEvAlert );
                m_pEvAlert = null;
            };

        }

        /// <summary>
        /// Sets the type of alert
        /// </summary>
        public unsafe void setAlertType(CV_ALERT_TYPE type)
        {
            Exception e = null;
            try
            {
                setAlertType__EvAlertEx( m_pEvAlert, (int)type );
            }
            catch(Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// Sets the alert condition.
        /// Criteria to send alerts
        /// </summary>
        public unsafe void setCondition(CV_ALERT_ACTION condition)
        {
            Exception e = null;

            try
            {
                setCondition__EvAlertEx( m_pEvAlert, (int)condition );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// Sets the Commcell Id for the event alert
        /// </summary>
        public unsafe void setCommCellId(int commCellId)
        {

            Exception e = null;

            try
            {
                setCommcellID__EvAlertEx( m_pEvAlert, commCellId );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }

        }

        /// <summary>
        /// Sets the Url name we have to access for SRM report
        /// </summary>
        public unsafe void setSRMreportURL(String urlName)
        {
            var _nativeString = Marshal.StringToHGlobalAnsi(urlName);
            var _nativeStringCharPtr = ( sbyte* ) _nativeString.ToPointer();

            Exception e = null;
            try
            {
                setSRMforSendAlertURL__EvAlertEx( m_pEvAlert, ( _nativeStringCharPtr ) );
            }
            catch(Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            var _ptrCast = new IntPtr( _nativeStringCharPtr );
            Marshal.FreeHGlobal( _ptrCast );
        }

        /// <summary>
        /// set report Id for which we have get the report in response to event alert
        /// </summary>
        public unsafe void setSRMreportId(int val)
        {
            Exception e = null;
            try
            {
                setSRMforSendAlertId__EvAlertEx( m_pEvAlert, val );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// Sets the Id of Job for which alert needs to be sent
        /// </summary>
        public unsafe void setJobId(long id)
        {
           Exception e = null;
           try
           {
               setJobId__EvAlertEx( m_pEvAlert, id );
           }
           catch (Exception ex)
           {
               e = ex;
               throw new ApplicationException(e.Message);
           }
        }

        /// <summary>
        /// Overloaded push method that helps to push the arguments to the alert to be formatted accordingly
        /// </summary>
        public unsafe EvAlertManaged PushString(String inStr)
        {
            var _nativeString = Marshal.StringToHGlobalAnsi( inStr );
            var _nativeStringCharPtr = ( sbyte* ) _nativeString.ToPointer();
            Exception e = null;
            try
            {
                push__EvAlertEx( m_pEvAlert, _nativeStringCharPtr );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            var _ptrCast = new IntPtr( _nativeStringCharPtr );
            Marshal.FreeHGlobal( _ptrCast );

            return this;
        }

        /// <summary>
        /// Overloaded push method that helps to push the arguments to the alert to be formatted accordingly
        /// </summary>
        public unsafe EvAlertManaged PushUInt(uint ui)
        {
            Exception e = null;
            try
            {
                push__EvAlertEx( m_pEvAlert, ui );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            return this;
        }

        /// <summary>
        /// Overloaded push method that helps to push the arguments to the alert to be formatted accordingly
        /// </summary>
        public unsafe EvAlertManaged PushInt(int i)
        {
            Exception e = null;
            try
            {
                push__EvAlertEx( m_pEvAlert, i );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            return this;
        }

        public unsafe void pushEventMsgString(uint ul)
        {
           Exception e = null;
            try
            {
                pushEventMsgString__EvAlertEx1( m_pEvAlert, ul );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// Sets the alert ID
        /// </summary>
        public unsafe void setAlert(int id)
        {
            Exception e = null;
            try
            {
                setAlertType__EvAlertEx( m_pEvAlert, id );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// sets the client Group id
        /// </summary>
        public unsafe void setClientGroupId(int id, String inStr)
        {
            var _nativeString = Marshal.StringToHGlobalAnsi( inStr );
            var _nativeStringCharPtr = ( sbyte* ) _nativeString.ToPointer();
            Exception e = null;
            try
            {
                setClientGroupId__EvAlertEx( m_pEvAlert, id, _nativeStringCharPtr );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            var _ptrCast = new IntPtr( _nativeStringCharPtr );
            Marshal.FreeHGlobal( _ptrCast );
        }

        /// <summary>
        /// Sets the client Id
        /// </summary>
        public unsafe void setClientId(int id, String inStr)
        {
            var _nativeString = Marshal.StringToHGlobalAnsi( inStr );
            var _nativeStringCharPtr = ( sbyte* ) _nativeString.ToPointer();
            Exception e = null;
            try
            {
                setClientId__EvAlertEx( m_pEvAlert, id, _nativeStringCharPtr );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            var _ptrCast = new IntPtr( _nativeStringCharPtr );
            Marshal.FreeHGlobal( _ptrCast );
        }

        /// <summary>
        /// sets the instance id
        /// </summary>
        public unsafe void setInstanceId(int id, String inStr)
        {
            var _nativeString = Marshal.StringToHGlobalAnsi( inStr );
            var _nativeStringCharPtr = ( sbyte* ) _nativeString.ToPointer();
            Exception e = null;
            try
            {
                setInstanceId__EvAlertEx( m_pEvAlert, id, _nativeStringCharPtr );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            var _ptrCast = new IntPtr( _nativeStringCharPtr );
            Marshal.FreeHGlobal( _ptrCast );
        }

        /// <summary>
        /// Sets the backupset id
        /// </summary>
        public unsafe void setBackupsetId(int id, String inStr)
        {
            var _nativeString = Marshal.StringToHGlobalAnsi( inStr );
            var _nativeStringCharPtr = ( sbyte* ) _nativeString.ToPointer();
            Exception e = null;
            try
            {
                setBackupSetId__EvAlertEx( m_pEvAlert, id, _nativeStringCharPtr );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            var _ptrCast = new IntPtr( _nativeStringCharPtr );
            Marshal.FreeHGlobal( _ptrCast );
        }

        /// <summary>
        /// Sets the subclient id
        /// </summary>
        public unsafe void setsubclientId(int id, String inStr)
        {
            var _nativeString = Marshal.StringToHGlobalAnsi( inStr );
            var _nativeStringCharPtr = ( sbyte* ) _nativeString.ToPointer();
            Exception e = null;
            try
            {
                setsubclientId__EvAlertEx( m_pEvAlert, id, _nativeStringCharPtr );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            var _ptrCast = new IntPtr( _nativeStringCharPtr );
            Marshal.FreeHGlobal( _ptrCast );
        }

        /// <summary>
        /// Sets the AppTypeId 
        /// </summary>
        public unsafe void setAppTypeId(int id, String inStr)
        {
            var _nativeString = Marshal.StringToHGlobalAnsi( inStr );
            var _nativeStringCharPtr = ( sbyte* ) _nativeString.ToPointer();

            Exception e = null;

            try
            {
                setAppTypeId__EvAlertEx( m_pEvAlert, id, _nativeStringCharPtr );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            var _ptrCast = new IntPtr( _nativeStringCharPtr );
            Marshal.FreeHGlobal( _ptrCast );
        }

        /// <summary>
        /// Sets the media agent id
        /// </summary>
        public unsafe void setMediaAgentId(int id, String inStr)
        {
            var _nativeString = Marshal.StringToHGlobalAnsi( inStr );
            var _nativeStringCharPtr = ( sbyte* ) _nativeString.ToPointer();
            Exception e = null;
            try
            {
                setMediaAgentId__EvAlertEx( m_pEvAlert, id, _nativeStringCharPtr );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            var _ptrCast = new IntPtr( _nativeStringCharPtr );
            Marshal.FreeHGlobal( _ptrCast );
        }

        /// <summary>
        /// Sets the storage policy id
        /// </summary>
        public unsafe void setStorPolicyId(int id, String inStr)
        {
            var _nativeString = Marshal.StringToHGlobalAnsi( inStr );
            var _nativeStringCharPtr = ( sbyte* ) _nativeString.ToPointer();
            Exception e = null;
            try
            {
                setStorPolicyId__EvAlertEx( m_pEvAlert, id, _nativeStringCharPtr );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            var _ptrCast = new IntPtr( _nativeStringCharPtr );
            Marshal.FreeHGlobal( _ptrCast );
        }

        /// <summary>
        /// Sets the copy id
        /// </summary>
        public unsafe void setCopyId(int id, String inStr)
        {
            var _nativeString = Marshal.StringToHGlobalAnsi( inStr );
            var _nativeStringCharPtr = ( sbyte* ) _nativeString.ToPointer();
            Exception e = null;
            try
            {
                setCopyId__EvAlertEx( m_pEvAlert, ( uint ) id );
                setCopyIdStr__EvAlertEx( m_pEvAlert, _nativeStringCharPtr );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            var _ptrCast = new IntPtr( _nativeStringCharPtr );
            Marshal.FreeHGlobal( _ptrCast );
        }

        /// <summary>
        /// Sets the vault tracking policy id
        /// </summary>
        public unsafe void setVtPolicyId(int id, String inStr)
        {
            Exception e = null;
            var _nativeString = Marshal.StringToHGlobalAnsi( inStr );
            var _nativeStringCharPtr = ( sbyte* ) _nativeString.ToPointer();
            try
            {
                setVtPolicyId__EvAlertEx( m_pEvAlert, id );
                setVtPolicyIdStr__EvAlertEx( m_pEvAlert, _nativeStringCharPtr );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            var _ptrCast = new IntPtr( _nativeStringCharPtr );
            Marshal.FreeHGlobal( _ptrCast );
        }

        /// <summary>
        /// sets the backup level
        /// </summary>
        public unsafe void setBackupLevel(int level)
        {
            Exception e = null;
            try
            {
                setBackupLevel__EvAlertEx( m_pEvAlert, ( uint ) level );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
        }

        public void setScheduledTime(int inTime)
        {
            Exception e = null;
            try
            {

            }
            catch(Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// Sends the alerts
        /// </summary>
        [return: MarshalAs( UnmanagedType.U1 )]
        public unsafe Boolean sendAlert(EvMessageContainerManaged.EvMessageAlertType alertType, EvMessageContainerManaged.EvAlertCriteriaId alertCriteria, int alertStatus)
        {
            Exception e = null;
            bool retVal;
            try
            {
                retVal = sendAlert__EvAlertEx( m_pEvAlert, (int)alertType, (int)alertCriteria, alertStatus );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            return retVal;
        }

        /// <summary>
        /// Sets the SRM history Id
        /// </summary>
        public unsafe void setSRMreportHistId(String inStr)
        {
            var _nativeString = Marshal.StringToHGlobalAnsi( inStr );
            var _nativeStringCharPtr = ( sbyte* ) _nativeString.ToPointer();
            Exception e = null;
            try
            {
                SetSRMReportHistId__EvAlertEx( m_pEvAlert, _nativeStringCharPtr );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
            var _ptrCast = new IntPtr( _nativeStringCharPtr );
            Marshal.FreeHGlobal( _ptrCast );
        }

        public unsafe void setWhoId(int userId)
        {
            Exception e = null;
            try
            {
                setWhoId__EvAlertEx( m_pEvAlert, userId );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
        }

        public unsafe sbyte* getSRMreportHistId()
        {
            Exception e = null;
            sbyte* nativeString;
            try
            {
               nativeString = GetSRMHistoryId( GetSRM( m_pEvAlert ) );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }

            return nativeString;
        }

        /// <summary>
        /// Append the task Id to the Alerts
        /// </summary>
        public unsafe void setTaskId(int inTaskId)
        {
            Exception e = null;
            try
            {
                setTaskId__EvAlertEx( m_pEvAlert, inTaskId );
            }
            catch (Exception ex)
            {
                e = ex;
                throw new ApplicationException(e.Message);
            }
        }

        #region Interface Members

        /// <summary>
        /// Destructor clears the entire class data and deletes the class
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs( UnmanagedType.U1 )] bool manual)
        {
            if ( manual )
            {
                __alert();
            }
            else
            {
                __alert();
            }
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        ~EvAlertManaged()
        {
            Dispose( false );
        }

        #endregion
    }
}
