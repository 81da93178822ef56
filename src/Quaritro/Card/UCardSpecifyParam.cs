/*
 * Holds, as a lazily created shared instance, the per-card special parameter list together with a
 * mode and a sync flag. Set replaces the list and marks it unsynced until SetInSync is called.
 * Delete drops both the list and the shared instance, so the next Instance access builds a fresh
 * one. Lookups by card number return 0 or null when no list is set or the card is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaritro.Card
{
    /// <summary>
    /// 特殊カードの内部パラメータを保管するインスタンスクラス
    /// </summary>
    public sealed class UCardSpecifyParam
    {
        private static UCardSpecifyParam _instance;

        private SpecifyParamType _specifyParamType;
        private bool _inSync; //ドロワーと同期しているかどうか
        private List<SpecifyCardInfo> _specifyCardInfoList;

        /// <summary>
        /// Maps each rarity to its tower-event specify type; it is filled once in the constructor
        /// and is not changed here.
        /// </summary>
        private Dictionary<CardRarity, CardSpecifyType> _decSpecifyTowerEvent;

        public enum SpecifyParamType
        {
            Event = 0, //通常・過去イベント
            TowerEvent, //育成
        }

        public UCardSpecifyParam()
        {
            _decSpecifyTowerEvent = new Dictionary<CardRarity, CardSpecifyType>
            {
                { CardRarity.N, CardSpecifyType.tower_n },
                { CardRarity.R, CardSpecifyType.tower_r },
                { CardRarity.SR, CardSpecifyType.tower_sr },
                { CardRarity.SSR, CardSpecifyType.tower_ssr },
            };
        }

        public static UCardSpecifyParam Instance
        {
            get
            {
                if (_instance == null) _instance = new UCardSpecifyParam();
                return _instance;
            }
        }

        public SpecifyParamType specifyParamType => _specifyParamType;
        public bool inSync => _inSync;
        public Dictionary<CardRarity, CardSpecifyType> decSpecifyTowerEvent => _decSpecifyTowerEvent;


        /// <summary>
        /// A new list always starts out of sync, even if the same list is passed again.
        /// </summary>
        public void Set(List<SpecifyCardInfo> specifyCardInfoList)
        {
            _specifyCardInfoList = specifyCardInfoList;
            _inSync = false;
        }

        /// <summary>
        /// Clears the shared instance as well, so values set through the old reference no longer
        /// reach Instance.
        /// </summary>
        public void Delete()
        {
            _specifyCardInfoList = null;
            if (_instance != null) _instance = null;
        }

        /// <summary>
        /// Returns 0 when no list is set, when the card number is not in the list, or when
        /// SpecifyCardInfo rejects the array length.
        /// </summary>
        public int GetParam(int card_number, CardType cardType)
        {
            if(_specifyCardInfoList == null) return 0;
            
            var info = GetInfo(card_number);
            if (info != null)
                return info.GetParam(cardType);
            return 0;
        }

        
        public SpecifyCardInfo GetInfo(int card_number)
        {
            if (_specifyCardInfoList == null) return null;
            
            // If the list holds the same card number twice, the first entry wins.
            var info = _specifyCardInfoList.FirstOrDefault(d => d.card_number == card_number);
            if (info != null)
                return info;
            return null;
        }


        public static bool Exists()
        {
            return _instance != null;
        }
        


        public void SetInSync()
        {
            _inSync = true;
        }



        public void SetSpecifyParamType(SpecifyParamType type)
        {
            _specifyParamType = type;
        }
    }


    public class SpecifyCardInfo
    {
        public int card_number { get; set; }
        public int[] specify_params { get; set; }
        public CardSpecifyType specify_icon_type { get; set; }


        public int GetParam(CardType cardType)
        {
            // The array must hold exactly one value per CardType name, otherwise 0 is returned;
            // the type is then used one-based, so cardType 1 reads specify_params[0].
            if(specify_params.Length != Enum.GetNames(typeof(CardType)).Length) return 0;
            return specify_params[(int)cardType - 1];
        }
    }
}
