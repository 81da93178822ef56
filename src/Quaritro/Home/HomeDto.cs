/*
 * Server data models for the home screen, plus helpers that turn raw fields into master records.
 * HomeDto holds the home payload; setting its home character also records that character's id in
 * ContentsDataManager. Information and its lists hold news entries whose is_new flags are counted
 * for badges and cleared once read. CharacterDto and HomeCharaDto look up card, costume and voice
 * master records from MasterDataRepository and cache the card and costume. HomeCharaDto also pairs
 * each server voice entry with its master voice.
 */
using Quaritro;
using Quaritro.Card;
using Quaritro.Chara;
using Quaritro.CharaDetail;
using Quaritro.Common;
using Quaritro.Home;
using Quaritro.Model;
using Quaritro.Quest;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;

namespace Quaritro.Home
{
    public class HomeDto : BaseDto
    {
        public int                       stock_receivable_count { get; set; }
        public List<int>                 new_glory_list         { get; set; }
        private HomeCharaDto _home_chara;

        /// <summary>
        /// The setter reads value.m_chara_id, so assigning null throws. Every assignment also
        /// overwrites ContentsDataManager.Instance.homeCharaId.
        /// </summary>
        public HomeCharaDto home_chara
        {
            get { return _home_chara; }
            set
            {
                _home_chara = value;
                ContentsDataManager.Instance.homeCharaId = value.m_chara_id;
            }
        }

        public CharaIntimacy             chara_intimacy { get; set; }
        public Information               information    { get; set; }
        public List<FlickBannerDto>      banner_list    { get; set; }
        public List<PopupBody>           popup_list     { get; set; }
        public Mission                   mission        { get; set; }
        public List<LoginBonus>          login_bonus_list    { get; set; }
        public List<DifficultyAdditionalLabel> label_list    { get; set; }

        /// <summary>
        /// Only the first label is used. A null or empty label_list gives null, so callers must
        /// handle a missing label.
        /// </summary>
        public DifficultyAdditionalLabel QuestButtonAdditionalLabel
        {
            get { return label_list == null || label_list.Count == 0 ? null : label_list[0]; }
        }

        public MilkHallStatus            hakoniwa_status           { get; set; }
        public MenuStatus                menu_status               { get; set; }
        public RevivalFesButtonInfo      revival_fes_button_info   { get; set; }
        public List<Common.FlickBannerDto>  navi_menu_banner_info    { get; set; }


        public class CharaIntimacy : CharaDetailDto.CharaIntimacy
        {
            public int                      rest_intimacy_get_count { get; set; }
        }
        public class Mission
        {
            public int badge_count { get; set; }
            public bool is_beginner { get; set; }
            public bool is_clear_notice { get; set; }
            public bool beginner_intro_flag { get; set; }
        }

        public class MilkHallStatus
        {
            public bool is_finish = false;
        }
    }

    public class Information
    {
        public bool is_force { get; set; }
        public InformationDataLists information_lists { get; set; }


        public class InformationData
        {
            public int    m_information_id;
            public string title;
            public string image_file_name;
            public string start_date;
            public string label_name;
            public bool is_new;
            public string label_color;
            public string url_scheme;
        }

        public class InformationDataLists
        {
            public List<InformationData> events_list { get; set; }
            public List<InformationData> operation_list { get; set; }

            /// <summary>
            /// Both lists must be non-null, because each counter iterates its list directly.
            /// </summary>
            public int GetInfomationNewCount()
            {
                return GetEventInfomationNewCount() + GetUpdateInfomationNewCount();
            }

            public int GetEventInfomationNewCount()
            {
                var count = 0;
                foreach (var info in events_list)
                {
                    if (info.is_new)
                        count++;
                }

                return count;
            }

            public int GetUpdateInfomationNewCount()
            {
                var count = 0;
                foreach (var info in operation_list)
                {
                    if (info.is_new)
                        count++;
                }

                return count;
            }

