/*
 * Draws one background group in the dress-up list and handles taps on it. The nested DTOs copy
 * master rows and add per-user flags to each background. A group reports a flag as true when any
 * of its backgrounds has it. DrawData derives the frame, text color, home marker and gray-out from
 * those flags. OnClickButton applies the same acquired rule: it either shows the no-acquire alert,
 * or sets the first background as home and loads the group's image.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.CharaDressUp.Background
{
    /// <summary>
    /// 背景アイテムセル
    /// </summary>
    public class BackgroundItemCell : ItemListerCell<BackgroundItemCell.BackgroundGroupDto>
    {
        /// <summary>
        /// This is the name text color when the group is not the home setting; the selected frame
        /// uses white instead.
        /// </summary>
        private static readonly Color _textColorDefault = SiteConfig.TextMainColor;
        private static readonly Color _textColorSelected = Color.white;

        #region SetData定義

        public class BackgroundGroupDto : MBackgroundGroup
        {
            public BackgroundGroupDto()
            {
            }
            

            public BackgroundGroupDto(MBackgroundGroup mbg)
            {
                this.m_background_group_id = mbg.m_background_group_id;
                this.name = mbg.name;
                this.background_file_name = mbg.background_file_name;
                // A group starts with an empty list, so read_flag, set_home and isAcquired all
                // report false until backgrounds are added.
                this.BackgroundList = new List<BackgroundDto>();
            }

            public List<BackgroundDto> BackgroundList { get; set; }

            public class BackgroundDto : MBackground
            {
                public BackgroundDto()
                {
                }

                public BackgroundDto(MBackground mb)
                {
                    this.m_background_id = mb.m_background_id;
                    this.m_background_group_id = mb.m_background_group_id;
                    this.name = mb.name;
                    this.background_file_name = mb.background_file_name;
                    this.description = mb.description;
                    // User flags start false; only the copied master fields carry data at this
                    // point.
                    this.read_flag = false;
                    this.set_home = false;
                    this.isAcquired = false;
                }
                
                public bool read_flag { get; set; }
                public bool set_home { get; set; }
                public bool isAcquired { get; set; }
            }

            /// <summary>
            /// A null or empty list gives false; otherwise the result is true if any child has the
            /// flag, e.g. children [false, true] give true.
            /// </summary>
            public bool read_flag => BackgroundList != null && BackgroundList.Count > 0 && BackgroundList.Any(bg => bg.read_flag);

            public bool set_home
            {
                get
                {
                    return BackgroundList != null && BackgroundList.Count > 0 && BackgroundList.Any(bg => bg.set_home);
                }
            }

            public bool isAcquired
            {
                get
                {
                    return BackgroundList != null && BackgroundList.Count > 0 && BackgroundList.Any(bg => bg.isAcquired);
                }
            }
        }

        #endregion

        #region inspector

        /// <summary>ポップアップ</summary>
        [SerializeField]
        private BackgroundDetailPopup _detailPopup;

        /// <summary>サムネイル画像</summary>
        [SerializeField]
        private RawImage _thumRawImage;

        /// <summary>グループ名</summary>
        [SerializeField]
        private Text _nameText;

        /// <summary>ホーム設定済み</summary>
        [SerializeField]
        private GameObject _homeSettingGO;

        /// <summary>トップこんてんつ</summary>
        [SerializeField]
        private GameObject _topDecoGO;

        [SerializeField]
        private GameObject _lockIconGO;

        [SerializeField]
        private Sprite _frameSelected;
        [SerializeField]
        private Sprite _frameDefaut;
        #endregion

        private List<Texture2D> _textures = new List<Texture2D>();

        protected override IEnumerator DrawData(BackgroundGroupDto data)
        {
            // D2 pads the group id to two digits, e.g. id 3 gives background_group_03.
            gameObject.name = $"background_group_{data.m_background_group_id:D2}";

            // データの引き込み
            TextureLoader.Default.Load(BackgroundImageManager.GetBackgroundThumbnailImagePath(data.background_file_name), _thumRawImage);
            _nameText.text = data.name;

            //未登録の背景をチェック
            var imageList = gameObject.GetComponentsInChildren<Image>();
            // Colors are reset to white before the gray-out below, because that step multiplies
            // the current color. Without the reset, a cell drawn twice while locked would go from
            // 0.5 to 0.25 brightness.
            foreach (var image in imageList)
                image.color = Color.white;

            var rawImage = gameObject.GetComponentsInChildren<RawImage>();
            foreach (var image in rawImage)
                image.color = Color.white;

            var backgroundImage = gameObject.GetComponent<Image>();
            backgroundImage.sprite = data.set_home ? _frameSelected : _frameDefaut;

            _nameText.color = data.set_home ? _textColorSelected : _textColorDefault;
            _homeSettingGO.SetActive(data.set_home);
            _topDecoGO.SetActive(!data.set_home);

            // An empty list makes data.isAcquired false, so First() is reached only when a
            // background exists. The result is true exactly when the first background is acquired.
            bool isAcquired = data.isAcquired && data.BackgroundList.First().isAcquired;

            if (!isAcquired)
            {
                // Keeps the RGB of the text color and sets alpha to 1.
                _nameText.color = new Color(_nameText.color.r, _nameText.color.g, _nameText.color.b);
                // Only active children are found here, so the lock icon is halved only if it is
                // still active from an earlier draw.
                var grayImageList = gameObject.GetComponentsInChildren<Image>();
                foreach (var image in grayImageList)
                    image.color = new Color(image.color.r * 0.5f, image.color.g * 0.5f, image.color.b * 0.5f);

                var grayRawImage = gameObject.GetComponentsInChildren<RawImage>();
                foreach (var image in grayRawImage)
                    image.color = new Color(image.color.r * 0.5f, image.color.g * 0.5f, image.color.b * 0.5f);

                // Restores the lock icon to full brightness after the halving loop above.
                _lockIconGO.GetComponent<Image>().color = Color.white;
            }

            _lockIconGO.SetActive(!isAcquired);

            // ボタン
            var button = gameObject.GetComponent<Button>();
            // Listeners are cleared first so that redrawing the same cell doesn't add a second
            // click handler.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnClickButton);
            yield break;
        }

        private void OnClickButton()
        {
            // A group with no backgrounds does nothing when tapped.
            if (_currentData.BackgroundList.FirstOrDefault() == null)
            {
                return;
            }

            bool isAcquired = _currentData.isAcquired && _currentData.BackgroundList.First().isAcquired;

            if(!isAcquired)
            {
                // SourceCardData returns an empty card when no card is linked. A null card name
                // therefore means no card matched, and no alert is shown.
                if (_currentData.BackgroundList.First().SourceCardData.card_name == null)
                {
                    return;
                }

                CharaDressUpController.ShowNoAcquireAlert(_currentData.BackgroundList.First().SourceCardData);
                return;
            }

            // The server call and the image download run as separate coroutines on this cell, so
            // the image load starts without waiting for the home setting to succeed.
            StartCoroutine(
                    CharaDressUpController.Main.SetHomeAndRefresh(
                            mBackgroundId_: _currentData.BackgroundList.FirstOrDefault()?.m_background_id
                    )
            );

            var isAnimation = _currentData.BackgroundList.FirstOrDefault().m_background_id != 1;

            StartCoroutine(
                    BackgroundImageManager.Instance.DownloadAndSetBackground(
                            BackgroundImageManager.GetBackgroundImagePath(_currentData.background_file_name)
                    )
            );
        }
    }
}
