/*
 * Drives the pending-present scene. Entering the scene, or closing a receive popup, runs
 * CoGetAndRefresh. That method makes sure user data is loaded, fetches "stock/list", fills the
 * list view and rebinds the history and receive-all buttons. ReceiveItems drops card presents that
 * would go over the card limit, posts the remaining stock numbers to "stock/receive", and opens a
 * single or multi-item popup for what the server returns. Rows and popups reach this controller
 * through the static Main.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Common;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Present
{
    public class PresentListController : SceneControllerBase
    {
        [Header("Buttons")]
        [SerializeField]
        private Button HistoryButton;
        [SerializeField]
        private Button ReceiveButton;

        [SerializeField]
        private GameObject NoItemLabel;

        [Header("子コントローラ")]
        [SerializeField]
        private ReceivePopup ReceiveOnePopup;
        [SerializeField]
        private ReceiveAllPopup ReceiveAllPopup;

        [SerializeField]
        private PresentItemListerView ItemListView;

        private PresentListApiDto ListDto;
        
        /// <summary>
        /// Set at the start of each CoGetAndRefresh. PresentItemCell and ReceivePopup read it, so
        /// it points to the most recently refreshed controller.
        /// </summary>
        public static PresentListController Main { get; private set; }

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();
            // The back action is set only after the refresh completes. If the refresh stops early,
            // this line still runs, because the refresh only ends its own coroutine.
            yield return CoGetAndRefresh();
            NavigationController.Instance.SetBackButtonCallback(delegate
            {
                SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.BgChange);
            });
        }

        public IEnumerator CoGetAndRefresh()
        {
            // Main is set before any request, so it is already set even if the data requests fail.
            Main = this;

            bool isSuccess = false;
            yield return SingletonBehaviour<ContentsDataManager>.Instance.RequestUserDataIfNull(delegate (bool suc)
            {
                isSuccess = suc;
            });
            // Without user data the card limit check in ReceiveItems cannot run, so the refresh
            // stops here and leaves the previous view as it was.
            if (!isSuccess) { yield break; }
            bool succeeded = false;
            yield return new PresentListApi().ConnectAndWait<PresentListApiDto>(delegate (bool suc, PresentListApiDto dto)
            {
                succeeded = suc;
                ListDto = dto;
            });
            if (!succeeded) { yield break; }
            
            // The view gets an empty list instead of null when the server returns no stock_list.
            ItemListView.SetItemList(ListDto.stock_list ?? new List<PresentListDto>());

            // Listeners are cleared before adding, because this method runs again after every
            // popup close; otherwise each refresh would stack another navigation handler.
            HistoryButton.onClick.RemoveAllListeners();

            HistoryButton.onClick.AddListener(delegate
            {
                SceneTransitionManager.GotoScene(SceneType.PresentHistory);
            });
            // These lines treat a null stock_list as an empty list.
            ReceiveButton.interactable = (ListDto.stock_list == null || ListDto.stock_list.Count == 0 ? false : true);
            ReceiveButton.onClick.RemoveAllListeners();
            ReceiveButton.onClick.AddListener(delegate
            {
                // ListDto is read when the button is clicked, not when the listener is added, so
                // it targets the latest fetched list. That list itself is passed, and ReceiveItems
                // may remove entries from it.
                ReceiveItems(ListDto.stock_list);
            });
            NoItemLabel.SetActive(ListDto.stock_list == null || ListDto.stock_list.Count == 0);
        }

        /// <summary>
        /// Mutates itemsToReceive by removing card presents over the limit, and then sends the
        /// request without waiting for it. The popups and their close callbacks handle everything
        /// after the response.
        /// </summary>
        public void ReceiveItems(List<PresentListDto> itemsToReceive)
        {
            // カードは、アイテム種別が「カード」であり、かつ カード受取制限 を考慮する受取数が実際の受取上限数を次が超える場合のみ
            // 受取上限数(card_limit) < 所持カード数(CardManager.UCardList.Count) + カード受取制限を考慮する受取数(cardCountSum)
            PresentReceiveApi request = new PresentReceiveApi();
            // カードと受取上限のハンドル
            int cardCountSum = 0;
			List<PresentListDto> exceptPresentCardList = new List<PresentListDto>();

			// カードアイテムが残り受け取れる枚数を超えたらリストから除外
			var sortedPresents = from s in itemsToReceive orderby s.give_count select s;
			foreach (PresentListDto item in sortedPresents)
			{
				if (item.give_type == GiveType.card)
				{
					cardCountSum += item.give_count;
                    // cardCountSum keeps growing even for excluded gifts, so once a gift is
                    // excluded, every later, larger card gift is excluded too. Item presents never
                    // affect the sum.
                    if (SingletonBehaviour<ContentsDataManager>.Instance.playerData.card_limit < CardManager.UCardList.Count + cardCountSum)
					{
						exceptPresentCardList.Add(item);
					}
				}
			}
			foreach (PresentListDto item in exceptPresentCardList)
			{
                // The removal is done in a second loop because sortedPresents is a deferred query
                // over this same list and cannot be changed while it is being enumerated.
                itemsToReceive.Remove(item);
			}
			// Reaching zero means everything requested was excluded, or nothing was passed in.
			// Either way the card-full alert is shown and no request is sent.
			if (itemsToReceive.Count == 0)
			{
				AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"), SingletonBehaviour<ExternalTextController>.Instance.GetText("present_list_card_full"), null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
				return;
			}

            // The stock numbers are sent as a JSON array string, for example stock numbers 12 and
            // 15 become "[12,15]".
            request.PostParameter.Add("stock_number_list", JsonMapper.ToJson(itemsToReceive.Select(p => p.stock_number).ToList()));
            request.Connect<PresentReceiveApiDto>(delegate (bool suc, PresentReceiveApiDto dto)
            {
                if (!suc)
                {
                    // A failed request ends here with no alert and no refresh from this method.
                    return;
                }

                // Nothing received and is_received false: the partial-receipt alert is shown at
                // once, and no popup opens because the count is zero.
                if (!dto.is_received && dto.received_list.Count == 0)
                {
                    AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"), SingletonBehaviour<ExternalTextController>.Instance.GetText("present_list_unable_to_receive_some"), null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
                }
                // One received present opens ReceiveOnePopup, more than one opens ReceiveAllPopup.
                // In both, if is_received is false, the partial-receipt alert is shown when the
                // popup closes.
                if (dto.received_list.Count == 1)
                {
                    var popupData1 = new PresentReceivePopupData(){received_list = dto.received_list};
                    var popup = UpperViewManager.CreateAndShow(ReceiveOnePopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                    popup.SetData(popupData1, () =>
                    {
                        if (!dto.is_received)
                        {
                            AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"), SingletonBehaviour<ExternalTextController>.Instance.GetText("present_list_unable_to_receive_some"), null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
                        }
                    });

                }
                else if (dto.received_list.Count > 1)
                {
                    var popupData2 = new PresentReceivePopupData(){received_list = dto.received_list};
                    var popup = UpperViewManager.CreateAndShow(ReceiveAllPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                    popup.SetData(popupData2, () =>
                    {
                        if (!dto.is_received)
                        {
                            AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"), SingletonBehaviour<ExternalTextController>.Instance.GetText("present_list_unable_to_receive_some"), null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
                        }
                    });
                }
            });
        }
    }
}
