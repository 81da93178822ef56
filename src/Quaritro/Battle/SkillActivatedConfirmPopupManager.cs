/*
 * Turns link-skill and deck-skill ids into popup cell data by reading master data. It opens the
 * confirmation popup and suspends the calling coroutine until the player answers. The answer then
 * reaches onCloseCallback. When there is nothing to show, the error is reported and the callback
 * receives false right away, with no popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Model;
using UnityEngine;
using RALDATOR.UpperView;

namespace Quaritro.Battle
{
    public class SkillActivatedConfirmPopupManager
    {
        /// <summary>
        /// 描画に必要な情報をマスタデータから取得し、オブジェクトを生成して表示する。
        /// </summary>
        public IEnumerator ShowAndWait(List<int> linkSkillIds, List<int> deckSkillIds, Action<bool> onCloseCallback)
        {
            // Either list may be null or empty on its own; the early exit happens only when both
            // give nothing.
            if ((linkSkillIds == null || linkSkillIds.Count == 0)
                && (deckSkillIds == null || deckSkillIds.Count == 0))
            {
                OnNecessaryDataEmpty(onCloseCallback);
                yield break;
            }

            // リンクスキル、デッキスキルの両方をまとめてリストにする
            List<SkillActivatedConfirmPopupData> cellDataList = new List<SkillActivatedConfirmPopupData>();
            foreach (var linkSkillId in linkSkillIds ?? Enumerable.Empty<int>())
            {
                var linkSkill = MasterDataRepository.cardLinkSkill.FindOne(linkSkillId);
                // The characters for a link skill are every condition row whose
                // m_card_link_skill_id matches. A skill with no such rows is dropped.
                var involvedCharaIds = MasterDataRepository.cardLinkSkillCondition.FindAll()
                    .Where(x => x.m_card_link_skill_id == linkSkillId)
                    .Select(x => x.m_chara_id)
                    .ToList();
                if (linkSkill == null || involvedCharaIds == null || involvedCharaIds.Count == 0)
                    continue;

                cellDataList.Add(new SkillActivatedConfirmPopupData
                {
                    skillName = linkSkill.skill_name,
                    skillDescription = linkSkill.description,
                    effectComment = linkSkill.effect_comment,
                    charaIds = involvedCharaIds
                });
            }
            foreach (var deckSkillId in deckSkillIds ?? Enumerable.Empty<int>())
            {
                var deckSkill = MasterDataRepository.deckSkill.FindOne(deckSkillId);
                if (deckSkill == null)
                    continue;

                cellDataList.Add(new SkillActivatedConfirmPopupData
                {
                    skillName = deckSkill.skill_name,
                    skillDescription = deckSkill.skill_comment,
                    effectComment = deckSkill.effect_comment,
                    charaIds = Enumerable.Repeat(deckSkill.m_chara_id, deckSkill.count).ToList()
                });
            }

            // Every id may be skipped as unknown or characterless, so this second check can still
            // find nothing.
            if (cellDataList.Count == 0)
            {
                OnNecessaryDataEmpty(onCloseCallback);
                yield break;
            }

            // 表示して操作を待つ
            bool closed = false;
            bool agreed = false;
            var popup = UpperViewManager.CreateAndShow<SkillActivatedConfirmPopupController>("Popup/SkillActivatedConfirmPopup", UpperViewMode.Popup, UpperViewLayer.Popup);
            // The popup's callback only records the result. The caller's own callback runs once,
            // after WaitUntil, back inside this coroutine.
            popup.DrawPopup(cellDataList, (bool a) =>
            {
                closed = true;
                agreed = a;
            });
            yield return new WaitUntil(() => closed);
            onCloseCallback?.Invoke(agreed);
        }

        void OnNecessaryDataEmpty(Action<bool> callback)
        {
            ErrorReportApi.SendClientErrorReport("skill data list is empty, so could not show popup.");
            callback?.Invoke(false);
        }
    }
}
