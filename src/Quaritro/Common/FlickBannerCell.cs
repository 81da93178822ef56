/*
 * Shows one banner inside a carousel lister. Drawing starts loading the banner texture, by file
 * name, into the raw image. Pressing the button passes the URL scheme of the cell's current data
 * to UrlSchemeController. The click handler is registered once in Awake and reads currentData at
 * press time, so it follows whichever banner the cell is drawing when pressed.
 */
using System.Collections;
using System.Collections.Generic;
using Quaritro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace Quaritro.Common
{
    /// <summary>
    /// Carousel型ListerCell
    /// <note>
    /// 右へフリックしたら1つ左、左へフリックしたら1つ右へListerが動くのが見てて気持ちいいのでCarousel型にしている。
    /// </note>
    /// </summary>
    public class FlickBannerCell : ItemListerCell<FlickBannerDto>
    {
        /// <summary>
        /// バナーのボタン
        /// </summary>
        [SerializeField] Button BannerButton;
        /// <summary>
        /// バナーの画像
        /// </summary>
        [SerializeField] RawImage BannerImage;
        /// <summary>
        /// サンプル画像
        /// </summary>
        [SerializeField] Texture SampleBanner;

        private void Awake()
        {
            // ボタンを押したらURLスキームの遷移先に行く
            BannerButton.onClick.AddListener(() =>
            {
                // Ignores presses made before any data has been drawn into the cell.
                if (currentData == null)
                    return;

                UrlSchemeController.ActionUrlScheme(currentData.url_scheme, null);
            });
        }

        /// <summary>
        /// CarouselCellにデータ描画
        /// </summary>
        protected override IEnumerator DrawData(FlickBannerDto data)
        {
            //テクスチャのダウンロード＆ロード
            TextureLoader.Default.LoadOrDownload(
                 data.banner_file_name,
                 BannerImage,
                 (System.Action)null
            );
            // The load is started with a null completion callback and the coroutine ends at once,
            // without waiting for the texture to arrive.
            yield break;
        }
    }

    /// <summary>
    /// Carousel型ListerCellのデータ型
    /// </summary>
    public class FlickBannerDto
    {
        /// <summary>
        /// バナー画像ファイル名
        /// <note>
        /// TextureLoader.Default.LoadOrDownload()で読み込むときの引数
        /// </note>
        /// </summary>
        public string banner_file_name { get; set; }

        /// <summary>
        /// 遷移先のページを決めているURLスキーム
        /// </summary>
        public string url_scheme { get; set; }
    }
}
