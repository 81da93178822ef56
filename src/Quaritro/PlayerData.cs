/*
 * Holds the player's profile, stamina, rank and menu data. Several setters ignore empty strings,
 * null objects or zero, so a response that omits a field leaves the earlier value in place. The
 * revival fes and banner setters also push the new value to NaviMenuController when that singleton
 * exists. item_list is never stored here and is handed to ItemManager instead.
 */
using Quaritro.Common;
using Quaritro.ItemList;
using System.Collections.Generic;
using RALDATOR;

namespace Quaritro
{
    public class PlayerData
    {
        public int dlap_uid { get; set; }

        private PlayerRankDto _rankData;
        private string _first_name;
        public string first_name
        {
            get
            {
                return _first_name;
            }

            set
            {
                // A null or empty value keeps the old name, and the field stays null until a
                // non-empty value arrives.
                if (string.IsNullOrEmpty(value) == false)
                {
                    _first_name = value;
                }
            }
        }
        private string _last_name;
        public string last_name
        {
            get
            {
                return _last_name;
            }

            set
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    _last_name = value;
                }
            }
        }
        private string _nickname;
        public string nickname
        {
            get
            {
                return _nickname;
            }

            set
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    _nickname = value;
                }
            }
        }

        public int max_lp
        {
            get
            {
                // Requires lp to have been assigned, because reading this while _lp is null throws
                // NullReferenceException.
                return lp.max_stamina;
            }
        }
        public int max_sp
        {
            get
            {
                return sp.max_stamina;
            }
        }

        private StaminaDto _lp = null;
        public StaminaDto lp
        {
            get
            {
                return _lp;
            }
            set
            {
                // A null stamina is ignored, keeping the last assigned object.
                if (value != null)
                {
                    _lp = value;
                }
            }
        }
        private StaminaDto _sp = null;
        public StaminaDto sp
        {
            get
            {
                return _sp;
            }
            set
            {
                if (value != null)
                {
                    _sp = value;
                }
            }
        }

        private int _rank;
        public int rank
        {
            get { return _rank; }
            set
            {
                // Zero is treated as no value and leaves both rank and the cached rank data
                // unchanged.
                if (value == 0)
                {
                    return;
                }
                // Drops the cached rank data whenever a nonzero rank is set, even one equal to the
                // current rank.
                _rankData = null;
                _rank = value;
            }
        }
        public int need_exp { get; set; }
        public int current_exp { get; set; }
        private int _card_limit;
        public int card_limit
        {
            get { return _card_limit; }
            set
            {
                // Zero is ignored here as well, so the limit keeps its previous value.
                if (value == 0)
                {
                    return;
                }
                _card_limit = value;
            }
        }
        private RevivalFesButtonInfo _revivalFesButtonInfo;
        public RevivalFesButtonInfo revival_fes_button_info
        {
            get
            {
                return _revivalFesButtonInfo;
            }

            set
            {
                _revivalFesButtonInfo = value;

                // Without a live menu controller, the value is only stored.
                if (SingletonMonoBehaviour<NaviMenuController>.Exists() == true)
                {
                    NaviMenuController.Instance.SetInfoRevivalButton(value);
                }
            }
        }
        private List<FlickBannerDto> _naviMenuBannerInfo = new List<FlickBannerDto>();
        public List<FlickBannerDto> navi_menu_banner_info
        {
            get
            {
                return _naviMenuBannerInfo;
            }

            set
            {
                // Null is accepted here and passed on to the menu unchanged.
                _naviMenuBannerInfo = value;
                if (SingletonMonoBehaviour<NaviMenuController>.Exists() == true)
                {
                    NaviMenuController.Instance.SetBannerInfo(value);
                }
            }
        }
        /// <summary>
        /// Write-only: the list is passed to ItemManager.InitalizeList and not kept.
        /// </summary>
        public List<UItemData> item_list { set { ItemManager.InitalizeList(value); } }

        public bool IsSPFull()
        {
            // Uses >=, so current 120 against a max of 100 still counts as full.
            return sp.current >= max_sp ? true : false;
        }

        public bool IsLPFull()
        {
            return lp.current >= max_lp ? true : false;
        }
    }
}
