using System;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Card.DeckEdit;
using Quaritro.FriendList;
using Quaritro.Model;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Battle
{
    /// <summary>
    /// Popup listing the active link skills of a battle's decks, split into one tab per MainSub
    /// value with a count badge on each tab.
    /// </summary>
    public class BattleDeckSelectLinkSkillConfirmPopup : PopupBase
    {
        [SerializeField]
        private TabGroup tabGroup;
        [SerializeField]
        private List<Tab> tabs;
        [SerializeField]
        private List<GameObject> badges;
        [SerializeField]
        private LinkSkillLister linkSkillLister;

        [SerializeField]
        private Button pbClose;
        private MainSub mainSubToShow;
        private List<LinkSkillInfo> linkSkills = new List<LinkSkillInfo>();

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="dto"><see cref="BattleInfoDto"/></param>
        public void Init(BattleInfoDto dto)
        {
            // Loaded once per Init and filtered per deck below, so a skill id missing from master
            // data is silently dropped.
            var allLinkSkills = MasterDataRepository.cardLinkSkill.FindAll().ToList();
            // dtoに含まれるデッキごと(メイン・ヘルプ)に有効リンクスキルを設定する
            for (int i = 0; i < 3; i++)
            {
                // Assumes exactly three decks at indexes 0 to 2; fewer entries in deck or
                // deck_skill_id_list throws.
                var deck = dto.deck[i];
                // A null id list for a deck counts as no active skills rather than failing.
                var activeLinkSkillIds = dto.battle_deck_info.deck_skill_id_list[i] ?? new int[] { };
                // 各デッキからスキル情報を取得して、当該デッキの提供するリンクスキルを決める
                var skillsOfCardsInDeck = allLinkSkills.Where(s => activeLinkSkillIds.Contains(s.m_card_link_skill_id)).ToList();
                foreach (var skillOfCardInDeck in skillsOfCardsInDeck)
                {
                    // linkSkills is never cleared, so calling Init twice on the same popup lists
                    // every skill twice.
                    linkSkills.Add(new LinkSkillInfo { LinkSkill = skillOfCardInDeck, Deck = deck });
                }
            }

            // 閉じるボタンを初期化
            pbClose.onClick.RemoveAllListeners();
            // RemoveAllListeners first so a repeated Init leaves only one close handler.
            pbClose.onClick.AddListener(() => HideAndDestroySelf(null));

            // タブを初期化
            foreach (var type in EnumUtil.GetValues<MainSub>())
            {
                // Copy taken so each tab's closure keeps its own MainSub value.
                var mainSubCopy = type;
                // Tabs are indexed by the enum's integer value, so the tabs list order must match
                // MainSub; AddListener is not cleared, so a second Init adds a second handler per
                // tab.
                tabs[(int)type].AddListener(() =>
                {
                    mainSubToShow = mainSubCopy;
                    Refresh();
                });
            }

            // Draws the tab for the default mainSubToShow, since this overload never sets it.
            Refresh();
        }

        //ホーム画面デッキ編集でスキルプルダウンから表示要求する場合に使用する
        public void Init(Card.DeckEdit.BattleDeckEdit.BattleDeckListDto dto, int deckNumber, MainSub mainSub = MainSub.main)
        {
            // Set before Refresh so the popup opens on the tab the caller asked for.
            mainSubToShow = mainSub;

            var allLinkSkills = MasterDataRepository.cardLinkSkill.FindAll().ToList();
            // dtoに含まれるデッキごと(メイン・ヘルプ)に有効リンクスキルを設定する
            var decks = dto.deck_list
                .Where(s => s.deck_number == deckNumber)
                .ToList();
            for (int i = 0; i < 3; i++)
            {
                // Takes the i-th deck with the matching number; fewer than three matches makes
                // First throw.
                var deck = decks.Skip(i).First();
                var activeLinkSkillIds = dto.battle_deck_info_list.GetLinkSkillIds(deck.deck_number, deck.main_sub);
                // 各デッキからスキル情報を取得して、当該デッキの提供するリンクスキルを決める
                var skillsOfCardsInDeck = allLinkSkills.Where(s => activeLinkSkillIds.Contains(s.m_card_link_skill_id)).ToList();
                foreach (var skillOfCardInDeck in skillsOfCardsInDeck)
                {
                    linkSkills.Add(new LinkSkillInfo { LinkSkill = skillOfCardInDeck, Deck = deck });
                }
            }

            // 閉じるボタンを初期化
            pbClose.onClick.RemoveAllListeners();
            pbClose.onClick.AddListener(() => HideAndDestroySelf(null));

            // タブを初期化
            foreach (var type in EnumUtil.GetValues<MainSub>())
            {
                var mainSubCopy = type;
                tabs[(int)type].AddListener(() =>
                {
                    mainSubToShow = mainSubCopy;
                    Refresh();
                });
            }

            Refresh();
        }

        /// <summary>
        /// Re-selects the current tab, lists only its skills and updates every tab's badge from the
        /// full list.
        /// </summary>
        private void Refresh()
        {
            tabGroup.SelectTab(tabs[(int)mainSubToShow]);

            // 現在のタブのリンクスキルだけをリストアップ
            var linkSkillsInCurrentTab = linkSkills.Where(en => en.Deck.main_sub == mainSubToShow).ToList();
            linkSkillLister.SetItemList(linkSkillsInCurrentTab);

            // タブのバッジを更新
            foreach (var mainSubType in EnumUtil.GetValues<MainSub>())
            {
                // 当該タブのリンクスキルの個数
                var linkSkillCountInTab = linkSkills.Count(en => en.Deck.main_sub == mainSubType);

                // バッジのUI操作
                var badge = badges[(int)mainSubType];
                // Badges hide at zero and show the count otherwise; badges must be indexed like
                // tabs.
                badge.SetActive(linkSkillCountInTab > 0);
                badge.GetComponentInChildren<Text>().text = linkSkillCountInTab.ToString();
            }
        }
    }
}
