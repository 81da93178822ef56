/*
 * Displays one banner. DrawData remembers the banner's data and loads its image into the RawImage,
 * finishing once the load callback has run. A click passes the stored URL scheme to
 * UrlSchemeController. Clicks before any DrawData call do nothing, because the data is still null.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Common
{
    public class BannerCell : MonoBehaviour {

        [SerializeField]
        private Button _bannerButton;

        [SerializeField]
        private RawImage _bannerImage;

        private FlickBannerDto _data = null;

        private void Awake()
        {
            _bannerButton.onClick.AddListener(() =>
            {
                if (_data == null) { return; }
                UrlSchemeController.ActionUrlScheme(_data.url_scheme);
            });
        }

        public IEnumerator DrawData(FlickBannerDto data)
        {
            _data = data;

            bool isLoaded = false;

            TextureLoader.Default.LoadOrDownload(data.banner_file_name, texture =>
            {
                _bannerImage.texture = texture;
                isLoaded = true;
            });

            yield return new WaitWhile(() => { return !isLoaded; });
        }
    }
}
