/*
 * Keeps one process-wide list of the user's card summaries behind static methods backed by a
 * lazily created single instance. InitalizeList replaces the list, UpdateList merges changes keyed
 * by card_number, and DeleteList drops entries by card_number. Get and UCardList hand out Clone()
 * results rather than the stored objects. GetPossessionCardUserAndMasterData joins stored entries
 * with master card rows by m_card_id.
 */
namespace Quaritro
{
    using Quaritro.Card;
    using Quaritro.Common;
    using Quaritro.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class CardManager
    {
        /// <summary>
        /// Filled through Update, it holds at most one entry per card_number, since a matching
        /// number replaces the entry instead of adding one.
        /// </summary>
        private List<CardSummaryDto> _uCardList = new List<CardSummaryDto>();
        private static CardManager _instance;

        /// <summary>
        /// Created on first access; every static member reaches the list through it.
        /// </summary>
        private static CardManager Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                _instance = new CardManager();
                return _instance;
            }
        }

        public static void InitalizeList(List<CardSummaryDto> itemList_)
        {
            Instance.InitalizeListImp(itemList_);
        }

        public static void UpdateList(List<CardSummaryDto> itemList_)
        {
            Instance.UpdateListImp(itemList_);
        }

        /// <summary>
        /// Each number removes only the first entry with that card_number, and numbers not present
        /// are ignored. The break right after Remove leaves the inner foreach before its enumerator
        /// advances, which would otherwise throw because the list changed mid-enumeration.
        /// </summary>
        public static void DeleteList(List<int> deleteList_)
        {
            foreach (int num in deleteList_)
            {
                foreach (CardSummaryDto dto in Instance._uCardList)
                {
                    if (dto.card_number == num)
                    {
                        Instance._uCardList.Remove(dto);
                        Debug.Log("CardManager : Delete Card[ " + dto.card_number + " ] m_card_id = " + dto.m_card_id);
                        break;
                    }
                }
            }
            Debug.Log("CardManager : Count = " + Instance._uCardList.Count);
        }

        /// <summary>
        /// Returns null when no entry matches, otherwise a Clone() of the first match.
        /// </summary>
        public static CardSummaryDto Get(int card_number_)
        {
            List<CardSummaryDto> list = (from i in Instance._uCardList
                where i.card_number == card_number_
                select i).ToList<CardSummaryDto>();
            if (list.Count <= 0)
            {
                return null;
            }
            return (CardSummaryDto) list[0].Clone();
        }

        public static int GetCount()
        {
            return Instance._uCardList.Count;
        }

        /// <summary>
        /// Builds a new list of Clone() results on every read, so adding to or removing from it
        /// leaves the stored list unchanged.
        /// </summary>
        public static List<CardSummaryDto> UCardList
        {
            get
            {
                List<CardSummaryDto> list = new List<CardSummaryDto>();
                foreach (CardSummaryDto dto in Instance._uCardList)
                {
                    list.Add((CardSummaryDto) dto.Clone());
                }
                return list;
            }
        }

        private void UpdateListImp(List<CardSummaryDto> itemList_)
        {
            if (this._uCardList == null)
            {
                this._uCardList = new List<CardSummaryDto>();
            }
            foreach (CardSummaryDto dto in itemList_)
            {
                this.Update(dto);
            }
            Debug.Log("CardManager : Count = " + this._uCardList.Count);
        }

        /// <summary>
        /// Upserts by card_number: a match is replaced by a Clone() of the incoming item, but
        /// deck_list and use_flag keep their stored values when the incoming ones are null. For
        /// example, stored use_flag true with incoming null stays true, while incoming false
        /// overwrites it. With no match, a Clone() is appended.
        /// </summary>
        private void Update(CardSummaryDto item_)
        {
            for (int i = 0; i < this._uCardList.Count; i++)
            {
                if (item_.card_number == this._uCardList[i].card_number)
                {
                    List<CardDeckDto> deck_list = this._uCardList[i].deck_list;
                    if (item_.deck_list != null)
                    {
                        deck_list = item_.deck_list;
                    }
                    bool? use_flag = this._uCardList[i].use_flag;
                    if (item_.use_flag.HasValue)
                    {
                        use_flag = item_.use_flag;
                    }
                    this._uCardList[i] = (CardSummaryDto) item_.Clone();
                    this._uCardList[i].deck_list = deck_list;
                    this._uCardList[i].use_flag = use_flag;
                    Debug.Log("CardManager : Update Card[ " + this._uCardList[i].card_number + " ] m_card_id = " + this._uCardList[i].m_card_id);
                    return;
                }
            }
            this._uCardList.Add((CardSummaryDto) item_.Clone());
            Debug.Log("CardManager : Add Card[ " + item_.card_number + " ] m_card_id = " + item_.m_card_id);
        }

        /// <summary>
        /// Clearing first and then reusing the merge path means duplicate card_numbers in the input
        /// collapse into one entry, the later item winning.
        /// </summary>
        private void InitalizeListImp(List<CardSummaryDto> itemList_)
        {
            Debug.Log("CardManager : Initialize");
            if (this._uCardList == null)
            {
                this._uCardList = new List<CardSummaryDto>();
            }
            this._uCardList.Clear();
            this.UpdateListImp(itemList_);
        }

        /// <summary>
        /// Collects every stored m_card_id into one FindMany call.
        /// </summary>
        private IList<MCard> GetPossessionCardMasterData()
        {
            int[] idList = (from uCard in this._uCardList
                select uCard.m_card_id).ToArray<int>();
            return MasterDataRepository.card.FindMany(idList);
        }

        /// <summary>
        /// Returns null, not an empty list, when nothing is stored. Each entry is paired with the
        /// first master row sharing its m_card_id; entries without one are left out, so the result
        /// can be shorter than the stored list.
        /// </summary>
        public static List<UserAndMasterCardData> GetPossessionCardUserAndMasterData()
        {
            if ((Instance._uCardList == null) || (Instance._uCardList.Count <= 0))
            {
                return null;
            }
            IList<MCard> list = Instance.GetPossessionCardMasterData();
            List<UserAndMasterCardData> list2 = new List<UserAndMasterCardData>();
            foreach (UserCardDto dto in Instance._uCardList)
            {
                foreach (MCard card in list)
                {
                    if (dto.m_card_id == card.m_card_id)
                    {
                        list2.Add(new UserAndMasterCardData(dto, card));
                        break;
                    }
                }
            }
            return list2;
        }
    }
}
