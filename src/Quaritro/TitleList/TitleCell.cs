namespace Quaritro.TitleList
{
    using Quaritro.Model;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using RALDATOR.ResourceLoader;
    using RALDATOR.UI;

    /// <summary>
    /// One title: its name and condition; held, it can be set as the main or sub title and its bonus taken once.
    /// </summary>
    public class TitleCell : ItemListerCell<MGlory>
    {
        [SerializeField]
        private RawImage _titleImage;
        [SerializeField]
        private Text _nameText;
        [SerializeField]
        private Text _conditionText;
        [SerializeField]
        private Text _stateText;
        [SerializeField]
        private Button _mainButton;
        [SerializeField]
        private Button _subButton;
        [SerializeField]
        private Button _bonusButton;

        protected override IEnumerator DrawData(MGlory data)
        {
            TextureLoader.Title.LoadOrDownload(data.m_glory_id, _titleImage);
            var text = SingletonBehaviour<ExternalTextController>.Instance;
            // A title with no held info counts as not owned, and all three buttons then stay
            // disabled.
            bool owned = data.OwnedGloryInfo != null;
            _nameText.text = data.name;
            _conditionText.text = data.condition_description;
            // Main is checked before sub and owned, so a title in both slots shows as main.
            _stateText.text = text.GetText(data.IsSetToMain ? "title_list_state_main" : data.IsSetToSub ? "title_list_state_sub" : owned ? "title_list_state_owned" : "title_list_state_not_owned");
            _mainButton.interactable = owned && !data.IsSetToMain;
            _subButton.interactable = owned && !data.IsSetToSub;
            // The && stops before OwnedGloryInfo when the title is not owned, so it never reads
            // null here.
            _bonusButton.interactable = owned && !data.OwnedGloryInfo.bonus_get_flag;

            // Cells are reused: the earlier title's listeners go first.
            var controller = FindObjectOfType<TitleListController>();
            _mainButton.onClick.RemoveAllListeners();
            // Each listener captures this draw's data, so a reused cell acts on the title it shows
            // now.
            _mainButton.onClick.AddListener(() => controller.SetTitle(data, true));
            _subButton.onClick.RemoveAllListeners();
            _subButton.onClick.AddListener(() => controller.SetTitle(data, false));
            _bonusButton.onClick.RemoveAllListeners();
            _bonusButton.onClick.AddListener(() => controller.GetBonus(data));
            yield break;
        }
    }
}
