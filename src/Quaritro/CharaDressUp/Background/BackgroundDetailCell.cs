/*
 * Draws one background choice: thumbnail, name, a home frame with decoration swap, and a lock with
 * dimming when not acquired. Unlike the list cells, it is a plain MonoBehaviour filled by calling
 * DrawCell directly. Clicking a locked entry shows a closable notice. Clicking an acquired entry
 * requests it as home, applies the full background texture at once, and then invokes the callback
 * given to DrawCell.
 */
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Quaritro.CharaDressUp.Background
{
    using UnityEngine;
    using UnityEngine.UI;
    using RALDATOR.ResourceLoader;

    public class BackgroundDetailCell : MonoBehaviour
    {
        #region serializedField

        [SerializeField]
        private RawImage _thumRawImage;

        [SerializeField]
        private Text _nameText;

        [SerializeField]
        private GameObject _homeSettingGo;

        [SerializeField]
        private GameObject _topDecoGo;

        [SerializeField]
        private GameObject _lockIconGO;

        /// <summary>
        /// 枠(選択)
        /// </summary>
        [SerializeField] private Sprite _frameSelected;

        /// <summary>
        /// 枠(未選択)
        /// </summary>
        [SerializeField] private Sprite _frameDefaut;

        #endregion

        /// <summary>
        /// 背景のDTO
        /// </summary>
        private BackgroundItemCell.BackgroundGroupDto.BackgroundDto _currentData;

        /// <summary>
        /// Callback from the last DrawCell, run after an acquired background is applied. It may be
        /// null.
        /// </summary>
        private UnityAction _onConpleteChange;

        /// <summary>
        /// 色：テキスト(非選択)
        /// </summary>
        private static readonly Color TextColorDefault = SiteConfig.TextMainColor;

        /// <summary>
        /// 色：テキスト(選択)
        /// </summary>
        private static readonly Color TextColorSelected = Color.white;

        /// <summary>
        /// Stores the data and callback for OnClickButton, then redraws every visual state from
        /// scratch so the cell can be refilled with another background.
        /// </summary>
        public void DrawCell(BackgroundItemCell.BackgroundGroupDto.BackgroundDto data, UnityAction onConpleteChange)
        {
            this._currentData = data;
            this._onConpleteChange = onConpleteChange;

            TextureLoader.Default.Load(BackgroundImageManager.GetBackgroundThumbnailImagePath(data.background_file_name),_thumRawImage);
            this._nameText.text = data.name;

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

            this._nameText.color = data.set_home ? TextColorSelected : TextColorDefault;

            _homeSettingGo.SetActive(data.set_home);
            // The top decoration and the home marker are always opposite.
            _topDecoGo.SetActive(!data.set_home);

            _lockIconGO.SetActive(!data.isAcquired);

            if (!data.isAcquired)
            {
                // Rebuilds the same RGB with alpha 1. The name text is not dimmed below, because
                // Text is neither an Image nor a RawImage.
                _nameText.color = new Color(_nameText.color.r , _nameText.color.g , _nameText.color.b );
                // 非表示
                foreach (var image in gameObject.GetComponentsInChildren<Image>())
                {
                    // Halves each channel, so white becomes (0.5, 0.5, 0.5) with alpha reset to 1.
                    // The lock icon is then restored to white.
                    image.color = new Color(image.color.r * 0.5f, image.color.g * 0.5f, image.color.b * 0.5f);
                }
                foreach (var image in gameObject.GetComponentsInChildren<RawImage>())
                {
                    image.color = new Color(image.color.r * 0.5f, image.color.g * 0.5f, image.color.b * 0.5f);
                }

                var lockIcon = _lockIconGO.GetComponent<Graphic>();
                lockIcon.color = Color.white;
            }

            var button = gameObject.GetComponent<Button>();
            // Clearing listeners first keeps one click handler after each redraw.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnClickButton);
        }

        private void OnClickButton()
        {
            if (_currentData.isAcquired == false)
            {
                var externalTextController = SingletonBehaviour<ExternalTextController>.Instance;

                var title = externalTextController.GetText("dressup_bgm_confirm_title");
                var body = externalTextController.GetText("dressup_bgm_confirm_body");

                // Locked backgrounds only show a closable notice, with no route to a shop.
                RALDATOR.UpperView.AlertManager.ShowConfirmAlertClose(title,body);
            }
            else
            {
                // The home request runs as a coroutine, but the texture swap and callback below
                // happen immediately without waiting for it.
                StartCoroutine(CharaDressUpController.Main
                    .SetHomeAndRefresh(null, _currentData.m_background_id));

                var texture = TextureLoader.Default.Load(BackgroundImageManager.GetBackgroundImagePath(_currentData.background_file_name));
                // If the full image cannot be loaded, the current background stays as it is, but
                // the callback still runs.
                if (texture != null)
                    BackgroundImageManager.Instance.SetBackgroundTexture(texture);
                
                if (_onConpleteChange != null)
                    _onConpleteChange();
            }
        }
    }
}
