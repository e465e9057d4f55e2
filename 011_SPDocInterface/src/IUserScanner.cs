/*
 * Declares a COM-visible scanner returning groups and users as one string.
 */
using System;
using System.Runtime.InteropServices;

namespace SPDocInterface
{
    [Guid("3283C4E8-A051-453e-ADA7-A1A03AB7AE3F")]
    public interface IUserScanner
    {
        string GetGroupsAndUsers();
    }
}
