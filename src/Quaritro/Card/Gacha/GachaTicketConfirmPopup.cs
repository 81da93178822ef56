/*
 * Popup listing the ticket items that can pay for gacha draws. SetData hands the list to the
 * lister view, then scrolls it to the top after a short timer; the close button and the back key
 * both close and destroy the popup.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro.Card.Gacha
{
    public class GachaTicketConfirmPopup : PopupBase
    {
        [SerializeField]
        private TicketCostListerView _ticketCostListerView;

        [Header("Buttons")]
        [SerializeField]
        private Button _closeButton;

        private void Awake()
        {
            _closeButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf(null);
            });
        }

        public void SetData(List<GachaItemUsePopupData> data)
        {
            _ticketCostListerView.SetItemList(data);

            //多分初期位置の関係で、数フレーム遅らせないとスクロールが効かない・・・
            Observable.Timer(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                _ticketCostListerView.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
            }).AddTo(this);
        }

        public override void OnClickBackKey()
        {
            base.OnClickBackKey();

            if (_closeButton != null)
                _closeButton.onClick.Invoke();
        }
    }
}
