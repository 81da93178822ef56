/*
 * Registers a download for each BGM's audio and thumbnail, waits for the default queue to finish,
 * then fills the recycling list and wires the acquired-only toggle. The toggle's indicator object
 * doubles as the filter state. Each click flips it and re-sets the list from the stored full list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace Quaritro.CharaDressUp.BGM
{
    /// <summary>
    /// 着せ替え画面のBGMのリスト
    /// </summary>
    public class BGMItemListController : RecycleScrollItemLister<BGMItemCell, BGMItemCell.BGMDto>
    {
        /// <summary>
        /// 取得済みのみ表示ボタン
        /// </summary>
        [SerializeField] private Button _acquiredOnlyBtn;

        /// <summary>
        /// 取得済みのみ表示のアクティブ
        /// </summary>
        [SerializeField] private GameObject _acquiredOnlyActive;

        /// <summary>
        /// リストで保管しているbgmのリスト
        /// </summary>
        private List<BGMItemCell.BGMDto> _dataList;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <returns></returns>
        public IEnumerator Initialize(List<BGMItemCell.BGMDto> bgmList)
        {
            this._dataList = bgmList;

            foreach (var bgm in bgmList)
            {
                // These keys match what BGMItemCell later requests: the file name without .mp3 and
                // /bgm/thumb/ plus the image name. Because of that, playback and thumbnails can
                // use the files fetched here.
                AudioClipLoader.BGM.RegisterDownloadInfo(
                    bgm.bgm_file_name.Replace(".mp3", string.Empty),
                    ResourceDownloader.QueueType.Default
                );
                TextureLoader.Default.RegisterDownloadInfo($"/bgm/thumb/{bgm.image_file_name}",
                    ResourceDownloader.QueueType.Default);
            }

            yield return ResourceDownloader.StartDownloadAndWait(
                queueType: ResourceDownloader.QueueType.Default);
            
            this.SetItemList(bgmList);

            // The list always starts unfiltered, and listeners are cleared so a repeat Initialize
            // does not stack handlers.
            _acquiredOnlyActive.SetActive(false);
            _acquiredOnlyBtn.onClick.RemoveAllListeners();
            _acquiredOnlyBtn.onClick.AddListener(OnClickAcquiredOnlyButton);
        }

        /// <summary>
        /// セルを作成する際に呼ばれる、今回は何もしない
        /// </summary>
        /// <param name="itemCell"></param>
        protected override void OnCreateCell(BGMItemCell itemCell)
        {
        }

        /// <summary>
        /// 取得済みのみ表示ボタンが押された時
        /// </summary>
        private void OnClickAcquiredOnlyButton()
        {
            // Does nothing before Initialize has stored a list, or when that list is empty.
            if (this._dataList == null || _dataList.Count == 0)
            {
                return;
            }

            var flg = !_acquiredOnlyActive.activeSelf;
            _acquiredOnlyActive.SetActive(flg);

            // When filtering, a new list of acquired entries is built. Otherwise the stored full
            // list is passed back, so the filter can always be undone.
            var activeList = flg ? this._dataList.Where(d => d.isAcquired).ToList() : this._dataList;
            
            this.SetItemList(activeList);
        }
    }
}
