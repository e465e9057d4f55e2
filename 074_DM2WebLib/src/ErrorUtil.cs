using System;

namespace DM2WebLib
{
    public class ErrorUtil
    {
        /// <summary>An exception as a message error: code 1003 (a caught exception) and its message.</summary>
        public static DM2ContentIndexingMsg.Error buildError(Exception ex)
        {
            DM2ContentIndexingMsg.Error error = new DM2ContentIndexingMsg.Error();
            error.errorCode = 1003;
            error.errLogMessage = ex.Message;
            return error;
        }

        /// <summary>A reply of the CommServe as a message error: its code and its message.</summary>
        public static DM2ContentIndexingMsg.Error GetDM2ErrorObject(CVGuiDataContract.GenericResp resp)
        {
            DM2ContentIndexingMsg.Error error = new DM2ContentIndexingMsg.Error();
            error.errorCode = resp.errorCode;
            error.errLogMessage = resp.errorMessage;
            return error;
        }
    }
}
