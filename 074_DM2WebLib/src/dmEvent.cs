using QSDKManagedWrapper;

namespace DM2WebLib
{
    using CvXmlMsgWrapper;

    /// <summary>
    /// This class has no members.
    /// </summary>
    class dmEvent
    {
    }
}
