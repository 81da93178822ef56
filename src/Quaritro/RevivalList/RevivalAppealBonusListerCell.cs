/*
 * A list cell for one appeal bonus. It draws the bonus icon and a bottom label. A max_count of
 * zero turns the cell gray with the "none" text. Otherwise the label shows get_count and
 * max_count.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using Quaritro.Common;

namespace Quaritro.RevivalList {
    public class RevivalAppealBonusListerCell : ItemListerCell<RevivalListAppealBonusData> {
        
        #region Variables

        [SerializeField]
        private RevivalAppealBonusIcon _BonusIcon;
        [SerializeField]
        private Text _BonusBottomLabel;
        [SerializeField]
        private GraphicColorTransition _colorTransition;

        #endregion

        #region Methods

        protected override IEnumerator DrawData(RevivalListAppealBonusData bonusData) {
            // The icon coroutine is started but not awaited, so DrawData finishes at once.
            StartCoroutine(_BonusIcon.DrawData(bonusData, false));
            if(bonusData.max_count == 0) {
                _colorTransition.SetColorImmediate(Color.gray);
                _BonusBottomLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("revival_list_appeal_bonus_label_none");
            } else {
                _colorTransition.SetColorImmediate(Color.white);
                // The label text is a format string: get_count is argument {0} and max_count is
                // argument {1}.
                _BonusBottomLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("revival_list_appeal_bonus_label"), bonusData.get_count, bonusData.max_count);
            }
            yield break;
        }

        #endregion
    }
}
