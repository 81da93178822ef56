/*
 * Holds one background master row and lazily looks up the card linked to it.
 */
using System.Linq;

namespace Quaritro.CharaDressUp.Background
{
    public class MBackground {
        public int m_background_id {get; set;}
        public int m_background_group_id {get; set;}
        public string name {get; set;}
        public string background_file_name {get; set;}
        public string description {get; set;}

        private Quaritro.Model.MCard _sourceCardData;
        public Quaritro.Model.MCard SourceCardData
        {
            get
            {
                // The result is cached after the first lookup, including the empty card used when
                // nothing matches, so the query runs once per instance.
                if ( _sourceCardData != null)
                {
                    return _sourceCardData;
                }

                var dao = new GetCardDataByTreeBonusDao();
                dao.AddParameter("background");
                dao.AddParameter(m_background_id);
                var cards = dao.Read<Quaritro.Model.MCard>();
                if (cards.Count == 0)
                {
                    // An empty card is returned instead of null, so callers check fields such as
                    // card_name.
                    _sourceCardData = new Quaritro.Model.MCard();
                    return _sourceCardData;
                }
                _sourceCardData = cards.First();
                return _sourceCardData;
            }
        }
    }
}