            /// <summary>
            /// Clears is_new on every event entry in place. Views holding these same objects then
            /// see them as read, which lowers the event badge count to zero.
            /// </summary>
            public void ResetEventInfomationNewAll()
            {
                foreach (var info in events_list)
                {
                    info.is_new = false;
                }
            }

            public void ResetUpdateInfomationNewAll()
            {
                foreach (var info in operation_list)
                {
                    info.is_new = false;
                }
            }

        }
    }

    public class CharacterDto
    {
        public int m_card_id { get; set; }
        public string chara_name { get; set; }
        public string comment { get; set; }
        private MCard _mCard;
        /// <summary>
        /// Looks the card up once and caches it. If FindOne returns null, the lookup runs again on
        /// the next read.
        /// </summary>
        public MCard MCard
        {
            get
            {
                if (_mCard == null)
                {
                    _mCard = MasterDataRepository.card.FindOne(m_card_id);
                }
                return _mCard;
            }
        }
    }

    public class HomeCharaDto
    {
        public class HomeVoiceDto
        {
            public int m_voice_id { get; set; }
            public int priority { get; set; }
            public bool once_by_day_flag { get; set; }
            public int condition_home_costume_id { get; set; }
            public bool fullscreen_only_flag { get; set; }
        }

        /// <summary>
        /// Read-only pairing of a master voice with the server entry that selected it, built by
        /// GetHomeVoice.
        /// </summary>
        public class HomeVoive
        {
            private MVoice _mVoice;
            private HomeVoiceDto _homeVoice;

            public HomeVoive(MVoice mVoice_, HomeVoiceDto homeVoice_)
            {
                _mVoice = mVoice_;
                _homeVoice = homeVoice_;
            }

            public MVoice mVoice
            {
                get { return _mVoice; }
            }

            public HomeVoiceDto homeVoice
            {
                get { return _homeVoice; }
            }
        }

        public int m_chara_id { get; set; }
        public List<HomeVoiceDto> home_voice_list { get; set; }
        public int m_costume_id { get; set; }
        public bool is_display_fullscreen_mode { get; set; }
        private MCostume _MCostume;
        private int _m_costume_id;

        /// <summary>
        /// The cache is keyed on the costume id, so changing m_costume_id triggers a fresh lookup
        /// on the next read. _m_costume_id starts at 0, so when m_costume_id is 0 on the first read
        /// the ids already match and null is returned without a lookup.
        /// </summary>
        public MCostume MCostume
        {
            get
            {
                if (m_costume_id != _m_costume_id)
                {
                    _m_costume_id = m_costume_id;
                    _MCostume = MasterDataRepository.costume.FindOne(m_costume_id);
                }
                return _MCostume;
            }
        }

        /// <summary>
        /// home_voice_list must be non-null. Ids are passed in list order, and duplicates are
        /// passed through unchanged.
        /// </summary>
        public IList<MVoice> GetMVoice()
        {
            var ids = home_voice_list.Select(d => d.m_voice_id).ToList();
            return MasterDataRepository.voice.FindMany(ids);
        }

        /// <summary>
        /// Keeps home_voice_list order. Each entry takes the first master voice with the same id.
        /// Entries with no matching master record are dropped, and duplicate entries each get their
        /// own pair. For example, entries 5, 9, 5 with masters for 5 only give two pairs, both for
        /// voice 5.
        /// </summary>
        public List<HomeVoive> GetHomeVoice()
        {
            var voices     = GetMVoice();
            var homeVoices = new List<HomeVoive>();
            foreach (var homeVoice in home_voice_list)
            {
                foreach (var voice in voices)
                {
                    if (voice.m_voice_id == homeVoice.m_voice_id)
                    {
                        var item = new HomeVoive(voice, homeVoice);
                        homeVoices.Add(item);
                        break;
                    }
                }
            }

            return homeVoices;
        }
    }

    public class MenuStatus
    {
        public bool is_menu_notice { get; set; }
    }
}
