/*
 * One carousel banner cell. It starts loading the banner image by file name, and when clicked it
 * hands the current data's URL scheme to the URL scheme handler.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using System.Collections;

namespace Quaritro.Home
{
    public class FlickBannerCell : ItemListerCell<FlickBannerDto>
    {
        [SerializeField] private Button BannerButton;
        [SerializeField] private RawImage BannerImage;
        
        [SerializeField] private Texture SampleBanner;

        private void Awake()
        {
            // The listener reads currentData at click time, so it acts on whichever banner was
            // drawn last; it does nothing if no data has been set.
            BannerButton.onClick.AddListener(() => {
                if(currentData == null) {
                    return;
                } 
                UrlSchemeController.ActionUrlScheme(currentData.url_scheme);
            });
        }
        
        protected override IEnumerator DrawData(FlickBannerDto data)
        {
            // Starts the load and ends at once, so the cell is reported as drawn before the image
            // arrives.
            TextureLoader.Default.LoadOrDownload(data.banner_file_name, BannerImage);
            yield break;
        }
    }
}
