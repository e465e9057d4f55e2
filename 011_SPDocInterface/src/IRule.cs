/*
 * Declares a single test that judges an IFileInformation, answering true or false.
 */
using System;
using System.Runtime.InteropServices;

namespace SPDocInterface
{
    [Guid("83FB440B-F289-4fd4-A831-707B2F39A8A7")]
    public interface IRule
    {
        bool Evaluate(IFileInformation infoFile);
    }
}
