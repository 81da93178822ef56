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
        /// charaIds is shared between the two parts: the deck skill ids are appended after the link
        /// skill ids, so when both skills exist the deck part shows both sets of thumbnails.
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
                charaIds = data.LinkSkill.MCardLinkSkillConditions.Select(c => c.m_chara_id).ToList();
                _linkSkillParts.Init(charaIds,data.LinkSkill.skill_name, data.LinkSkill.description, data.LinkSkill.effect_comment);
            }
            
            // デッキ時の条件となるキャラが指定されている場合 4キャラ
            bool isDeckSkillActive = data.DeckSkill != null;
            _deckSkillParts.gameObject.SetActive(isDeckSkillActive);
            
            if (isDeckSkillActive)
            {
                // The same character id is added count times, e.g. count 4 gives four identical
                // thumbnails.
                for (int i = 0; i < data.DeckSkill.count; i++)
                {
                    charaIds.Add(data.DeckSkill.m_chara_id);
                }
				
                _deckSkillParts.Init(charaIds,data.DeckSkill.skill_name, data.DeckSkill.skill_comment
                    , data.DeckSkill.effect_comment);
            }
            
            yield break;
        }
    }
}
