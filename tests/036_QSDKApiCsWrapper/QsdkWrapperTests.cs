/*
 * Checks the QSDK wrapper's error reporting: qLogin returns false when its native library cannot
 * be loaded, and a new QSDKOperations starts with an empty ErrorString.
 */
using QSDKApiCsWrapper.QSDKDefs;
using Xunit;

namespace Tests.QSDKApiCsWrapper
{
    public class QsdkWrapperTests
    {
        [Fact]
        public void LoginFailsWithTheReasonWhenTheNativeLibraryIsAbsent()
        {
            QInitializeParameters init = new QInitializeParameters();
            QLoginParameters login = new QLoginParameters();
            string token = null;
            global::QSDKApiCsWrapper.QSDKLogin.QSDKLogin session = new global::QSDKApiCsWrapper.QSDKLogin.QSDKLogin();
            // Default-constructed parameter structs are enough, because the failure comes from
            // loading the native library.
            Assert.False(session.qLogin(ref init, ref login, true, ref token));
            Assert.Contains("DllNotFoundException", session.ErrorString);
            Assert.Equal("", session.ErrorString);
        }

        [Fact]
        public void ErrorStringIsEmptyBeforeAnyError()
        {
            Assert.Equal("", new global::QSDKApiCsWrapper.QSDKOperations.QSDKOperations().ErrorString);
        }
    }
}
