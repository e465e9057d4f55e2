// Stands in for Windows PowerShell's object wrapper (System.Management.Automation.dll): the objects a pipeline
// returns and their members, looked up by name without regard to case; a name the object lacks gives null.
using System.Collections.Generic;

namespace System.Management.Automation
{
    public partial class PSObject
    {
        readonly PSMemberInfoCollection<PSMemberInfo> members = new PSMemberInfoCollection<PSMemberInfo>();
        readonly PSMemberInfoCollection<PSPropertyInfo> properties = new PSMemberInfoCollection<PSPropertyInfo>();

        public PSMemberInfoCollection<PSMemberInfo> Members { get { return members; } }

        public PSMemberInfoCollection<PSPropertyInfo> Properties { get { return properties; } }
    }

    public abstract class PSMemberInfo
    {
        public abstract object Value { get; set; }
    }

    public abstract class PSPropertyInfo : PSMemberInfo
    {
    }

    public class PSMemberInfoCollection<T> where T : PSMemberInfo
    {
        readonly Dictionary<string, T> items = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);

        public T this[string name]
        {
            get
            {
                T member;
                return items.TryGetValue(name, out member) ? member : null;
            }
        }
    }
}
