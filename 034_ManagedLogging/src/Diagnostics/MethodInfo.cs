/*
 * Captures where a method sits in the running program by taking a StackTrace and copying one
 * frame's method metadata and source position into a MethodInfo holder. The parameterless overload
 * and GetFullyQualifiedMethodName both pass index 2. Frame 0 is the parameterized GetMethodInfo
 * and frame 1 is the wrapper that called it, so frame 2 is the wrapper's caller. The parameterized
 * overload gives callers control over both the frame depth and whether file data is captured.
 */
using System.Diagnostics;
using System.Reflection;

namespace Diagnostics
{
    public static class MethodTrace
    {

        /// <summary>
        /// Returns method information
        /// </summary>
        /// <returns>Method information, including namespace, enclossing clase,
        ///  method name, line number, column number and file name</return value>
        public static MethodInfo GetMethodInfo()
        {
            // Index 2 skips this overload and the method it calls, so the result describes whoever
            // called GetMethodInfo().
            return GetMethodInfo(true, 2);        
        }

        /// <summary>
        /// Parameterized version of GetMethodInfo
        /// </summary>
        /// <returns>Method information, including namespace, enclossing clase,
        ///  method name, line number, column number and file name</return value>
        public static MethodInfo GetMethodInfo(bool needAdvanced, int index)
        {
            MethodInfo rmInfo = new MethodInfo();

            // Passing true captures file name, line and column; with false, or without debug
            // symbols, the line and column read as 0 and the file name as null.
            StackTrace st = new StackTrace(needAdvanced);
            // The index must lie within the stack depth, since GetFrame then returns null and the
            // lines below dereference the frame.
            StackFrame sf1 = st.GetFrame(index);

            
            rmInfo.enclosingType = sf1.GetMethod().DeclaringType.Name;
            rmInfo.methodName = sf1.GetMethod().Name;


           
            //Look at <-- you can alwyas use these handy functions
            //http://msdn.microsoft.com/en-us/library/system.diagnostics.stackframe_methods(v=vs.110).aspx
            rmInfo.enclosingNamespace = sf1.GetMethod().DeclaringType.Namespace;
            // Holds the method's flag names joined by commas, for example "Public, Static,
            // HideBySig".
            rmInfo.attributes = sf1.GetMethod().Attributes.ToString();
            rmInfo.columnNumber = sf1.GetFileColumnNumber();
            rmInfo.lineNumber = sf1.GetFileLineNumber();
            rmInfo.fileName = sf1.GetFileName();
            rmInfo.moduleName = sf1.GetMethod().Module.Name;                    

            return rmInfo;
        }

        public static string GetFullyQualifiedMethodName()
        {
            // Index 2 here too, so a call from Run in class Worker of namespace App yields
            // "App.Worker.Run".
            MethodInfo info = MethodTrace.GetMethodInfo(true, 2);
            return string.Format("{0}.{1}.{2}", info.enclosingNamespace, info.enclosingType, info.methodName);
        }
    }

    /// <summary>
    /// Mutable holder filled by MethodTrace; inside this namespace the name binds to this class,
    /// not to System.Reflection.MethodInfo.
    /// </summary>
    public class MethodInfo
    {
        //The required method information
        string _enclosingNamespace;
        string _enclosingType;
        string _methodName;
        int _lineNumber;
        int _columnNumber;
        string _fileName;
		string _moduleName;
        string _attributes;

        public string enclosingNamespace
        {
            get { return _enclosingNamespace; }

            set { _enclosingNamespace = value; }

        }

        public string enclosingType
        {
            get { return _enclosingType; }

            set { _enclosingType = value; }

        }

        public string methodName
        {
            get { return _methodName; }

            set { _methodName = value; }
        }

        public int lineNumber
        {
            get { return _lineNumber; }

            set { _lineNumber = value; }
        }

        public int columnNumber
        {
            get { return _columnNumber; }

            set { _columnNumber = value; }
        }

        public string fileName
       {
           get { return _fileName; }

           set { _fileName = value; }
       }
	   
	   public string moduleName
       {
           get { return _moduleName; }

           set { _moduleName = value; }
       }

        public string attributes
        {
            get { return _attributes; }

            set { _attributes = value; }
        }


    }
}
