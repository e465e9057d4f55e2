/*
 * Text names for the two URL display formats, plus an unknown marker.
 */
namespace GALLANIX.Moss.RecordRepository.Constants
{
    public struct MOSSURLFormat
    {
        public const string Hyperlink = "Hyperlink";
        public const string Image = "Image";
        public const string UnknownURLFormat = "UnknownURLFormat";
    }
}
