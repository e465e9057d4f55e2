/*
 * Carries the results of asynchronous Lists service calls to their completion events. The generic
 * base keeps the results array as it was handed in, and each derived class only fixes the element
 * type: string for an attachment, XmlNode for the list and content-type calls, and bool for
 * check-in and check-out. Reading Result first throws if the call failed or was cancelled, and
 * only then casts element 0.
 */
namespace GALLANIX.Moss.RecordRepository.SPPList {
    
    // The event arguments that the Lists service delegates of Reference.cs name, in the shape
    // wsdl.exe gives them: each holds the call's results and hands back the first as Result.
    
    /// <remarks/>
    public partial class ListsCompletedEventArgs<T> : System.ComponentModel.AsyncCompletedEventArgs {
        
        /// <summary>
        /// Stores a reference to the caller's array, not a copy, so later changes to that array
        /// show through Result.
        /// </summary>
        private object[] results;
        
        /// <summary>
        /// Internal, so only code in this assembly builds these arguments. The exception and
        /// cancelled values go to the base class, which Result checks.
        /// </summary>
        internal ListsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public T Result {
            get {
                // AsyncCompletedEventArgs throws here when needed. If an error was stored, it
                // throws a TargetInvocationException wrapping that error; otherwise, if the call
                // was cancelled, it throws an InvalidOperationException. A failed call therefore
                // never returns a value.
                this.RaiseExceptionIfNecessary();
                // Only element 0 is read. With T = bool, a null element fails to unbox with a
                // NullReferenceException, and an element of another type throws an
                // InvalidCastException.
                return ((T)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    public partial class AddAttachmentCompletedEventArgs : ListsCompletedEventArgs<string> {
        internal AddAttachmentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public partial class AddDiscussionBoardItemCompletedEventArgs : ListsCompletedEventArgs<System.Xml.XmlNode> {
        internal AddDiscussionBoardItemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public partial class AddListCompletedEventArgs : ListsCompletedEventArgs<System.Xml.XmlNode> {
        internal AddListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public partial class AddListFromFeatureCompletedEventArgs : ListsCompletedEventArgs<System.Xml.XmlNode> {
        internal AddListFromFeatureCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public partial class ApplyContentTypeToListCompletedEventArgs : ListsCompletedEventArgs<System.Xml.XmlNode> {
        internal ApplyContentTypeToListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public partial class CheckInFileCompletedEventArgs : ListsCompletedEventArgs<bool> {
        internal CheckInFileCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public partial class CheckOutFileCompletedEventArgs : ListsCompletedEventArgs<bool> {
        internal CheckOutFileCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
}
