/*
 * Banner image file name and the URL scheme run when the banner is clicked.
 */
namespace Quaritro.Home
{
    public class FlickBannerDto
    {
        public string banner_file_name { get; set; }
        public string url_scheme { get; set; }
    }
}
