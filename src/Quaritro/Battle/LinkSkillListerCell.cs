using System.Collections;
using System.Linq;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace Quaritro.Battle
{
    /// <summary>
    /// Cell showing one link skill's name, description, effect text and the characters whose cards
    /// it needs.
    /// </summary>
    public class LinkSkillListerCell : ItemListerCell<LinkSkillInfo>
    {
        [SerializeField]
        private Text lbLinkSkillName;
        [SerializeField]
        private Text lbLinkSkillDesc;
        [SerializeField]
        private Text lbLinkSkillEffect;
        [SerializeField]
        CharaThumbLister charaThumbLister;
        protected override IEnumerator DrawData(LinkSkillInfo data)
        {
            lbLinkSkillName.text = data.LinkSkill.skill_name;
            lbLinkSkillDesc.text = data.LinkSkill.description;
            // The external text "battle_deck_select_skill_effect" is a format string whose {0}
            // receives effect_comment.
            lbLinkSkillEffect.text = string.Format(ExternalTextController.Instance.GetText("battle_deck_select_skill_effect"), data.LinkSkill.effect_comment);
            // One thumbnail per condition, in condition order; duplicate character ids show
            // duplicate thumbnails.
            var charaIds = data.LinkSkill.MCardLinkSkillConditions.Select(c => c.m_chara_id).ToList();
            charaThumbLister.SetItemList(charaIds);
            // Drawing is synchronous; the coroutine ends at once.
            yield break;
        }
    }
}
