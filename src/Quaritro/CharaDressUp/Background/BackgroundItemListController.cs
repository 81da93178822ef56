/*
 * Feeds background groups into the scrolling list. Initialize registers every group and child
 * thumbnail path and waits for the shared download to finish. It then shows the full list with the
 * acquired-only filter off and binds the filter button. That button toggles between the stored
 * full list and a copy holding only acquired groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;
using Random = UnityEngine.Random;

namespace Quaritro.CharaDressUp.Background
{
    /// <summary>
    /// 背景アイテムリスト
    /// </summary>
    public class BackgroundItemListController : RecycleScrollItemLister<BackgroundItemCell, BackgroundItemCell.BackgroundGroupDto>
    {
        #region inspector
        
        /// <summary>取得済のみボタン</summary>
        [SerializeField]
        private Button _acquiredOnlyBtn;
        
        /// <summary>取得済のみ状態表示</summary>
        [SerializeField]
        private GameObject _acquiredOnlyActive;
        
        #endregion

        private List<BackgroundItemCell.BackgroundGroupDto> _dataList;

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="dataList">引き込んだデータ</param>
        public IEnumerator Initialize(List<BackgroundItemCell.BackgroundGroupDto> dataList)
        {
            this._dataList = dataList;

            // Both the group thumbnail and each child's thumbnail are queued, so everything is
            // fetched by the single wait below.
            foreach (BackgroundItemCell.BackgroundGroupDto dto in dataList)
            {
                TextureLoader.Default.RegisterDownloadInfo(
                        BackgroundImageManager.GetBackgroundThumbnailImagePath(dto.background_file_name)
                );

                foreach (BackgroundItemCell.BackgroundGroupDto.BackgroundDto dtoChild in dto.BackgroundList)
                {
                    TextureLoader.Default.RegisterDownloadInfo(BackgroundImageManager.GetBackgroundThumbnailImagePath(dtoChild.background_file_name));
                }
            }

            yield return ResourceDownloader.StartDownloadAndWait();

            // The filter indicator is reset because Initialize runs again on each tab switch and
            // home change, and the full list is shown afterwards.
            _acquiredOnlyActive.SetActive(false);
            this.SetItemList(dataList);

            // Clearing before adding keeps exactly one handler across repeated Initialize calls.
            _acquiredOnlyBtn.onClick.RemoveAllListeners();
            _acquiredOnlyBtn.onClick.AddListener(OnClickAcquiredOnlyButton);

            yield break;
        }


        /// <summary>
        /// 背景画像のパスを取得
        /// </summary>
        public static string GetBackgroundImagePath(string filename)
        {
            // Only that one exact file name is switched from .png to .jpg; every other path is
            // returned unchanged.
            var path = BackgroundImageManager.GetBackgroundImagePath(filename);

            //縛りで自宅BGはAndroidスタンダードなので、青空だけは圧縮をかさない特例のため
            return path.Replace("bg_a0010b.png", "bg_a0010b.jpg");
        }
        
        /// <summary>
        /// アイテムセル生成時の処理
        /// </summary>
        /// <param name="itemCell">生成されたアイテムセル</param>
        protected override void OnCreateCell(BackgroundItemCell itemCell)
        {
        }
        
        /// <summary>
        /// 取得済のみボタンを押したとき
        /// </summary>
        private void OnClickAcquiredOnlyButton()
        {
            // With no data, the indicator is not toggled.
            if (_dataList == null || _dataList.Count == 0) return;

            var isActive = !_acquiredOnlyActive.activeSelf;
            _acquiredOnlyActive.SetActive(isActive);

            // The filter reads _dataList, so turning it off restores the full list from the last
            // Initialize.
            List<BackgroundItemCell.BackgroundGroupDto> sortDataList = isActive
                    ? _dataList.Where(IsAcquired).ToList()
                    : _dataList;

            SetItemList(sortDataList);
        }
        
        private bool IsAcquired(BackgroundItemCell.BackgroundGroupDto d)
        {
            // This is the same rule as the cell's lock icon: true only when its first background
            // is acquired. The group check keeps First() from running on an empty list.
            return d.isAcquired && d.BackgroundList.First().isAcquired;
        }
    }
}
