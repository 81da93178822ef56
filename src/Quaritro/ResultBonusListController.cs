/*
 * Lays out the reward list. Initialize clones one hidden, zero-scale ResultBonusController per
 * GiveBonus from a template, and StartAnimation pops them in one after another. It then waits for
 * lot box animations before calling onComplete. SkipAnimation snaps every clone to full scale and
 * waits in the same way. QuestResultRewardController drives both methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quaritro.Model;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro
{
    public class ResultBonusListController : MonoBehaviour
    {
        [SerializeField] private GameObject BonusObject = default;
        [SerializeField] private Transform BonusListRoot = default;
        /// <summary>
        /// Clone transforms; only their count is read, to detect an empty list.
        /// </summary>
        private IList<Transform> CloneList = new List<Transform>();

        /// <summary>
        /// Controllers of the clones in bonus order, used for the pop-in and for waiting on lot
        /// boxes.
        /// </summary>
        private List<ResultBonusController> _controllerList = new List<ResultBonusController>();

        public void Initialize(List<GiveBonus> bonusList, float scale = 1f)
        {
            // With no rewards nothing is cloned, and both animations end at once after calling
            // onComplete.
            if (bonusList == null || bonusList.Count == 0)
            {
                BonusObject.SetActive(false);
                return;
            }

            for (int i = 0; i < bonusList.Count; i++)
            {
                var item = Instantiate(BonusObject, BonusListRoot);
                var controller = item.GetComponent<ResultBonusController>();
                controller.Initialize(bonusList[i], scale);
                _controllerList.Add(controller);
                // Each clone starts at zero scale and inactive so that StartAnimation can reveal
                // it.
                item.transform.localScale = Vector3.zero;
                item.SetActive(false);
                CloneList.Add(item.transform);
            }

            // 元は非表示に
            BonusObject.SetActive(false);
        }

        public IEnumerator StartAnimation(Action onComplete = null)
        {
            // On an empty list the callback is still invoked, so the tap prompt from SkipAnimation
            // appears.
            if (CloneList.Count == 0) { if (onComplete != null) onComplete(); yield break; }

            // Items appear 0.3 s apart, each with a 0.3 s OutBack pop and a sound; for example,
            // four rewards take about 1.2 s before the lot box wait begins.
            foreach (var item in _controllerList)
            {
                item.gameObject.SetActive(true);
                item.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).Play();
                RALDATOR.Sound.SoundManager.SE.Play("se_805", 0.4f, false, 1f);
                yield return new WaitForSeconds(0.3f);
            }

            // Only lot box rewards can keep IsAnimating true, so all other rewards pass this wait
            // at once.
            foreach (var item in _controllerList)
            {
                yield return new WaitWhile(() => item.IsAnimating);
            }

            if (onComplete != null) onComplete();
        }

        public IEnumerator SkipAnimation(Action onComplete = null)
        {
            if (CloneList.Count == 0) { if (onComplete != null) onComplete(); yield break; }

            // The scale is set directly rather than tweened.
            foreach (var item in _controllerList)
            {
                item.transform.localScale = Vector3.one;
            }

            foreach (var item in _controllerList)
            {
                yield return new WaitWhile(() => item.IsAnimating);
            }

            if (onComplete != null) onComplete();
        }
    }
}
