/*
 * Popup that lists every rank's score range and rewards, marks the current rank and scrolls it
 * into view. The OK button and the back key both close it, and map input is locked while it shows.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.MilkHall
{
    public class RankRewardPopup : PopupBase
    {
        [SerializeField] private RankRewardLister _lister;
        [SerializeField] private ScrollRect _scroll;
        [SerializeField] private Button _okButton;
        [SerializeField] private RectTransform _cellPrototype;

        private void Awake()
        {
           // The listener is added once in Awake, so later SetData calls do not duplicate it.
           _okButton.onClick.AddListener(()=> 
           {
               HideAndDestroySelf();
           });
        }

        /// <summary>
        /// Builds the rows through the lister, then, when the current rank is found in them, moves
        /// the list on the next frame.
        /// </summary>
        public void SetData(SelectMemberRankData rankData, string currentRank)
        {
           var currentRankList = _lister.GetRankRewardDataList(rankData, currentRank);
           _lister.SetItemList(currentRankList);

            if (currentRank != null)
            {
               var currentIndex = currentRankList.FindIndex(data => data.rank_name == currentRank);

                if (currentIndex != -1)
                {
                    // Deferred one frame after SetItemList and tied to this popup with AddTo, so
                    // it is disposed if the popup is destroyed first.
                    Observable.NextFrame()
                    .Subscribe(_ =>
                    {
                        // The content y is the current row's index times the prototype cell
                        // height, minus 120; with a cell 100 high, index 5 gives 380.
                        var nextHeight = currentIndex * _cellPrototype.rect.height - 120;
                        var diff = _scroll.content.localPosition;
                        Debug.Log(nextHeight);

                        _scroll.content.localPosition = new Vector3(diff.x, nextHeight, diff.z);
                    })
                    .AddTo(this);
                }
            }
            
        }

        public override IEnumerator PlayShowAnimation()
        {
            var mapController = FindObjectOfType<MapController>();

            if (mapController != null)
            {
                mapController.LockInput();
            }

            yield return base.PlayShowAnimation();
        }

        public override IEnumerator PlayHideAnimation()
        {
            yield return base.PlayHideAnimation();
            var mapController = FindObjectOfType<MapController>();

            if (mapController != null)
            {
                mapController.UnlockInput();
            }
        }

        /// <summary>
        /// The back key does what the OK button does.
        /// </summary>
        public override void OnClickBackKey()
        {
            base.OnClickBackKey();

            if (_okButton != null)
            {
                _okButton.onClick.Invoke();
            }
        }
    }


}
