/*
 * A bonus icon that handles give_id 0 itself. For a card, it shows the thumbnail root at size 0.4
 * with no card content. For a story, it shows a fixed story icon image. Any other id uses the base
 * BonusIcon behavior.
 */
using UnityEngine.UI;
using Quaritro.Model;
using Quaritro.Common;

namespace Quaritro.RevivalList {
    public class RevivalAppealBonusIcon : BonusIcon {
        override protected void displayCardThumbnail(GiveBonus bonusData, bool needsButtonAction = true, bool needsCardClick = true) {
            // The size is set before the branch, so the base drawing also uses 0.4.
            _cardThumbnailSize = 0.4f;
            if (bonusData.give_id == 0) {
                _cardThumbnailRoot.SetActive(true);
            } else {
                base.displayCardThumbnail(bonusData, needsButtonAction, needsCardClick);
            }
        }
        
        override protected void displayStoryIcon(GiveBonus bonusData) {
            if(bonusData.give_id == 0) {
                string goIconPath = "fes/common/Icon_Square_FesStory_1.png";
                _goItemIcon.GetComponent<Image>().enabled = true;
                displayIcon(goIconPath); 
            } else {
                base.displayStoryIcon(bonusData);
            }
        }
    }
}   
