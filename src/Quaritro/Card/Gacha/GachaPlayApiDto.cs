/*
 * Response of a gacha play: the gacha played, the cards dropped and the popups. It also holds the
 * gacha voice lines from master data, built on first access.
 */
using System.Linq;
using System.Collections.Generic;
using Quaritro.Model;

namespace Quaritro.Card.Gacha
{
    public class GachaPlayApiDto : BaseDto
    {
        public GachaDto gacha { get; set; }
        public List<CardSummaryDto> drop_list { get; set; }
        public List<PopupBody> popup_list { get; set; }
        private List<MClientVoice> _charaVoiceList;
        public List<MClientVoice> charaVoiceList
        {
            get
            {
                if(_charaVoiceList == null)
                {
                    // Filled once and cached, so later reads reuse the same filtered list from
                    // master data.
                    _charaVoiceList = MasterDataRepository.clientVoice.FindAll().Where(d => d.category_type == CategoryType.gacha).ToList();
                }
                return _charaVoiceList;
            }
        }
    }
}
