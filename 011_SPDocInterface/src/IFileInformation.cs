/*
 * Declares a COM-visible interface exposing one validity check on file information.
 */
using System;
using System.Runtime.InteropServices;

namespace SPDocInterface
{
    [Guid("F6715950-CE6D-4b58-887D-E70E74E35C5C")]
    public interface IFileInformation
    {
        bool IsValid();
    }
}
