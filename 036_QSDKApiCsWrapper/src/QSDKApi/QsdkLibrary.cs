namespace QSDKApiCsWrapper.QSDKDefinitions
{
    /// <summary>
    /// The native library that QsdkApiWrapper calls.
    /// </summary>
    public static class QsdkLibrary
    {
        public const string Name = "QSDKApi.dll";
    }
}

namespace QSDKApiCsWrapper.QSDKEnum
{
    /// <summary>
    /// The return code of a native call that succeeded.
    /// </summary>
    public enum QsdkStatus : uint
    {
        Success = 0
    }
}
