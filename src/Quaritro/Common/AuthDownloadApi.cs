/*
 * Declares the auth/download API and the DTOs that its response and the card and deck data are
 * read into. Assigning card_list, deck_list or item_list hands the list straight to the matching
 * manager without keeping it, so those properties act only while the response is being
 * deserialized. guide_status holds one step per guide type, indexed by the type value minus one.
 * The guide step methods report a step to the server and advance the local counter only when the
 * call succeeds. The card and deck DTOs implement Clone through copy constructors.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaritro.Common
{
    public class AuthDownloadApi : AbstractApi
    {
        public override string ApiName { get { return "auth/download"; } }
    }

    public class AuthDownloadDto : BaseDto
    {
        public StaminaDto stamina { get; set; }

        public List<Quaritro.Card.CardSummaryDto> card_list { set { CardManager.InitalizeList(value); } }

        public List<UserDeckGloupDto> deck_list { set { DeckManager.InitalizeList(value); } }

        public List<ItemList.UItemData> item_list { set { ItemManager.InitalizeList(value); } }

        public Album.UsedDto home_setting { get; set; }

        public bool is_display_evolve { get; set; }

        public List<int> guide_status { get; set; }

        public int GetGuideStep(Guide.GuideType guideType)
        {
            // Guide types are numbered from 1, so type 1 reads index 0. A type beyond the list's
            // length throws.
            return guide_status[(int)guideType - 1];
        }

        public System.Collections.IEnumerator ProceedGuideStep(Guide.GuideType guideType)
        {
            var isSuccess = false;
            // Sends the locally stored step for this guide type together with the type number.
            var apiGuideStep = new Tutorial.GuideStepApi((guide_status[(int)guideType - 1]), (int)guideType);
            // The response body is ignored, and only the success flag decides whether the step
            // advances.
            yield return apiGuideStep.ConnectAndWait<BaseDto>((bool suc, BaseDto d) =>
            {
                isSuccess = suc;
            });
            if (!isSuccess)
            {
                yield break;
            }
            // Incremented only after a successful call, so a failed request leaves the local step
            // unchanged.
            guide_status[(int)guideType - 1]++;

            yield break;
        }

        public System.Collections.IEnumerator ProceedGuideStepForInt(int guideTypeNumber, int guideStep)
        {
            var isSuccess = false;
            // Unlike ProceedGuideStep, the step sent comes from the caller, but the local counter
            // is still just incremented and not set to that value.
            var apiGuideStep = new Tutorial.GuideStepApi(guideStep, guideTypeNumber);
            yield return apiGuideStep.ConnectAndWait<BaseDto>((bool suc, BaseDto d) =>
            {
                isSuccess = suc;
            });
            if (!isSuccess)
            {
                yield break;
            }
            guide_status[guideTypeNumber - 1]++;

            yield break;
        }
    }

    public class PlayerDto
    {

    }

    public class StaminaDto
    {

    }

    public class UserCardDto : ICloneable
    {
        /// <summary>
        /// Backing field for m_card_id, protected so that subclasses overriding the virtual
        /// property can share it.
        /// </summary>
        protected int _card_id;
        private string _add_params = null;
        /// <summary>
        /// Numeric form of add_params, filled by the add_params setter or by the full constructor.
        /// </summary>
        protected List<int> _param_list;

        public UserCardDto()
        {

        }

        public UserCardDto(int card_number_, int m_card_id_,
            int card_level_, int card_exp_, int skill_level_, int limit_break_, int evovle_count_, bool protect_flag_,
            bool display_limit_break_flag_, string opened_node_id_list_, List<int> param_list_,
            List<Quaritro.Card.CardDeckDto> deck_list_, bool? use_flag_)
        {
            card_number = card_number_;
            m_card_id = m_card_id_;
            card_level = card_level_;
            card_exp = card_exp_;
            skill_level = skill_level_;
            limit_break = limit_break_;
            evolve_count = evovle_count_;
            protect_flag = protect_flag_;
            display_limit_break_flag = display_limit_break_flag_;
            opened_node_id_list = opened_node_id_list_;
            _param_list = param_list_;
            deck_list = deck_list_;
            use_flag = use_flag_;
        }

        /// <summary>
        /// Copies field values, but the param list and deck list are shared with the source, not
        /// duplicated. The add_params string is not carried over, only the parsed list.
        /// </summary>
        public UserCardDto(UserCardDto src_) : this(src_.card_number, src_.m_card_id,
            src_.card_level, src_.card_exp, src_.skill_level, src_.limit_break, src_.evolve_count, src_.protect_flag,
            src_.display_limit_break_flag, src_.opened_node_id_list, src_._param_list,
            src_.deck_list, src_.use_flag)
        { }

        public int card_number { get; set; }
        public virtual int m_card_id
        {
            get { return _card_id; }
            set { _card_id = value; }
        }
        public int card_level { get; set; }
        public int card_exp { get; set; }
        public int skill_level { get; set; }
        public int limit_break { get; set; }
        public virtual int evolve_count { get; set; }
        public bool protect_flag { get; set; }
        public bool display_limit_break_flag { get; set; }
        public string opened_node_id_list { get; set; }
        public string add_params
        {
            get { return _add_params; }
            set
            {
                _add_params = value;
                // Example: "3,10,7" becomes [3, 10, 7], replacing the previous list. A non-numeric
                // or empty entry makes int.Parse throw, and so does a null value.
                _param_list = value.Split(',').Select(int.Parse).ToList();
            }
        }
        public List<Quaritro.Card.CardDeckDto> deck_list { get; set; }
        /// <summary>
        /// Nullable, so a response without the flag can be told apart from false.
        /// </summary>
        public bool? use_flag { get; set; }

        public object Clone()
        {
            return new UserCardDto(this);
        }
    }

    public class UserDeckGloupDto : ICloneable
    {
        public class UserDeckDto: ICloneable
        {
            public UserDeckDto()
            {

            }

            /// <summary>
            /// Copies the name and all five card numbers. The members are strings and ints, so the
            /// copy shares nothing mutable.
            /// </summary>
            public UserDeckDto(UserDeckDto src_)
            {
                deck_name = src_.deck_name;
                card_number1 = src_.card_number1;
                card_number2 = src_.card_number2;
                card_number3 = src_.card_number3;
                card_number4 = src_.card_number4;
                card_number5 = src_.card_number5;
            }

            public string deck_name { get; set; }

            public int card_number1 { get; set; }

            public int card_number2 { get; set; }

            public int card_number3 { get; set; }

            public int card_number4 { get; set; }

            public int card_number5 { get; set; }

            public object Clone()
            {
                return new UserDeckDto(this);
            }
        }
        public UserDeckGloupDto()
        { }

        /// <summary>
        /// Deep-copies each of the seven decks through Clone, and any deck that is null in the
        /// source stays null in the copy.
        /// </summary>
        public UserDeckGloupDto(UserDeckGloupDto src_)
        {
            deck_category = src_.deck_category;
            deck_number = src_.deck_number;

            if (src_.main != null)
            {
                main = (UserDeckDto)src_.main.Clone();
            }
            if (src_.sub1 != null)
            {
                sub1 = (UserDeckDto)src_.sub1.Clone();
            }
            if (src_.sub2 != null)
            {
                sub2 = (UserDeckDto)src_.sub2.Clone();
            }
            if (src_.first != null)
            {
                first = (UserDeckDto)src_.first.Clone();
            }
            if (src_.second != null)
            {
                second = (UserDeckDto)src_.second.Clone();
            }
            if (src_.third != null)
            {
                third = (UserDeckDto)src_.third.Clone();
            }
            if (src_.without != null)
            {
                without = (UserDeckDto)src_.without.Clone();
            }
        }

        public Card.DeckEdit.DeckCategory deck_category { get; set; }

        public int deck_number { get; set; }

        public UserDeckDto main;

        public UserDeckDto sub1;

        public UserDeckDto sub2;

        public UserDeckDto first;

        public UserDeckDto second;

        public UserDeckDto third;

        public UserDeckDto without;

        public object Clone()
        {
            return new UserDeckGloupDto(this);
        }
    }

    /// <summary>
    /// Pairs a user's card with its master record. Both are fixed at construction and exposed
    /// read-only.
    /// </summary>
    public class UserAndMasterCardData
    {
        private UserCardDto _user;
        private Model.MCard _master;

        public UserAndMasterCardData(UserCardDto user_, Model.MCard master_)
        {
            _user = user_;
            _master = master_;
        }

        public UserCardDto user
        {
            get
            {
                return _user;
            }
        }
        public Model.MCard master
        {
            get
            {
                return _master;
            }
        }
    }
}
