/*
 * Holds one collected card's ids, limit-break display flag, max, and its level and intimacy rank
 * and experience data, and loads its master card record on demand.
 */
using Quaritro.Model;

namespace Quaritro
{
    public class CardCollect
    {
        private MCard _mCard;

        public int m_card_id
        {
            get;
            set;
        }

        public int card_number
        {
            get;
            set;
        }

        public bool display_limit_break_flag
        {
            get;
            set;
        }

        public int max
        {
            get;
            set;
        }

        public RankInfo card_level
        {
            get;
            set;
        }

        public ExpInfoDto card_exp
        {
            get;
            set;
        }

        public RankInfo intimacy
        {
            get;
            set;
        }

        public ExpInfoDto intimacy_exp
        {
            get;
            set;
        }

        /// <summary>
        /// Looked up by m_card_id on first read and then cached. A later change to m_card_id is not
        /// picked up, and a null lookup is retried on the next read.
        /// </summary>
        public MCard MCard
        {
            get
            {
                if (this._mCard == null)
                {
                    this._mCard = MasterDataRepository.card.FindOne(m_card_id);
                }
                return this._mCard;
            }
        }
    }
}
