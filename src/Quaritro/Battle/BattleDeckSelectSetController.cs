/*
 * Drives the three battle decks on the deck selection screen and their auto-build button.
 * Initialize stores the card pool, the battle info and the battle id, gives one shared
 * BattleDeckSetDto to every BattleDeckController, and wires the button. DisplayUpdate re-runs
 * Initialize with the stored state. A button press goes through OnAutoDeckButton, which may first
 * show a skill confirmation popup and stops unless the player agrees. EditDeckAutomatically then
 * fills three five-slot decks from the pool and writes them into the shared set. If anything
 * differs, ConnectDeckEditApi sends them and puts the old lineup back when the request fails.
 */
using Quaritro.Card;
using Quaritro.Card.DeckEdit;
using Quaritro.Card.DeckEdit.BattleDeckEdit;
using Quaritro.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Battle
{
    public class BattleDeckSelectSetController : MonoBehaviour
    {
        [SerializeField]
        List<BattleDeckController> DeckControllerList;
        [SerializeField]
        Button AutoDeckEditButton;
        /// <summary>
        /// Wraps the same list object as DeckDto.deck, so card lists written here are also seen
        /// through DeckDto.
        /// </summary>
        BattleDeckSetDto DeckSetData;
        /// <summary>
        /// Pool the auto edit draws from; the auto edit works on a copy, so this list is neither
        /// reordered nor emptied.
        /// </summary>
        List<CardSummaryDto> CardList;
        BattleInfoDto DeckDto;
        /// <summary>
        /// Stays 0 unless passed in; 0 leaves m_battle_id out of the deck edit request.
        /// </summary>
        int MBattleId;

        public void Initialize(List<CardSummaryDto> cardList, BattleInfoDto deckDto, int m_battle_id = 0)
        {
            DeckSetData = new BattleDeckSetDto()
            {
                deck_list = deckDto.deck
            };
            CardList = cardList;
            DeckDto = deckDto;
            MBattleId = m_battle_id;

            var index = 0;
            foreach (var deck in DeckControllerList)
            {
                // Tower options are applied before each deck's Initialize runs.
                if (DeckDto.tower_battle_info != null)
                {
                    deck.SetCutomOption(DeckDto.tower_battle_info);
                }
                // Every controller gets the same set object, its own index 0, 1 or 2, and the
                // enemy color's integer value minus one.
                deck.Initialize(DeckSetData, CardList, index, (int)DeckDto.enemy.color - 1, MBattleId);
                index++;
            }

            // Clearing first keeps repeated Initialize calls, such as those from DisplayUpdate,
            // from stacking click handlers.
            AutoDeckEditButton.onClick.RemoveAllListeners();
            AutoDeckEditButton.onClick.AddListener(() =>
            {
                StartCoroutine(OnAutoDeckButton());
            });
        }


        /// <summary>
        /// The deckSet argument is not used; it rebuilds from the shared card list and the stored
        /// DeckDto, and passes the stored MBattleId so the battle id is kept.
        /// </summary>
        public void DisplayUpdate(BattleDeckSetDto deckSet)
        {
            Initialize(CardManager.UCardList, DeckDto, MBattleId);
        }


        /// <summary>
        /// Builds three decks of five slots from a copy of CardList. A placed card is removed from
        /// the shared copy, so one card object fills at most one slot across all decks. The
        /// m_card_id check below only keeps the same card id out of a single deck. When isTutorial
        /// is true the request is sent even if nothing changed.
        /// </summary>
        public void EditDeckAutomatically(bool isTutorial)
        {
            var cardListForReplace = new List<CardSummaryDto>();
            cardListForReplace.AddRange(CardList);

            //デッキ編成後の情報を入れる仮のリスト
            var copyList = Enumerable.Range(0, 3).Select(v =>
                new BattleDeckDto()
                {
                    deck_number = v + 1,
                    card_list = new List<CardSummaryDto>()
                    {
                        null,null,null,null,null,
                    }
                }
            ).ToList();


            //デッキの数だけループ
            for (var deckIndex = 0; deckIndex < 3; deckIndex++)
            {
                //属性ソートを行う
                switch (DeckDto.enemy.color)
                {
                    // The pool is re-sorted for every deck with the comparer for the enemy color;
                    // any other color keeps the current order.
                    case CardType.red:
                        cardListForReplace.Sort(new PowerSort());
                        break;
                    case CardType.green:
                        cardListForReplace.Sort(new TechSort());
                        break;
                    case CardType.blue:
                        cardListForReplace.Sort(new SpeedSort());
                        break;
                    default:
                        //全敵共通の場合
                        break;
                }


                //空き５マス分ループ
                for (var slotIndex = 0; slotIndex < 5; slotIndex++)
                {
                    //  先頭のカードがすでに編成されていれば後ろへ移動し、未編成のカードを探す
                    var sortCount = 1;
                    // Each pass moves the head card back to index sortCount and sortCount grows.
                    // For example, [A, B, C] with A already in the deck becomes [B, A, C], and B
                    // is tried next. The Count check ends the loop once the pool has been cleared.
                    while (cardListForReplace.Count > 0 && copyList[deckIndex].card_list.Exists(c => c != null && c.m_card_id == cardListForReplace[0].m_card_id))
                    {
                        //全て走査したらそれ以上移動しないようにしておく
                        if (sortCount >= cardListForReplace.Count)
                        {
                            // Once sortCount reaches the pool length the pool is emptied, which
                            // leaves every remaining slot of this deck and of the later decks
                            // null.
                            cardListForReplace.Clear();
                            break;
                        }

                        var firstCard = cardListForReplace.FirstOrDefault();
                        //　すでにデッキにあるカードを後ろに移動
                        cardListForReplace.Remove(firstCard);
                        cardListForReplace.Insert(sortCount, firstCard);
                        sortCount++;
                    }

                    // Same list object as the pool, unless the first-slot filters below build a
                    // new one.
                    var candidates = cardListForReplace;

                    // 1枚目のカード
                    if (slotIndex == 0)
                    {
                        // The first slot only takes a card of the enemy's color, and in a tower
                        // battle only a card of the leader character. If none qualifies, the slot
                        // stays null even though other cards remain.
                        Func<CardSummaryDto, bool> leaderFilter = null;
                        // タワーバトルであればリーダーキャラクタのカードに絞る
                        if (DeckDto.tower_battle_info != null)
                        {
                            leaderFilter = card => card.character_id == DeckDto.tower_battle_info.leader_chara_id;
                        }
                        if (leaderFilter != null)
                        {
                            candidates = cardListForReplace.Where(leaderFilter).ToList();
                        }
                        // 対象属性のみ取得
                        candidates = candidates.Where(c => c.card_type == DeckDto.enemy.color).ToList();
                    }
                    // 2枚目以降は残りのカードが空きマスより少なければ配置しない
                    else if (candidates.Count < 5 - slotIndex)
                    {
                        // Because candidates is the pool itself here, clearing also makes this
                        // slot null. Example: at slotIndex 1 with 3 cards left, 3 < 4, so slots 1
                        // to 4 stay empty and later decks get no cards.
                        cardListForReplace.Clear();
                    }

                    //あれば追加して、なければヌルを入れる
                    if (candidates.Count == 0)
                    {
                        copyList[deckIndex].card_list[slotIndex] = null;
                    }
                    else
                    {
                        var card = candidates.FirstOrDefault();
                        copyList[deckIndex].card_list[slotIndex] = card;
                        // Removing the card from the pool keeps it from being picked again for any
                        // slot.
                        cardListForReplace.Remove(card);
                    }
                }
            }

            // Captured before the copy lists are assigned. Because card_list is replaced by a new
            // list rather than edited in place, these still hold the lineup from before this edit.
            var saved = DeckSetData.deck_list.Select(d => d.card_list).ToList();
            // True when at least one slot changed, by card_number.
            var isChanged = false;
            //変更があったか
            for (var deckIndex = 0; deckIndex < 3; deckIndex++)
            {
                //空き５マス分ループ
                for (var slotIndex = 0; slotIndex < 5; slotIndex++)
                {
                    var before = DeckSetData.deck_list[deckIndex].card_list[slotIndex];
                    var after = copyList[deckIndex].card_list[slotIndex];
                    // A slot counts as changed when one side is empty and the other is not, or
                    // when both hold cards with different card_number values.
                    if (before == null && after != null)
                    {
                        isChanged = true;
                    }
                    else if (before != null && after == null)
                    {
                        isChanged = true;
                    }
                    else if (before != null && after != null && before.card_number != after.card_number)
                    {
                        isChanged = true;
                    }
                }

                // Written for every deck, whether or not that deck changed.
                DeckSetData.deck_list[deckIndex].card_list = copyList[deckIndex].card_list;
            }

            // When nothing changed outside the tutorial, only an alert is shown and no request is
            // sent.
            if (!isChanged && !isTutorial)
            {
                RALDATOR.UpperView.AlertManager.ShowConfirmAlert(
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_deck_select_already_auto_edited"),
                    null,
                    RALDATOR.UpperView.UpperViewLayer.Alert,
                    RALDATOR.UpperView.AlertManager.SizeType.Small);
            }
            else
            {
                ConnectDeckEditApi(saved);
            }
        }


        /// <summary>
        /// Collects link skill ids from every deck and deck skill ids, skipping null entries. If
        /// there are any, it waits for the confirmation popup and stops unless the callback reports
        /// true; otherwise it goes straight to the auto edit.
        /// </summary>
        IEnumerator OnAutoDeckButton()
        {
            var linkSkillIds = new List<int>();
            var deckSkillIds = new List<int>();
            if (DeckDto.linkSkillData != null)
            {
                foreach (var x in DeckDto.linkSkillData)
                {
                    if (x == null || x.Count == 0)
                    {
                        continue;
                    }
                    foreach (var y in x)
                    {
                        if (y == null)
                        {
                            continue;
                        }
                        linkSkillIds.Add(y.m_card_link_skill_id);
                    }
                }
            }
            if (DeckDto.deckSkillData != null)
            {
                foreach (var x in DeckDto.deckSkillData)
                {
                    if (x == null)
                    {
                        continue;
                    }
                    deckSkillIds.Add(x.m_deck_skill_id);
                }
            }
            if (0 < linkSkillIds.Count || 0 < deckSkillIds.Count)
            {
                var agreed = false;
                yield return new SkillActivatedConfirmPopupManager().ShowAndWait(linkSkillIds, deckSkillIds, (a) => { agreed = a; });
                if (!agreed)
                {
                    yield break;
                }
            }
            EditDeckAutomatically(false);
        }


        /// <summary>
        /// Sends the current contents of DeckSetData and uses saved only to restore them if the
        /// request fails.
        /// </summary>
        void ConnectDeckEditApi(List<List<CardSummaryDto>> saved)
        {
            // Holds one inner array of five card_number values per deck, with 0 for an empty slot,
            // e.g. [[12, 0, 0, 0, 0], …].
            var jsonArray = new JsonArray<JsonArray<int>>();
            foreach (var deck in DeckSetData.deck_list)
            {
                // JSONに変換して送る
                jsonArray.Add(new JsonArray<int>() {
                    deck.card_list[0]==null?0:deck.card_list[0].card_number,
                    deck.card_list[1]==null?0:deck.card_list[1].card_number,
                    deck.card_list[2]==null?0:deck.card_list[2].card_number,
                    deck.card_list[3]==null?0:deck.card_list[3].card_number,
                    deck.card_list[4]==null?0:deck.card_list[4].card_number
                });
            }

            // deck_category is taken from the first deck only.
            var deckCategory = DeckSetData.deck_list.FirstOrDefault().deck_category;

            // APIの準備
            var api = new BattleDeckMemberChangeApi();

            if (MBattleId > 0)
            {
                api.PostParameter[ParameterKey.m_battle_id.ToString()] = MBattleId.ToString();
            }

            api.PostParameter[ParameterKey.deck_category.ToString()] = deckCategory.ToString();
            api.PostParameter[ParameterKey.deck_number.ToString()] = DeckSetData.deck_list[0].deck_number; // バトルでは１つしか来ないのでリストの先頭のものでOK
            api.PostParameter[ParameterKey.members.ToString()] = jsonArray;


            // Captured so that a failed response restores the set that was sent, even if
            // Initialize has replaced DeckSetData in the meantime.
            var deckSet = DeckSetData;
            // APIにつなぎにいく
            api.Connect<BaseDto>((bool suc, BaseDto resp) =>
            {
                // On failure the lineup from before the auto edit is put back.
                if (!suc)
                {
                    for (int i = 0; i < saved.Count; i++) { deckSet.deck_list[i].card_list = saved[i]; }
                }
                else
                {
                    // カードリスト変更イベントを発火させる
                    SingletonBehaviour<ContentsDataManager>.Instance.InvokeCardListChangedEvent();
                }
            });
        }

        /// <summary>
        /// Member names become post keys through ToString, so renaming one changes the request.
        /// </summary>
        enum ParameterKey
        {
            m_battle_id = 0,
            members = 1,
            deck_category = 2,
            deck_number = 3
        }
    }
}
