/*
 * Shows up to two banners on the navi screen and plays its appear and hide animations. The first
 * entry always goes to the top banner. The bottom banner is shown only when a second entry exists.
 */
using System.Collections.Generic;
using UnityEngine;
using Quaritro.Common;

namespace Quaritro
{
    /// <summary>
    /// Navi画面のバナー
    /// </summary>
    public class NaviMenuBannerController: MonoBehaviour
    {
        /// <summary>
        /// 上部バナー表示用
        /// </summary>
        [SerializeField] private BannerCell _bannerTop;

        /// <summary>
        /// 下部バナー表示用
        /// </summary>
        [SerializeField] private BannerCell _bannerBottom;

        /// <summary>
        /// アニメーション以上
        /// </summary>
        [SerializeField] private Animator _animator;
        
        /// <summary>
        /// 最大バナー数
        /// </summary>
        private const int MAX_BANNER_COUNT = 2;

        /// <summary>
        /// バナー情報の更新
        /// </summary>
        /// <param name="bannerInfo">バナー情報</param>
        public void SetInfo(List<FlickBannerDto> bannerInfo)
        {
            // With null or empty input, both banners keep whatever they showed before.
            if (bannerInfo == null || bannerInfo.Count <= 0)
            {
                return;
            }

            // Drawing runs as coroutines on this component, so it stops if this object is disabled
            // or destroyed.
            StartCoroutine(_bannerTop.DrawData(bannerInfo[0]));
            // Entries after the second are ignored. With one entry, the bottom banner is hidden.
            var isShowBottomBanner = bannerInfo.Count >= MAX_BANNER_COUNT;
            _bannerBottom.gameObject.SetActive(isShowBottomBanner);
            if (isShowBottomBanner)
            {
                StartCoroutine(_bannerBottom.DrawData(bannerInfo[1]));
            }
        }

        /// <summary>
        /// アニメーション開始
        /// </summary>
        public void PlayAppear()
        {
            // The trigger name must match a parameter in the Animator's controller.
            _animator.SetTrigger("Appear");
        }
        
        /// <summary>
        /// アニメーション開始
        /// </summary>
        public void PlayHide()
        {
            // Hide is a separate trigger, so both can be pending if called back to back.
            _animator.SetTrigger("Hide");
        }
    }
}
