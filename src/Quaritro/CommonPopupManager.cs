/*
 * Turns popup descriptions into screen popups. Show dispatches on popup_type to a scroll list, a
 * web view, tutorial image pages, a tower event bonus or an exchange shop, and any other type
 * becomes a plain alert with buttons. Each gets the caller's callback to run when it closes.
 * ShowPopupListAndWait calls Show for each body in order and waits for that callback before
 * showing the next, so popups appear one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quaritro.Common;
using Quaritro.Model;
using Quaritro.Shop;
using Quaritro.Shop.ShopExchangeItem;
using Quaritro.Tutorial;
using Quaritro.TowerEvent;
using RALDATOR.UpperView;
using static RALDATOR.UpperView.AlertPopup;
using Debug = UnityEngine.Debug;
using UnityEngine;

namespace Quaritro
{
    public static class CommonPopupManager
    {
        /// <summary>
        /// Resource paths of the popup prefabs passed to UpperViewManager.
        /// </summary>
        private const string SCROLL_CONTENT_POPUP_PATH = "Popup/ScrollContentPopup";
        private const string TUTORIAL_POPUP_PATH = "Popup/Tutorial_Popup";
        private const string TOWER_EVENT_BONUS_POPUP_PATH = "Popup/TowerEventBonusPopup";
        private const string SHOP_EXCHANGE_ITEM_POPUP_PREFAB_PATH = "Prefabs/Shop/ShopExchangeItemPopup";

		public static IEnumerator ShowPopupListAndWait(List<PopupBody> bodyList)
		{
			// A null or empty list finishes at once.
			if (bodyList == null || bodyList.Count == 0)
			{
				yield break;
			}
			foreach (var body in bodyList)
			{
				// Each body gets a fresh flag captured by its callback, so each wait ends only
				// when that body's own popup reports closing.
				var closed = false;
				Show(body, () =>
				{
					closed = true;
				});
				// Types that never call back leave this
				// waiting forever.
				yield return new WaitUntil(() => closed);
			}
		}

        public static void Show(PopupBody popupBody, Action callback = null)
        {
            // Empty required data is reported as an error and the popup is skipped. The callback
            // is still invoked in that case.
            if (popupBody.popup_type == PopupBody.PopupType.scroll)
            {
                if (popupBody.scroll_list == null || popupBody.scroll_list.Count == 0)
                {
                    ErrorReportApi.SendClientErrorReport($"scroll list is empty, so could not show popup.");
                    if (callback != null)
                        callback();
                    return;
                }
                var scrollContentPopup = UpperViewManager.CreateAndShow<ScrollContentPopupController>(SCROLL_CONTENT_POPUP_PATH, UpperViewMode.Popup, UpperViewLayer.Popup);
                scrollContentPopup.Initialize(popupBody, callback);
            }
            else if (popupBody.popup_type == PopupBody.PopupType.webview)
            {
                if (String.IsNullOrEmpty(popupBody.page_path))
                {
                    ErrorReportApi.SendClientErrorReport($"web page path is empty, so could not show popup.");
                    if (callback != null)
                        callback();
                    return;
                }
                var webViewUri = popupBody.page_path;
                // The page hash goes to the web view as its single hash parameter.
                var param = new Dictionary<string, string>();
                param.Add("hash", popupBody.page_hash);
                WebviewPopupManager.Show(webViewUri, param, popupBody.title, true, () => {
                    if (callback != null)
                        callback();
                });
            }
            else if (popupBody.popup_type == PopupBody.PopupType.tutorial)
            {
                if (popupBody.image_list == null || popupBody.image_list.Count == 0)
                {
                    ErrorReportApi.SendClientErrorReport($"image list is empty, so could not show popup.");
                    if (callback != null)
                        callback();
                    return;
                }
                var popupDatas = new List<TutorialPopupData>();
                // Blank image names are dropped, so a list holding only blank names still opens
                // the popup, with no pages.
                foreach (var img in popupBody.image_list)
                {
                    if (String.IsNullOrEmpty(img))
                        continue;
                    popupDatas.Add(new TutorialPopupData(img));
                }
                var tutorialPopup = UpperViewManager.CreateAndShow<TutorialPopup>(TUTORIAL_POPUP_PATH, UpperViewMode.Popup, UpperViewLayer.Popup);
                tutorialPopup.tutorialPopupListerView.SetItemList(popupDatas);
                // Listeners are cleared before the close handler is added, so that handler is the
                // only one.
                tutorialPopup.onTapCloseButton.RemoveAllListeners();
                tutorialPopup.onTapCloseButton.AddListener(() =>
                {
                    UpperViewManager.HideAndDestroy(tutorialPopup.gameObject, () =>
                    {
                        // A positive guide number starts a coroutine on the data manager singleton
                        // to advance that guide step; the callback runs right after the coroutine
                        // starts, not after it finishes.
                        if (popupBody.guide_number > 0)
                        {
                            SingletonBehaviour<ContentsDataManager>.Instance.StartCoroutine(SingletonBehaviour<ContentsDataManager>.Instance.UserData.ProceedGuideStepForInt(
                                popupBody.guide_number, 
                                popupBody.guide_step));
                        }

                        if (callback != null)
                        {
                            callback();
                        }
                    });
                });
            }
            else if (popupBody.popup_type == PopupBody.PopupType.bonus)
            {
                // Bonus popups get no empty-data check here; the controller receives the body and
                // the callback.
                var towerEventBonusPopup = UpperViewManager.CreateAndShow<TowerEventBonusPopupController>(TOWER_EVENT_BONUS_POPUP_PATH, UpperViewMode.Popup, UpperViewLayer.Popup);
                towerEventBonusPopup.DrawData(popupBody, callback);
            }
            else if (popupBody.popup_type == PopupBody.PopupType.exchangeShop)
            {
                // The shop popup is created only after the exchange list request returns its data,
                // so both the popup and the callback wait on that request.
                SingletonBehaviour<ContentsDataManager>.Instance.StartCoroutine(ShopExchangeListApiConnectHelper.ConnectAndWait(popupBody.content_id, dto => {
                    var popupController = UpperViewManager.CreateAndShow<ShopExchangeItemPopupController>(SHOP_EXCHANGE_ITEM_POPUP_PREFAB_PATH, UpperViewMode.Popup, UpperViewLayer.Popup);
                    popupController.Initialize(dto, popupBody.content_id, callback);
                }));
            }
            else
            {
                // Each bottom button becomes an alert button that opens its URL scheme and then
                // runs the callback; the last argument is true only for Negative buttons.
                var buttons = new List<ButtonSettings>();
                foreach (var button in popupBody.bottom_buttons)
                {
                    buttons.Add(new ButtonSettings(button.name, button.ButtonType, () =>
                    {
                        UrlSchemeController.ActionUrlScheme(button.url_scheme);
                        if (callback != null)
                        {
                            callback();
                        }
                    }, button.ButtonType == ButtonType.Negative));
                }
                AlertManager.ShowAlert(popupBody.title, popupBody.contents, buttons.ToArray(), UpperViewLayer.Alert, popupBody.SizeType);
            }
        }
    }
}
