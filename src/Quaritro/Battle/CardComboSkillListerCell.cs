/*
 * Fills one combo skill row from a CardComboSkillInfo, with a link skill part and a deck skill
 * part that are each shown only when that skill is present. Each part's controller is given its
 * character IDs and texts, and it fills its own thumbnail list and labels.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Model;
using RALDATOR.UI;

namespace Quaritro.Battle
{
    /// <summary>
    /// コンボスキルリスト個体
    /// </summary>
    public class CardComboSkillListerCell : ItemListerCell<CardComboSkillInfo>
    {
        [UnityEngine.SerializeField]
        private CardComboSkillPartsController _linkSkillParts;
        [UnityEngine.SerializeField]
        private CardComboSkillPartsController _deckSkillParts;
        
        /// <summary>
        /// Each part is given its own list of charaIds, so the deck part shows only the deck skill
        /// thumbnails.
        /// </summary>
        protected override IEnumerator DrawData(CardComboSkillInfo data)
        {
            var charaIds = new List<int>();
            
            // リンク時の発動条件となるキャラが指定されている場合 3キャラ
            bool ismCardLinkSkillConditionActive = data.LinkSkill != null;
            _linkSkillParts.gameObject.SetActive(ismCardLinkSkillConditionActive);
            
            if (ismCardLinkSkillConditionActive)
            {
                _linkSkillParts.gameObject.SetActive(true);
                // The link part's thumbnails come from the link skill's conditions, one thumbnail
                // per condition, in their stored order.
                charaIds = data.LinkSkill.MCardLinkSkillConditions.Select(c => c.m_chara_id).ToList();
                _linkSkillParts.Init(charaIds,data.LinkSkill.skill_name, data.LinkSkill.description, data.LinkSkill.effect_comment);
            }
            
            // デッキ時の条件となるキャラが指定されている場合 4キャラ
            bool isDeckSkillActive = data.DeckSkill != null;
            _deckSkillParts.gameObject.SetActive(isDeckSkillActive);
            
            if (isDeckSkillActive)
            {
                // Starting a fresh list matters because the link branch above may already have
                // filled charaIds.
                charaIds = new List<int>();
                // The deck skill names one character, repeated count times. For example, count 4
                // with m_chara_id 12 gives [12, 12, 12, 12], while a count of 0 or less gives an
                // empty list, which brings up the thumbnail lister's empty panel.
                for (int i = 0; i < data.DeckSkill.count; i++)
                {
                    charaIds.Add(data.DeckSkill.m_chara_id);
                }
				
                _deckSkillParts.Init(charaIds,data.DeckSkill.skill_name, data.DeckSkill.skill_comment
                    , data.DeckSkill.effect_comment);
            }
            
            // All the drawing above runs at once, so the coroutine ends on its first step.
            yield break;
        }
    }
}
