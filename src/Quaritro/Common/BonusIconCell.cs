/*
 * Thin wrapper that forwards every DrawData argument to its BonusIcon and yields on that
 * coroutine, so a caller waiting on the cell also waits for the icon's texture load.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Quaritro.Card;
using Quaritro.Model;
using UnityEngine.Events;

namespace Quaritro.Common
{
    public class BonusIconCell : MonoBehaviour
    {
        [SerializeField] protected BonusIcon _BonusIcon;
       
        public IEnumerator DrawData(GiveBonus bonusData, bool needsItemCount = true, bool needsButtonAction = true, bool needsCardClick = false, UnityAction onItemClick = null)
        {
            yield return _BonusIcon.DrawData(bonusData, needsItemCount, needsButtonAction, needsCardClick, onItemClick);
        }
    }
}
