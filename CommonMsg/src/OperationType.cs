namespace CommonMsg
{
    /// <summary>What a user may do with search results; the numbers are the console's stored codes.</summary>
    public enum OperationType
    {
        Default = 0,
        DataRestore = 1,
        DataView = 2,
        DataDownload = 3,
        SearchAllVersions = 4,
        SeachSelfRestoreView = 5,
        mixed = 6,
        MessageRecall = 7,
        DELETE = 8,
        CreateReviewSet,
        CreateLegalHold
    }
}
