namespace DM2WebLib.Query_XML_Classes
{
    /// <summary>
    /// The document-field options that a search sets in CommonFields.Options. KeyWords, the only one the code
    /// sets, enables the keyword document field; no file gives its bit, so it takes the first.
    /// </summary>
    public class DocumentFields
    {
        public enum DMSearchOptions : ulong
        {
            KeyWords = 1
        }
    }
}
