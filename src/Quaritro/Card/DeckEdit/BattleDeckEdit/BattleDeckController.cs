/*
 * Manages one deck's row of card thumbnails in a battle deck editor and sends membership changes
 * to the server. Initialize stores the deck set, candidate cards, tab and battle id, creates the
 * thumbnail objects once, then redraws every slot and binds its tap and long-tap handlers. A tap
 * sets IsSelectable and ShouldHide on every candidate in ApplyReplaceble and opens a member-change
 * popup with the visible candidates. Picking a card edits the shared DeckSetData in place,
 * swapping cards when the picked one already sits in a deck, and posts through ConnectDeckEditApi.
 * A long tap fetches card details and opens a detail popup.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro.Card.DeckEdit.BattleDeckEdit
{
    public class BattleDeckController : MonoBehaviour
    {
        [SerializeField]
        private GameObject CardObject;

        [SerializeField]
        private BattleDeckEditCardListController MemberChangePopup;

        [SerializeField]
        private CardDetailController DetailController;

        [SerializeField]
        Transform cardLayout;

        [Header( "Text" )]
        [SerializeField]
        private Text TotalLabel;

        [SerializeField]
        private Text MainOrSub;

        [SerializeField]
        private Text lbLeaderSkill;

        [Header( "リンクスキル" )]
        [SerializeField]
        private Button pbLinkSkill;

        [SerializeField]
        private GameObject badgeLinkSkillCount;

        [SerializeField]
        private Text lbLinkSkillCount;
        
        #region private

        /// <summary>
        /// Zero-based tab index: it picks the status type (power + TabIndex) and the card color
        /// (TabIndex + 1), and a card belongs to this tab's category when card_type − 1 equals it.
        /// </summary>
        private int TabIndex;

        /// <summary>
        /// Filled only on the first Initialize; later calls reuse the controllers by slot index, so
        /// a deck must not have more members than the first call created.
        /// </summary>
        private List<SmallThumbnailItemController> CardControllerList;

        /// <summary>
        /// Shared with the popup's selection callback, which changes the card lists in place.
        /// </summary>
        private BattleDeckSetDto DeckSetData;
        private List<CardSummaryDto> CardList;

        /// <summary>
        /// Sent as m_battle_id only when it is greater than 0.
        /// </summary>
        private int MBattleId;
 
        /// <summary>
        /// Member names are used unchanged, through ToString, as POST parameter keys.
        /// </summary>
        enum ParameterKey
        {
            m_battle_id, 
            members, 
            deck_category, 
            deck_number, 
            main_sub, 
        }

        private CardType Color
        {
            get
            {
                // Tab 0 maps to (CardType)1, tab 1 to (CardType)2, and so on.
                return (CardType)( TabIndex + 1 );
            }
        }

        #endregion

        public void Initialize(BattleDeckSetDto squadron, List<CardSummaryDto> cardList, int deckIndex, int tabIndex, int m_battle_id = 0 )
        {
            CardList = cardList;
            DeckSetData = squadron;
            TabIndex = tabIndex;
            MBattleId = m_battle_id;

            // deckIndex selects the deck in DeckSetData; slot 0 of its card list is the leader
            // slot.
            var squad = DeckSetData.deck_list[deckIndex];
            var memberList = squad.card_list;

            // リーダー
            CardSummaryDto leaderCard = memberList[ 0 ];
            if( leaderCard != null )
            {
                leaderCard.leader_flag = true;
            }

            if (CardControllerList == null)
            {
                CardControllerList = new List<SmallThumbnailItemController>();
                for (int i = 0; i < memberList.Count; i++)
                {
                    CreateCardObject(memberList[i], i, squad);
                }
            }

            for (int i = 0; i < memberList.Count; i++)
            {
                // Copies the loop index so that each click handler captures its own slot number
                // instead of the shared loop variable.
                int count = i;
                var member = memberList[i];
                var controller = CardControllerList[i];

                var thumbnalData = new ThumbnailDrawData(member, 0.7f, DefaultThumbnailType.NotSet, new[] { false, true, true, false, false, true });

                if (i == 0)
                {
                    thumbnalData.is_leader = true;

                    // An empty leader slot is drawn in the tab's color, and subclasses can adjust
                    // the thumbnail data further through SetCutomThumbnailData.
                    if (thumbnalData.is_empty)
                    {
                        thumbnalData.force_color = Color;
                        SetCutomThumbnailData(thumbnalData);
                    }
                }

                controller.DrawData( thumbnalData, CardStatusType.power + TabIndex, true );

                controller.onClick.AddSingleListener(() =>
                {
                    OnTapCard(member, count, squadron, squad);
                });

                controller.onLongTap.AddSingleListener(() =>
                        {
                            OnLongTapCard(member);
                        });
            }

            if( TotalLabel != null )
            {
                // Shows the deck's total for the current tab's parameter, formatted with comma
                // separators.
                TotalLabel.text = StringUtil.CreateCommaSeparatedNumber( squad.GetTotalParameter( tabIndex ) );
            }

            MainOrSub.text = ExternalTextController.Instance.GetText( "battle_deck_edit_deck_name_" + squad.main_sub );
            
            // リーダースキル表示
            if( lbLeaderSkill != null )
            {
                if( leaderCard == null )
                {
                    lbLeaderSkill.text = "-";
                }
                else
                {
                    // Produces "Lv.{skill level} {skill name}：{level description}" for the leader
                    // card.
                    lbLeaderSkill.text = string.Format( "Lv.{0} {1}：{2}" , leaderCard.skill_level , leaderCard.MCard.MCardSkill.name , leaderCard.MCardSkillLevel.description );
                }
            }

            if( pbLinkSkill != null )
            {
                pbLinkSkill.onClick.AddSingleListener( () =>
                {
                    BattleDeckEditController.Main.ShowLinkSkills( squad.deck_number, squad.main_sub );
                });
            }

            if( badgeLinkSkillCount != null && lbLinkSkillCount != null )
            {
                // The badge is shown only for a positive count, but the label text is updated
                // either way.
                int count = BattleDeckEditController.Main.CountLinkSkills( squad.deck_number, squad.main_sub );
                badgeLinkSkillCount.SetActive( count > 0 );
                lbLinkSkillCount.text = count.ToString();
            }
        }

        private void CreateCardObject(CardSummaryDto cardData, int cardIndex, BattleDeckDto deckData)
        {
            // Each clone goes under cardLayout and is appended to the list, so its list index
            // matches the slot index that Initialize uses.
            var cardObject = Instantiate(CardObject, cardLayout);
            var controller = cardObject.GetComponent<SmallThumbnailItemController>();
            CardControllerList.Add(controller);
            cardObject.SetActive(true);
        }

        private void ApplyReplaceble(CardSummaryDto before, int cardIndex, BattleDeckSetDto squadron, BattleDeckDto squad)
        {
            if( before != null )
            {
                Debug.Log(string.Format("before( card_number = {0}, m_card_id = {1} )", before.card_number, before.m_card_id));
            }
            foreach( var card in squad.card_list )
            {
                if( card != null )
                {
                    Debug.Log(string.Format("deck( card_number = {0}, m_card_id = {1} )", card.card_number, card.m_card_id));
                }
            }

            Debug.Log("CardList.Count = " + CardList.Count);
            // before is the card in the tapped slot and may be null for an empty slot; isCategory
            // is true only when that card belongs to the tab's category.
            var isLeader = squadron.IsSquadLeader(before);
            var isCategory = before != null && (int)before.card_type - 1 == TabIndex;

            foreach (var after in CardList)
            {
                // Every candidate starts out selectable and visible on each tap, and each rule
                // below can only restrict it.
                after.IsSelectable = true;
                after.ShouldHide = false;

                // The first deck that holds this candidate, matched by card_number; null when the
                // candidate is not in any deck.
                var squadWithAfter = squadron.deck_list.FirstOrDefault(s => s.card_list.Any(c => c != null && c.card_number == after.card_number));
                var isLeaderWithAfter = squadron.IsSquadLeader(after);
                var isCategoryWithAfter = (int)after.card_type - 1 == TabIndex;

                if (before != null)
                {
                    // 同じ番号は選択不可
                    if (before.card_number == after.card_number)
                    {
                        // The card already in the slot is hidden, since replacing it with itself
                        // does nothing.
                        after.IsSelectable = false;
                        after.ShouldHide = true;
                    }
                }

                // リーダー役でそのカテゴリーが違うもの、リーダー役カードでないものはリーダ選択不可
                if (isLeader && !isCategoryWithAfter && !IsSelectableLeader(before) )
                {
                    // With the base IsSelectableLeader returning true, this leader rule and the
                    // later one that also calls IsSelectableLeader(before) only take effect in
                    // subclasses that override it.
                    after.IsSelectable = false;
                }

                // 別部隊にリーダー役がいる時のリーダー役カード以外は非選択
                if (squadWithAfter != null && isLeaderWithAfter && !isCategory )
                {
                    // A candidate that leads a deck cannot replace a card outside the tab's
                    // category.
                    after.IsSelectable = false;
                }

                if (isLeaderWithAfter && isCategory && !IsSelectableLeader(before))
                {
                    after.IsSelectable = false;
                }


                // 部隊に同じカードが入っている場合選択不可
                foreach (var slot in squad.card_list)
                {
                    if (slot == before)
                    {
                        continue;
                    }
                    if (slot == null)
                    {
                        continue;
                    }

                    // Another slot in this deck already holding a different copy of the same
                    // master card (same m_card_id, different card_number) hides the candidate, so
                    // one deck never holds two copies of a card.
                    if (slot.m_card_id == after.m_card_id && slot.card_number != after.card_number)
                    {
                        after.IsSelectable = false;
                        after.ShouldHide = true;
                        Debug.Log( string.Format( "3 after( card_number = {0}, m_card_id = {1} )" , after.card_number , after.MCard.m_card_id ) );
                        continue;
                    }
                }

                // 別の部隊に同じカードが入っている場合も選択不可
                if (squadWithAfter != null && squadWithAfter != squad && squadWithAfter.card_list.Any(slot => slot != null && slot.card_number != after.card_number && before != null && slot.m_card_id == before.m_card_id))
                {
                    // If the candidate's own deck holds another copy of the replaced card's master
                    // card, a swap would move before into that deck and put two copies there, so
                    // the candidate is hidden.
                    after.IsSelectable = false;
                    after.ShouldHide = true;
                }
                if (IsDisableBeforeEmpty(squadron, before, after))
                {
                    // In the base rule, filling an empty slot excludes every card already in the
                    // deck set, so only unassigned cards can fill it.
                    after.IsSelectable = false;
                }
            }
        }

        private void OnTapCard(CardSummaryDto cardData, int cardIndex, BattleDeckSetDto squadron, BattleDeckDto deckData)
        {
            // The display fields are set on every candidate before the popup opens, and
            // ApplyReplaceble runs next because the popup filter reads the ShouldHide flags it
            // sets.
            CardList.ForEach((c) =>
                {
                    c.DisplayDeckCategory = deckData.deck_category.ToString();
                    c.DisplayDeckNumber = TabIndex + 1;
                }
            );
            ApplyReplaceble(cardData, cardIndex, squadron, deckData);

            var memberChangeController =
                UpperViewManager.CreateAndShow(MemberChangePopup, UpperViewMode.Popup, UpperViewLayer.Popup);

            // For a member slot, every candidate that is not hidden is offered; for the leader
            // slot (cardIndex 0), only candidates of the tab's category that also pass
            // IsSelectableLeader are offered.
            memberChangeController.Initialize(CardList.FindAll(c => { return ( cardIndex != 0 || ( (int)c.card_type - 1 == TabIndex && IsSelectableLeader( c ) ) ) && c.ShouldHide == false; } ), newCardData =>
                {
                    CardSummaryDto replaceAfter = null;
                    int squadIndex = 0;
                    // Searches the decks in order for the picked card; squadIndex is read only
                    // when a match is found.
                    for( int i = 0; i < DeckSetData.deck_list.Count; ++i )
                    {
                        squadIndex = i; 
                        replaceAfter = DeckSetData.deck_list[ i ].card_list.Where( ( card ) => !( card == null ) ).FirstOrDefault( ( card ) => card.card_number == newCardData.card_number ); 
                        if( replaceAfter != null )
                        {
                            break;
                        }
                    }

                    // The tapped deck is found again by its main_sub value rather than by
                    // deckIndex.
                    var squadIndexCurrent = DeckSetData.deck_list.FindIndex(d => d.main_sub == deckData.main_sub);
                    
                    if (replaceAfter != null)
                    {
                        var replaceAfterCardIndex = DeckSetData.deck_list[ squadIndex ].card_list.IndexOf(replaceAfter);
                        var replaceBefore = deckData.card_list[cardIndex];

                        // Swap: if deck 1 slot 3 holds the picked card B and the tapped slot holds
                        // A, the tapped slot becomes B and deck 1 slot 3 becomes A (or empty if A
                        // was null); with no index given, every deck is posted because two decks
                        // can change.
                        DeckSetData.deck_list[ squadIndexCurrent ].card_list[cardIndex] = (CardSummaryDto)newCardData;
                        DeckSetData.deck_list[ squadIndex ].card_list[replaceAfterCardIndex] = replaceBefore;
                        ConnectDeckEditApi( DeckSetData.deck_list[ squadIndexCurrent ] );
                    }
                    else
                    {
                        // The picked card was in no deck, so only the tapped deck changes and only
                        // that deck is posted.
                        DeckSetData.deck_list[ squadIndexCurrent ].card_list[cardIndex] = (CardSummaryDto)newCardData;
                        ConnectDeckEditApi( DeckSetData.deck_list[ squadIndexCurrent ], squadIndexCurrent );
                    }

                }, 
                new ThumbnailDrawData(cardData, 0.8f, DefaultThumbnailType.NoImage, new[] { false, true, true, false, false, false, false, false, true }), 
                (CardType)(TabIndex + 1), cardIndex==0);
        }
        
		private void OnLongTapCard( CardSummaryDto cardData )
		{
			// An empty slot does nothing; otherwise the detail popup opens only after the detail
			// request succeeds.
			if( cardData == null ) return;
			new CardDetailApi( cardData.card_number ).Connect<CardDetailDto>( ( suc , dto ) =>
				{
					if( !suc ) return;
                    var cardDetailController = UpperViewManager.CreateAndShow(DetailController, UpperViewMode.Popup, UpperViewLayer.Popup);
                    cardDetailController.Initialize(dto.card_detail, false, null, false, CardList, dto.is_enable_evolve);
                } );
		}


        /// <summary>
        /// 編成変更API発行
        /// </summary>
        /// <param name="deckData">発行対象</param>
        /// <param name="deckIndex">発行インデックス(-1で全部隊を発行)</param>
        private void ConnectDeckEditApi(BattleDeckDto deckData, int deckIndex = -1)
        {
            var api = new BattleDeckMemberChangeApi();
            // Single-deck mode posts that deck's category, number, main_sub and its first five
            // slots, and reads slots 0 through 4, so card_list must have at least five entries.
            if( deckIndex >= 0)
            {
                if (MBattleId > 0)
                {
                    api.PostParameter[ParameterKey.m_battle_id.ToString()] = MBattleId.ToString();
                }

                api.PostParameter.Add( ParameterKey.deck_category.ToString() , deckData.deck_category.ToString() );
                api.PostParameter.Add( ParameterKey.deck_number.ToString() , deckData.deck_number );
                api.PostParameter.Add( ParameterKey.main_sub.ToString() , deckData.main_sub );
                // Empty slots are sent as card number 0.
                api.PostParameter.Add(ParameterKey.members.ToString(), new JsonArray<int>
                {
                    DeckSetData.deck_list[deckIndex].card_list[0] != null ? DeckSetData.deck_list[deckIndex].card_list[0].card_number : 0,
                    DeckSetData.deck_list[deckIndex].card_list[1] != null ? DeckSetData.deck_list[deckIndex].card_list[1].card_number : 0,
                    DeckSetData.deck_list[deckIndex].card_list[2] != null ? DeckSetData.deck_list[deckIndex].card_list[2].card_number : 0,
                    DeckSetData.deck_list[deckIndex].card_list[3] != null ? DeckSetData.deck_list[deckIndex].card_list[3].card_number : 0,
                    DeckSetData.deck_list[deckIndex].card_list[4] != null ? DeckSetData.deck_list[deckIndex].card_list[4].card_number : 0
                });

                api.Connect<BaseDto>((suc, resp) =>
                {
                    if (!suc)
                    {
                        return;
                    }
                
                    // On success the card-list-changed event is raised; on failure the edits
                    // already made to DeckSetData stay as they are.
                    ContentsDataManager.Instance.InvokeCardListChangedEvent();
                });
            }
            else
            {
                // All-deck mode sends one five-number row per deck in deck_list order, uses the
                // first deck's deck_number and sends no main_sub.
                var info = new JsonArray<JsonArray<int>>();
                foreach (var squad in DeckSetData.deck_list)
                {
                    info.Add( new JsonArray<int>
                    {
                        squad.card_list[ 0 ] == null ? 0 : squad.card_list[ 0 ].card_number,
                        squad.card_list[ 1 ] == null ? 0 : squad.card_list[ 1 ].card_number,
                        squad.card_list[ 2 ] == null ? 0 : squad.card_list[ 2 ].card_number,
                        squad.card_list[ 3 ] == null ? 0 : squad.card_list[ 3 ].card_number,
                        squad.card_list[ 4 ] == null ? 0 : squad.card_list[ 4 ].card_number
                    } );
                }
                
                api = new BattleDeckMemberChangeApi();
                
                if (MBattleId > 0)
                {
                    api.PostParameter[ParameterKey.m_battle_id.ToString()] = MBattleId.ToString();
                }
                
                api.PostParameter[ParameterKey.deck_category.ToString()] = deckData.deck_category.ToString();
                api.PostParameter[ParameterKey.deck_number.ToString()] = DeckSetData.deck_list[0].deck_number;
                api.PostParameter[ParameterKey.members.ToString()] = info;

                api.Connect<BaseDto>((suc, resp) =>
                {
                    if (!suc)
                    {
                        return;
                    }
                
                    ContentsDataManager.Instance.InvokeCardListChangedEvent();
                });
            }
        }

        /// <summary>
        /// カスタム用のオプション情報の設定
        /// </summary>
        public virtual void SetCutomOption(object info)
        {
        }

        /// <summary>
        /// リーダーの部隊枠にデフォルト指定するカードのカラーをセットしている
        /// </summary>
        /// <param name="data"></param>
        protected virtual void SetCutomThumbnailData(ThumbnailDrawData data)
        {
        }

        public virtual bool IsSelectableLeader(CardSummaryDto card)
        {
            // The base version accepts every card as a leader; overrides restrict the leader-slot
            // popup filter and the leader rules in ApplyReplaceble.
            return true;
        }

        /// <summary>
        /// 解除済みかどうか
        /// </summary>
        public virtual bool IsDisableBeforeEmpty(BattleDeckSetDto deck, CardSummaryDto before, CardSummaryDto after)
        {
            // Example: tapping an empty slot (before is null) with a candidate that is already in
            // the deck set returns true, so that candidate is not selectable.
            return before == null && deck.Contains(after);
        }
    }
}
