/*
 * Language codes for search queries; both Chinese variants add a script suffix to zh.
 */
namespace DM2WebLib
{
    public struct QueryLanguage
    {
        public const string ENGLISH = "en";
        public const string FRENCH = "fr";
        public const string SPANISH = "es";
        public const string SIMPLIFIEDCHINESE = "zh-simplified";
        public const string TRADITIONALCHINESE = "zh-traditional";
    }
}
