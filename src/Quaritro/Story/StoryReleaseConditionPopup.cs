using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Story
{
    /// <summary>
    /// Tells the player that a key is needed to open the story: shows the tab's key item (31 for
    /// main, 32 for sub) and how many are owned.
    /// </summary>
    public class StoryReleaseConditionPopup : PopupBase
    {
        [SerializeField]
        private RawImage _keyIcon;
        [SerializeField]
        private Text _keyCount;
        [SerializeField]
        private Button _closeButton;

        public void Initialize(StoryPartCategory part)
        {
            int keyItemId = part == StoryPartCategory.sub ? MItemData.ItemIdStoryKeySub : MItemData.ItemIdStoryKeyMain;
            TextureLoader.Item.LoadOrDownload(keyItemId, _keyIcon);
            _keyCount.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.CountOwnItems(keyItemId));
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() => HideAndDestroySelf());
        }

        /// <summary>
        /// The back key acts like the close button.
        /// </summary>
        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            if (_closeButton != null)
            {
                _closeButton.onClick.Invoke();
            }
        }
    }
}
