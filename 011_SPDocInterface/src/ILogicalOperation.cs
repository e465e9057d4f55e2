/*
 * Declares a rule that also collects child rules and reports their count.
 */
using System;
using System.Runtime.InteropServices;

namespace SPDocInterface
{
    [Guid("193FA820-73CE-42a4-A608-FB08BE7D90E0")]
    public interface ILogicalOperation : IRule
    {
        void AddRule(IRule rule);

        int GetCount();
    }
}
