/*
 * Integer codes for URL display: 0 hyperlink, 1 image, 2 unknown.
 */
namespace GALLANIX.Moss.RecordRepository.Constants
{
    public struct DM2ContentIndexing_URLFormat
    {
        public const int U_R_L_FORMAT_Hyperlink = 0;
        public const int U_R_L_FORMAT_Image = 1;
        public const int U_R_L_FORMAT_Unknown = 2;
    }
}
