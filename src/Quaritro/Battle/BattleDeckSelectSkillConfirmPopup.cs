/*
 * Popup listing the skills active in each of three decks, split into tabs by the decks' MainSub
 * value, with a count badge on each tab. Each Init overload fills _skills with one
 * CardComboSkillInfo per skill and deck, wires the close button and one listener per tab, then
 * calls Refresh. The quest overload reads link and deck skill ids from a BattleInfoDto. The
 * tutorial overload reads only link skill ids, for the decks with the given number. Refresh shows
 * the selected tab's entries and updates every badge; the close button and the back key both hide
 * and destroy the popup.
 */
using System.Collections.Generic;
using System.Linq;
using Quaritro.Card.DeckEdit.BattleDeckEdit;
using Quaritro.FriendList;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Battle
{
    public class BattleDeckSelectSkillConfirmPopup : PopupBase
    {
        [SerializeField] TabGroup _tabGroup;
        /// <summary>
        /// _tabs and _badges are indexed by the MainSub integer value, so their order must match
        /// that enum.
        /// </summary>
        [SerializeField] List<Tab> _tabs;
        [SerializeField] List<GameObject> _badges;
        [SerializeField] Sprite _badgeDeckSkill;
        [SerializeField] CardComboSkillLister _skillLister;
        [SerializeField] Button _pbClose;

        /// <summary>
        /// Filled by Init; Refresh only filters it.
        /// </summary>
        List<CardComboSkillInfo> _skills = new List<CardComboSkillInfo>();

        /// <summary>
        /// The quest overload does not set this, so that overload starts on the tab whose MainSub
        /// value is 0.
        /// </summary>
        MainSub mainSubToShow;


        // クエスト進行時に使用
        public void Init(BattleInfoDto dto)
        {
            // Expects dto.deck and both id lists to hold at least three entries; a null id list
            // counts as no skills.
            for (var i = 0; i < 3; i++)
            {
                var deckInfo = dto.deck[i];
                var linkIds = dto.battle_deck_info.link_skill_id_list[i] ?? new int[0];
                var linkSkills = MasterDataRepository.cardLinkSkill.FindMany(linkIds);
                // Deck skills are read only when at least one deck skill id exists, and they are
                // added before the deck's link skills.
                if (0 < dto.ActiveDeckSkillCount)
                {
                    var deckIds = dto.battle_deck_info.deck_skill_id_list[i] ?? new int[0];
                    var deckSkills = MasterDataRepository.deckSkill.FindMany(deckIds);
                    foreach (var deckSkill in deckSkills)
                    {
                        _skills.Add(new CardComboSkillInfo() { Deck = deckInfo, DeckSkill = deckSkill });
                    }
                }

                foreach (var linkSkill in linkSkills)
                {
                    _skills.Add(new CardComboSkillInfo() { Deck = deckInfo, LinkSkill = linkSkill });
                }
            }

            _pbClose.onClick.RemoveAllListeners();
            _pbClose.onClick.AddListener(() =>
            {
                HideAndDestroySelf(null);
            });

            foreach (MainSub mainSub in EnumUtil.GetValues<MainSub>())
            {
                // Each listener captures its own tab value.
                var mainSubCopy = mainSub;
                _tabs[(int)mainSub].AddListener(() =>
                {
                    mainSubToShow = mainSubCopy;
                    Refresh();
                });
            }

            Refresh();
        }

        // マイ編成チュートリアル時に使用
        public void Init(BattleDeckListDto dto, int deckNumber, MainSub mainSub = MainSub.main)
        {
            mainSubToShow = mainSub;
            // This is a lazy query. Skip(i).First() takes the i-th matching deck and throws if
            // fewer than three decks have this number.
            var deckList = dto.deck_list.Where(s => s.deck_number == deckNumber);
            for (var i = 0; i < 3; i++)
            {
                var deckInfo = deckList.Skip(i).First();
                var linkIds = dto.battle_deck_info_list.GetLinkSkillIds(deckInfo.deck_number, deckInfo.main_sub);
                var linkSkills = MasterDataRepository.cardLinkSkill.FindMany(linkIds);

                foreach (var linkSkill in linkSkills)
                {
                    _skills.Add(new CardComboSkillInfo() { Deck = deckInfo, LinkSkill = linkSkill });
                }
            }

            _pbClose.onClick.RemoveAllListeners();
            _pbClose.onClick.AddListener(() =>
            {
                HideAndDestroySelf(null);
            });

            foreach (MainSub sub in EnumUtil.GetValues<MainSub>())
            {
                var mainSubCopy = sub;
                _tabs[(int)sub].AddListener(() =>
                {
                    mainSubToShow = mainSubCopy;
                    Refresh();
                });
            }

            Refresh();
        }


        void Refresh()
        {
            // Selecting the tab here keeps the tab UI in step with mainSubToShow when Refresh is
            // called from Init.
            _tabGroup.SelectTab(_tabs[(int)mainSubToShow]);

            // タブで絞りこんだリストを出す
            var skillsToShow = _skills.Where(en => en.Deck.main_sub == mainSubToShow).ToList();
            _skillLister.SetItemList(skillsToShow);

            // タブの数字を更新する
            foreach (var mainSubType in EnumUtil.GetValues<MainSub>())
            {
                // Badge counts cover every skill in that tab, not only the tab being shown. For
                // example, two link skills and one deck skill in a tab show 3.
                var skillsInThisTab = _skills.Where(d => d.Deck.main_sub == mainSubType);
                var hasDeckSkill = skillsInThisTab.Any(d => d.DeckSkill != null);
                var total = skillsInThisTab.Count();
                var badge = _badges[(int)mainSubType];
                badge.SetActive(0 < total);
                badge.GetComponentInChildren<Text>(true).text = total.ToString();
                // The sprite is set only when the tab has a deck skill; otherwise the badge keeps
                // its current sprite.
                if (hasDeckSkill)
                {
                    badge.GetComponent<Image>().sprite = _badgeDeckSkill;
                }
            }
        }


        /// <summary>
        /// Runs the base handling, then the close button's handler, the same as a tap.
        /// </summary>
        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            if (_pbClose != null)
            {
                _pbClose.onClick.Invoke();
            }
        }
    }
}
