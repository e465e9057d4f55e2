namespace QuaneTra
{
    /// <summary>
    /// Message ids the 2010 content deployment reports through SetlastcdMessageId; the catalog that numbers
    /// them is not in the tree. A failure to read an export object's details takes the id 059's content
    /// deployment gives the same failure.
    /// </summary>
    public enum cdGeneralMessageIDs
    {
        QSR_MSG_EXPORTOSSERVERCONNECTEXCEPTION = 452985043
    }
}
