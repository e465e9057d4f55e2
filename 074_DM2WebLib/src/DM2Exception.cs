using System;

namespace DM2WebLib
{
    /// <summary>A failure of the console's data layer that has no error text of its own.</summary>
    public class DM2Exception : Exception
    {
    }
}
