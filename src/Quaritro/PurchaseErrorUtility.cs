/*
 * Turns purchase failure codes into a localized error popup. HandlePurchasePluginError takes a raw
 * integer from the purchase plugin, casts it to the private enum and picks a body text key.
 * HandlePurchaseApiError does the same for a PURCHASE_API_RESULT from the server purchase API.
 * Both paths show a small confirm alert on the Alert layer with the same "error_popup_title"
 * title, and only the body key differs. Neither method returns anything, so any follow-up after
 * the popup is up to the caller.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;
using static SolteDor.VCPurchase;

namespace Quaritro
{
	public static class PurchaseErrorUtility
	{
		/// <summary>
		/// The values are fixed integers because incoming codes are cast straight from int.
		/// Renumbering a member changes which popup an existing code produces.
		/// </summary>
		private enum ErrorCode : int
		{
			// サーバAPIと共通のコード
			PURCHASE_ERROR_NETWORK           = 0,		// ネットワークエラー
			PURCHASE_ERROR_UNKNOWN           = 1,		// 想定外のエラー
			PURCHASE_ERROR_CLIENT_INVALID    = 2,		// 端末の設定エラー
			PURCHASE_ERROR_PAYMENT_CANCELLED = 3,		// 決済をキャンセル
			PURCHASE_ERROR_PAYMENT_INVALID   = 4,		// 決済処理の失敗（原因は多岐に渡るため、画面上での処理は、想定外のエラーと同様のものとしています。）
			PURCHASE_ERROR_PAYMENT_NOT_ALLOWED = 5,		// 購入禁止
			PURCHASE_ERROR_PRODUCT_NOT_AVAILABLE = 6,	// 該当のアイテムが見つからないエラー

			// 購入処理の状態
			PURCHASE_ERROR_STATE_DEFERRED = 50,			// 購入の保留中（決済処理は完了しており、承認のステータスが保留中）

			// プラグインが返すエラー
			PURCHASE_ERROR_STATE_UNKNOWN = 98,			// 状態不明
			PURCHASE_ERROR_CODE_UNKNOWN	 = 99,			// 原因不明
			PURCHASE_ERROR_INIT			=100,			// 初期化エラー
			PURCHASE_ERROR_INPUT		=101,			// 購入情報の入力エラー
			PURCHASE_ERROR_DOUBLE_REQUEST=102, 			// 多重呼び出しエラー
		}

		/// <summary>
		/// The int is cast without a range check. Casting to an enum in C# never fails, so any
		/// value without a case falls to default. That includes 50 (deferred), which has no case of
		/// its own, and unlisted numbers such as 7.
		/// </summary>
		public static void HandlePurchasePluginError(int errorCode)
		{
			switch ((ErrorCode)errorCode)
			{
				case ErrorCode.PURCHASE_ERROR_NETWORK:
					// Every branch passes the same title key, null, layer and size, so only the
					// body key differs. A change to the alert style has to be repeated in each
					// branch.
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_network_error")      , null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
				case ErrorCode.PURCHASE_ERROR_UNKNOWN:
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_unexpected_error") , null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
				case ErrorCode.PURCHASE_ERROR_CLIENT_INVALID:
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_client_invalid")     , null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
				// A user cancellation still goes through this error popup, only with the cancel
				// text.
				case ErrorCode.PURCHASE_ERROR_PAYMENT_CANCELLED:
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_cancel")             , null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
				case ErrorCode.PURCHASE_ERROR_PAYMENT_INVALID:
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_request_invalid")     , null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
				case ErrorCode.PURCHASE_ERROR_PAYMENT_NOT_ALLOWED:
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_payment_not_allowed_error") , null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
				case ErrorCode.PURCHASE_ERROR_PRODUCT_NOT_AVAILABLE:
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_request_not_available") , null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
				// Plugin codes 98 and 99 share one message.
				case ErrorCode.PURCHASE_ERROR_STATE_UNKNOWN:
				case ErrorCode.PURCHASE_ERROR_CODE_UNKNOWN :
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_unknown_error")      , null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
				case ErrorCode.PURCHASE_ERROR_INIT:
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_initialize_error")   , null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
				case ErrorCode.PURCHASE_ERROR_INPUT:
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_input_error")        , null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
				case ErrorCode.PURCHASE_ERROR_DOUBLE_REQUEST:
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_double_request_error"), null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
				// This branch is reached by any int that has no matching member, for example 50 or
				// 7. It shows the same text as code 1.
				default:
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_unexpected_error")   , null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
			}
		}

		/// <summary>
		/// Any result other than the three listed reaches default and shows the unexpected-error
		/// text. Calling this with a non-failure result therefore still shows an error popup.
		/// </summary>
		public static void HandlePurchaseApiError(PURCHASE_API_RESULT apiResult)
		{
			switch (apiResult)
			{
				// A SUB_NORMAL result is shown as the receipt-already-used message, not as
				// success.
				case PURCHASE_API_RESULT.SUB_NORMAL:
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_used_receipt_error"),null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
				case PURCHASE_API_RESULT.ERROR_CORE:
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_no_api_response_error"),null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
				case PURCHASE_API_RESULT.ERROR_RECEIPT:
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_fraud_receipt_error"),null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
				default:
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
					                              SingletonBehaviour<ExternalTextController>.Instance.GetText("purchase_unexpected_error")     , null , UpperViewLayer.Alert, AlertManager.SizeType.Small);
					break;
			}
		}
	}
}
