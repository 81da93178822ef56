/*
 * Draws one BGM row on the dress-up screen. It waits for the thumbnail, sets the frame sprite and
 * name colour by home status, and dims and locks rows that are not acquired. Clicking a locked row
 * offers a jump to the shop's medal exchange. Clicking an acquired row plays the track through
 * BGMManager and keeps its AudioSource, so Update refreshes the elapsed time each frame. If the
 * row is not already home, the click also asks CharaDressUpController to set it as home. BGMDto
 * copies an MBgm and adds read, home and acquired flags.
 */
using System.Collections;
using Quaritro;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.CharaDressUp.BGM
{
    /// <summary>
    /// 着せ替え画面のBGMのセル
    /// </summary>
    public class BGMItemCell : ItemListerCell<BGMItemCell.BGMDto>
    {
        /// <summary>
        /// サムネイル
        /// </summary>
        [SerializeField] private RawImage _thumRawImage;

        /// <summary>
        /// BGM名
        /// </summary>
        [SerializeField] private Text _nameText;

        /// <summary>
        /// 時間
        /// </summary>
        [SerializeField] private Text _timeText;

        /// <summary>
        /// ホーム設定アイコンのGameObject
        /// </summary>
        [SerializeField] private GameObject _homeSettingGO;

        /// <summary>
        /// 錠アイコンのGameObject
        /// </summary>
        [SerializeField] private GameObject _lockIconGO;

        /// <summary>
        /// 枠(選択)
        /// </summary>
        [SerializeField] private Sprite _frameSelected;

        /// <summary>
        /// 枠(未選択)
        /// </summary>
        [SerializeField] private Sprite _frameDefaut;

        /// <summary>
        /// BGMのDTO
        /// </summary>
        private BGMDto _dto;

        /// <summary>
        /// AudioSource
        /// </summary>
        private AudioSource _audioSource;

        /// <summary>
        /// 色：テキスト(非選択)
        /// </summary>
        private static readonly Color _textColorDefault = SiteConfig.TextMainColor;

        /// <summary>
        /// 色：テキスト(選択)
        /// </summary>
        private static readonly Color _textColorSelected = Color.white;

        public class BGMDto : MBgm
        {
            public BGMDto()
            {
            }

            /// <summary>
            /// Copies the five MBgm fields and resets all three flags to false. The caller has to
            /// set set_home and isAcquired afterwards for the row to draw as home or unlocked.
            /// </summary>
            public BGMDto(MBgm mBgm)
            {
                m_bgm_id = mBgm.m_bgm_id;
                bgm_file_name = mBgm.bgm_file_name;
                image_file_name = mBgm.image_file_name;
                description = mBgm.description;
                play_length = mBgm.play_length;
                read_flag = false;
                set_home = false;
                isAcquired = false;
            }

            /// <summary>
            /// 読んだかどうか
            /// </summary>
            public bool read_flag { get; set; }

            /// <summary>
            /// ホーム設定されているか
            /// </summary>
            public bool set_home { get; set; }

            /// <summary>
            /// 取得済みかどうか
            /// </summary>
            public bool isAcquired { get; set; }
        }

        /// <summary>
        /// BGMを描画する
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected override IEnumerator DrawData(BGMDto data)
        {
            // Kept because SetTimeDisplay, which Update also calls, reads play_length from it.
            this._dto = data;
            var isLoaded = false;
            // The loader reports through a callback. The flag lets this coroutine poll once per
            // frame and continue only after the texture is assigned.
            TextureLoader.Default.LoadOrDownload($"/bgm/thumb/{data.image_file_name}",
                (tex) =>
                {
                    this._thumRawImage.texture = tex;
                    isLoaded = true;
                }
            );

            while (!isLoaded)
            {
                yield return null;
            }

            // Rows not set as home drop any stored AudioSource, so Update stops rewriting their
            // time text.
            if (!data.set_home)
            {
                _audioSource = null;
            }

            this._nameText.text = data.description;
            this._timeText.color = Color.white;

            // 表示物を変更(デフォルト表示設定)
            foreach (var image in gameObject.GetComponentsInChildren<Image>())
            {
                image.color = Color.white;
            }

            foreach (var image in gameObject.GetComponentsInChildren<RawImage>())
            {
                image.color = Color.white;
            }

            var btnImg = gameObject.GetComponent<Image>();
            btnImg.sprite = data.set_home ? this._frameSelected : this._frameDefaut;

            this._nameText.color = data.set_home ? _textColorSelected : _textColorDefault;

            _homeSettingGO.SetActive(data.set_home);

            if (!data.isAcquired)
            {
                // 非表示
                foreach (var image in gameObject.GetComponentsInChildren<Graphic>())
                {
                    image.color = new Color(image.color.r * 0.5f, image.color.g * 0.5f, image.color.b * 0.5f);
                }

                var lockIcon = _lockIconGO.GetComponent<Image>();
                lockIcon.color = Color.white;
            }

            _lockIconGO.SetActive(!data.isAcquired);

            var button = gameObject.GetComponent<Button>();
            // Clearing listeners first keeps a single click handler when a cell is redrawn.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnClickButton);

            var commonButtonAction = gameObject.GetComponent<CommonButtonAction>();

            // Click sound is enabled only for unacquired rows, and the press animation only for
            // rows not already set as home.
            commonButtonAction.soundEnabled = !data.isAcquired;
            commonButtonAction.animationEnabled = !data.set_home;

            // With no argument, the elapsed part starts at zero until a track plays from this row.
            SetTimeDisplay();
        }

        /// <summary>
        /// 毎フレーム呼ばれる
        /// </summary>
        private void Update()
        {
            if (this._audioSource != null)
            {
                // _audioSource is set only after this row starts playback, so only that row shows
                // a running time.
                SetTimeDisplay(this._audioSource.time);
            }
        }

        /// <summary>
        /// ボタンが押された時
        /// </summary>
        private void OnClickButton()
        {
            // Unacquired rows show a yes/no alert. Only "yes" leaves for the shop, opening the
            // medal exchange on its BGM tab.
            if (!currentData.isAcquired)
            {
                var externalTextController = SingletonBehaviour<ExternalTextController>.Instance;

                var title = externalTextController.GetText("dressup_bgm_confirm_title");
                var body = externalTextController.GetText("dressup_bgm_confirm_body");
                var textButtonYes = externalTextController.GetText("dressup_bgm_to_shop_exchange");
                var textButtonNo = externalTextController.GetText("common_button_close");
                AlertManager.ShowYesNoAlert(title, body, textButtonYes, textButtonNo
                    , (yes) =>
                    {
                        if (yes)
                        {
                            SceneTransitionManager.GotoScene(SceneType.ShopList,
                                new Shop.ShopListSceneParams(Shop.ShopDisplayType.exchange_medal, Shop.ShopUseMedal.TabType.BGM),
                                TransitionType.FadeBlack);
                        }
                    });
            }
            else
            {
                StartCoroutine(PlayBGMAndSetHome());
            }
        }

        /// <summary>
        /// BGMを再生しホームにセットする
        /// </summary>
        /// <returns></returns>
        private IEnumerator PlayBGMAndSetHome()
        {
            // Playback is awaited before CurrentBGM is read, so the stored source belongs to this
            // track.
            yield return BGMManager.Instance.PlayBGM(GetBGMFileNameBody(this._currentData.bgm_file_name), false);

            this._audioSource = BGMManager.Instance.CurrentBGM;

            // Skips the set-home request when this track is already home, so a repeat click only
            // replays it.
            if (!this._currentData.set_home)
            {
                base.StartCoroutine(CharaDressUpController.Main.SetHomeAndRefresh(null, null,
                    this._currentData.m_bgm_id));
            }
        }

        /// <summary>
        /// 時間部分の表示を設定する
        /// </summary>
        /// <param name="elapsedTime">経過時間</param>
        private void SetTimeDisplay(float elapsedTime = 0f)
        {
            // The format string pads two integer fields to two digits each. For example, 1 and 5
            // give 01:05, and the text becomes that value, a slash, then play_length.
            this._timeText.text = $"{StringUtil.ConvertTimeFormatToMMSS(elapsedTime, "{0:D2}:{1:D2}")}/{_dto.play_length}";
        }

        /// <summary>
        /// 拡張子を除いたBGMファイル名を返す
        /// </summary>
        /// <returns>拡張子を除く</returns>
        private static string GetBGMFileNameBody(string filename)
        {
            // Removes every ".mp3" occurrence, so "title.mp3" becomes "title". A name without it
            // is returned unchanged.
            return filename.Replace(".mp3", string.Empty);
        }
    }
}
