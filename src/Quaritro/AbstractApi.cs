/*
 * Base class for server API calls: each subclass names an endpoint, and the constructor seeds
 * shared GET and POST parameter dictionaries that callers extend with AddGetParameter,
 * AddPostParameter or AddPostKeyValue before calling Connect. Connect sends both dictionaries
 * through VCHttpWebRequest, shows and hides the loading view, and on success turns a JSON object
 * response into the requested DTO type. Error responses are stored in _apiErrorInfo and routed
 * through HandleApiError, which shows alerts, changes scenes or wipes local data, then reports
 * whether the request should be retried. The callback receives false on every failure that is not
 * retried, and ConnectAndWait wraps the exchange for use inside coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UniRx;
using UnityEngine;
using RALDATOR.UpperView;
using SolteDor;
using LitJson;
using Quaritro.Common;

namespace Quaritro
{
	public abstract class AbstractApi : IApi
	{
		/// <summary>
		/// Server codes from 3000 to 8999 are cast to this enum by HandleApiContentErrorCode. A
		/// code in that range with no matching member falls to that method's default branch.
		/// </summary>
		public enum AppErrorCode
		{
			// Admin
			ProductsExpiredError       = 3001,
			AlreadyLpMax               = 3101,
			AlreadySpMax               = 3102,
			NotRequestedFrined         = 3201,
			AlreadyOwnedContent        = 3301,
			DuplicationID              = 3401,
			TransferRunError           = 3402,
			DuplicationPassWord        = 3403,
			CurrentAccountError        = 3404,
			MilkHallShortenTimeError   = 3501,
			CostInfoNotMatchedError    = 3601,
			ResourcesUpdate            = 3800,
			OverDay                    = 3900,

			// Present Box open
			UnownedCard                = 4201,
			AlreadyIncludedInstance    = 4202,
			AlreadyIncludedOtherTeam   = 4203,
			AlreadyIncludedSameCard    = 4204,

			// Fes withdvrawal
			FesOutOfTerm               = 5001,
			FesOutOfPlayTerm           = 5002,
			FesUnavailableForUser      = 5003,

			// Battle
			FesOutOfBattleTerm         = 5011,

			// Revival Fes
			RevivalFesClear            = 5101,
		}

		/// <summary>
		/// Server codes below 3000 or from 9000 up are cast to this enum by HandleApiVCATErrorCode.
		/// Only TransferedUser and RequireAgreement get their own handling there; the rest use the
		/// default alert.
		/// </summary>
		public enum VCATErrorCode
		{
			// VCAT
			NoUser							= 1001,
			BannedUser						= 1002,
			TransferedUser					= 1003,
			DeletedUser						= 1004,
			DatabaseError					= 1100,
			QueryError						= 1101,
			DataMismatch					= 1200,
			NoClassCall						= 1300,
			RetryError						= 1400,
			RequireAgreement				= 2201,
		}
		/// <summary>
		/// Keys are unique because this is a Dictionary, so adding a key that is already present,
		/// including the common keys seeded in the constructor, throws ArgumentException.
		/// </summary>
		private Dictionary<string, object> _GetParameter;
		private Dictionary<string, object> _PostParameter;
		/// <summary>
		/// Reset to null at the start of each Connect and set only when a response carries an error
		/// status.
		/// </summary>
		private SolteDor.ApiErrorInfo _apiErrorInfo;

		public abstract string ApiName { get; }

		/// <summary>
		/// The dictionaries are filled once, when the instance is built, so the UID, resource
		/// version, flush date and master token are read at that moment and not again at send time.
		/// PlayerPrefs.GetInt returns 0 when "resource_version" is absent. The flush date falls
		/// back to the text of DateTime.MinValue, and the master token falls back to an empty
		/// string.
		/// </summary>
		protected AbstractApi()
		{
			// The key strings come from CommonParameterKey member names through ToString, so
			// renaming a member changes the key sent to the server.
			_GetParameter = new Dictionary<string, object>()
			{
				{CommonParameterKey.dlap_uid.ToString(), VCPermanentData.GetData(VCPermanentData.KEY.UID)},
				{CommonParameterKey.appli_version.ToString(), VCPlugin.GetAppliVersion(false)},
				{CommonParameterKey.platform_id.ToString(), 9},
			};

			_PostParameter = new Dictionary<string, object>()
			{
				{CommonParameterKey.dlap_uid.ToString(), VCPermanentData.GetData(VCPermanentData.KEY.UID)},
				{"resource_version", PlayerPrefs.GetInt("resource_version")},
				{"flush_date", PlayerPrefs.GetString("last_flush_date", DateTime.MinValue.ToString())},
				{"client_master_token", PlayerPrefs.GetString("master_token", string.Empty)},
			};
		}

		/// <summary>
		/// Subclasses may override this to supply a different dictionary, but the Add methods below
		/// always write to the private field, not to the override.
		/// </summary>
		public virtual Dictionary<string, object> GetParameter
		{
			get { return _GetParameter; }
		}

		public virtual Dictionary<string, object> PostParameter
		{
			get { return _PostParameter; }
		}

		public virtual string DummyJsonFileName
		{
			get { return null; }
		}

		/// <summary>
		/// When true, Connect skips both the Show and Hide calls, including the Show that comes
		/// before a retry.
		/// </summary>
		public virtual bool IsHideLoadingView
		{
			get { return false; }
		}

		/// <summary>
		/// When true, HandleApiError returns at once with no alert or scene change, so Connect
		/// takes the close path and the callback gets false.
		/// </summary>
		public virtual bool IsIgnoreError
		{
			get { return false; }
		}

		/// <summary>
		/// Connect does not use this; it passes only ApiName to VCHttpWebRequest.SetURL.
		/// </summary>
		public string Url
		{
			get { return "https://game-api.example/v1/" + ApiName; }
		}

		/// <summary>
		/// Used only for the JsonDisplay logging in Connect. Values are appended with their
		/// ToString form and are not escaped. An "&amp;" goes after every pair except the last:
		/// with the three constructor keys the result is
		/// ".../ApiName?dlap_uid=&lt;uid&gt;&amp;appli_version=&lt;ver&gt;&amp;platform_id=9". With
		/// an empty GetParameter the text ends in "?".
		/// </summary>
		public string UrlWithParams
		{
			get
			{
				StringBuilder sb = new StringBuilder ("https://game-api.example/v1");
				sb.Append ("/");
				sb.Append (ApiName);
				sb.Append ("?");
				int count = 0;
				foreach (KeyValuePair<string, object> pair in GetParameter) {
					count++;
					sb.Append (pair.Key);
					sb.Append ("=");
					sb.Append (pair.Value);
					if (count < GetParameter.Count) {
						sb.Append ("&");
					}
				}
				return sb.ToString ();
			}
		}

		/// <summary>
		/// Reads _apiErrorInfo, which holds a value only after Connect has received an error
		/// response. The cast is applied even when the code belongs to the VCAT range.
		/// </summary>
		public AppErrorCode GetErrorStatus()
		{
			return (AppErrorCode)_apiErrorInfo.code;
		}

		/// <summary>
		/// Coroutine wrapper around Connect. It waits until the callback has run once. If Connect
		/// never calls back, this waits forever.
		/// </summary>
		public IEnumerator ConnectAndWait<T>(Action<bool, T> callback) where T : BaseDto
		{

			// The lambda captures this local. It is set before the user callback runs, so the wait
			// ends even if that callback throws. On a retry Connect does not call back, so the
			// wait continues until a later result arrives.
			bool finished = false;

			Connect<T>((bool suc, T dto) =>
				{
					finished = true;

					if (callback != null) {
						callback(suc, dto);
					}
				});

			yield return new WaitUntil(() => finished);
		}

		/// <summary>
		/// Flow: clear the last error, show the loading view, log the POST body, then start
		/// ConnectStartAsync as a UniRx coroutine. Subscribe is what actually starts that
		/// coroutine. Every outcome is handled inside the response lambda.
		/// </summary>
		public void Connect<T>(Action<bool, T> callback) where T : BaseDto
		{
			_apiErrorInfo = null;

			if (!IsHideLoadingView) {
				LoadingViewManager.Show (LoadingType.Default);
			}

			if(PostParameter != null) {
				JsonDisplay.DisplayJson(UrlWithParams, JsonMapper.ToJson(PostParameter), Color.yellow);
			}

			VCHttpWebRequest request = new VCHttpWebRequest();
			request.SetURL(ApiName);
			request.SetRequestParam(PostParameter, GetParameter);

			// The loading view is hidden first, so each path below starts with it closed.
			Observable.FromCoroutine(() => request.ConnectStartAsync((response) =>
			{
				if (!IsHideLoadingView)
				{
					LoadingViewManager.Hide(LoadingType.Default);
				}

				// A null response reports failure with no alert and no error handling.
				if (response == null)
				{
					if (callback != null)
					{
						callback(false, null);
					}
					return;
				}

				if (response.errorInfo.errorStatus != VCHttpWebRequest.ErrorStatus.None)
				{
					// The error is stored before handling so that GetErrorStatus can read it
					// inside the callback.
					_apiErrorInfo = response.errorInfo;
					bool doRetry = false;
					// HandleApiError runs as a nested coroutine. The Subscribe body runs when it
					// completes and reads doRetry as last set. A branch that never calls
					// notifyRetry leaves it false, so that path also closes and reports failure.
					Observable.FromCoroutine(() => HandleApiError(response.errorInfo, (retry) => {
						doRetry = retry;
					})).Subscribe(_ => {
						// On retry the callback is not invoked; control goes back through OnRetry,
						// and the loading view is shown again for the repeat attempt.
						if(doRetry){
							response.errorInfo.OnRetry();
							if (!IsHideLoadingView) {
								LoadingViewManager.Show (LoadingType.Default);
							}
						} else {
							response.errorInfo.OnClose();
							if(callback != null) {
								callback(false, null);
							}
						}
					});
					return;
				}

				if(response.data != null)
				{
					JsonDisplay.DisplayJson(UrlWithParams, response.data, Color.cyan);
				}

				try
				{
					// A JSON object is re-serialized and mapped onto T. A top-level array still
					// counts as success but yields a null dto, so callbacks must handle a true
					// result with null data.
					JsonData jsonData = JsonMapper.ToObject(response.data);
					if (!jsonData.IsArray) {
						if (callback != null) {
							T dto = JsonMapper.ToObject<T>(jsonData.ToJson());
							callback(true, dto);
						}
					} else if (callback != null) {
						callback(true, null);
					}
				}
				catch (JsonException e) 
				{
					ErrorReportApi.SendClientErrorReport(e.Message + "@" + e.StackTrace);
					if (callback != null) {
						callback(false, null);
					}
				}
								
			}, false)).Subscribe();
		}

		/// <summary>
		/// Every branch ends by passing a retry decision to notifyRetry, except Transferred.
		/// Leaving it out there keeps Connect's doRetry false, so Connect closes the request.
		/// </summary>
		private IEnumerator HandleApiError(ApiErrorInfo errorInfo, Action<bool> notifyRetry)
		{
			if (IsIgnoreError) {
				notifyRetry(false);
				yield break;
			}

			string errorMessage = errorInfo.message;

			switch (errorInfo.errorStatus)
			{
			case VCHttpWebRequest.ErrorStatus.Timeout:
				// The retry prompt appears while retryCount is 0, 1 or 2. At 3 or more the timeout
				// alert is shown and the flow moves to NameSetting with no prompt.
				if (errorInfo.retryCount >= 3)
				{
					yield return ShowTimeoutErrorAlert(errorInfo);
					notifyRetry (false);
				}
				else
				{
					bool doRetry = false;
					yield return AlertManager.ShowYesNoAlertAndWait
					(
						ExternalTextController.Instance.GetText("connection_error_title"),
						ExternalTextController.Instance.GetText("connection_timeout_retry_message"),
						ExternalTextController.Instance.GetText("common_button_yes"),
						ExternalTextController.Instance.GetText("common_button_no"),
						isYes => doRetry = isYes,
						UpperViewLayer.Alert,
						AlertManager.SizeType.Small,
						true
					);
					// Declining the prompt ends the same way as the retry limit: timeout alert,
					// then NameSetting.
					if(doRetry)
					{
						notifyRetry(true);
					}
					else
					{
						yield return ShowTimeoutErrorAlert(errorInfo);
						notifyRetry(false);
					}
				}
				break;

			case VCHttpWebRequest.ErrorStatus.ApiError:
				// The split is by numeric range. For example, 1002 and 9001 go to the VCAT
				// handler, while 3101 and 4201 go to the content handler.
				if (errorInfo.code < 3000 || errorInfo.code >= 9000) {
					yield return HandleApiVCATErrorCode (errorInfo, notifyRetry);
				} else {
					yield return HandleApiContentErrorCode (errorInfo, notifyRetry);
				}
				break;

			case VCHttpWebRequest.ErrorStatus.Exception:
				// Shows the server-provided message text, not a localized string, before returning
				// to NameSetting.
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("error_popup_title"),
					errorMessage
				);
				SceneTransitionManager.GotoScene(SceneType.NameSetting, null, TransitionType.FadeBlack);
				notifyRetry(false);
				break;

			case VCHttpWebRequest.ErrorStatus.Transferred:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("error_popup_title"),
					ExternalTextController.Instance.GetText("data_transfered_error_message")
				);
				// The storage-permission flag is read before PlayerPrefs and VCPermanentData are
				// cleared and written back afterwards, so the wipe does not reset it. Moving the
				// read after DeleteAll would lose it.
				string permissionStr = VCPlugin.AndroidPermission.WRITE_EXTERNAL_STORAGE.ToString();
				bool isChecked = VCPermissionUtility.GetPermissionChecked(permissionStr);
				ContentsDataManager.Instance.DeleteAllUserData();
				PlayerPrefs.DeleteAll();
				VCPermanentData.DeleteAll();
				VCPermissionUtility.SetPermissionChecked(permissionStr, isChecked);
				// Only the top level of the persistent data path is listed. Each file and each
				// immediate subfolder is then handed to VCLocalFileAccess.Delete.
				string[] files = System.IO.Directory.GetFiles(SolteDor.VCPlugin.GetPersistentDataPath());
				foreach (string file in files) {
					VCLocalFileAccess.Delete(file);
				}
				string[] subFolders = System.IO.Directory.GetDirectories(SolteDor.VCPlugin.GetPersistentDataPath(), "*", System.IO.SearchOption.TopDirectoryOnly);
				foreach (string dir in subFolders) {
					VCLocalFileAccess.Delete(dir);
				}
				SceneTransitionManager.GotoScene(SceneType.Boot);
				break;

			case VCHttpWebRequest.ErrorStatus.Maintenance:
			case VCHttpWebRequest.ErrorStatus.MaintenanceParts:
				// The server message is passed as the scene argument so the maintenance scene can
				// display it.
				SceneTransitionManager.GotoScene(SceneType.Maintenance, errorInfo.message, TransitionType.BgChange);
				notifyRetry (false);
				break;

			case VCHttpWebRequest.ErrorStatus.ForceUpdate:
				SceneTransitionManager.GotoScene(SceneType.ForceUpdate, null, TransitionType.BgChange);
				notifyRetry (false);
				break;

			default:
				yield return ShowDefaultErrorAlert(errorInfo);
				notifyRetry(false);
				break;
			}
		}

		/// <summary>
		/// TransferedUser repeats the same local wipe as the Transferred status. RequireAgreement
		/// sends the user to Boot. Neither calls notifyRetry, so Connect closes the request and
		/// reports failure.
		/// </summary>
		private IEnumerator HandleApiVCATErrorCode(ApiErrorInfo errorInfo, Action<bool> notifyRetry)
		{
			if (IsIgnoreError) {
				notifyRetry (false);
				yield break;
			}

			switch ((VCATErrorCode)errorInfo.code) {
			case VCATErrorCode.TransferedUser:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("error_popup_title"),
					ExternalTextController.Instance.GetText("data_transfered_error_message")
				);
				string permissionStr = VCPlugin.AndroidPermission.WRITE_EXTERNAL_STORAGE.ToString();
				bool isChecked = VCPermissionUtility.GetPermissionChecked(permissionStr);
				ContentsDataManager.Instance.DeleteAllUserData();
				PlayerPrefs.DeleteAll();
				VCPermanentData.DeleteAll();
				VCPermissionUtility.SetPermissionChecked(permissionStr, isChecked);
				string[] files = System.IO.Directory.GetFiles(SolteDor.VCPlugin.GetPersistentDataPath());
				foreach (string file in files) {
					VCLocalFileAccess.Delete(file);
				}
				string[] subFolders = System.IO.Directory.GetDirectories(SolteDor.VCPlugin.GetPersistentDataPath(), "*", System.IO.SearchOption.TopDirectoryOnly);
				foreach (string dir in subFolders) {
					VCLocalFileAccess.Delete(dir);
				}
				SceneTransitionManager.GotoScene(SceneType.Boot);
				break;
			case VCATErrorCode.RequireAgreement:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					ExternalTextController.Instance.GetText("agreement_update_message")
				);
				SceneTransitionManager.GotoScene(SceneType.Boot);
				break;

			default:
				yield return ShowDefaultErrorAlert(errorInfo);
				notifyRetry(false);
				break;
			}
		}

		/// <summary>
		/// notifyRetry(false) runs once after the switch, so no content error is ever retried. Most
		/// branches wait for the alert to close before any scene change.
		/// </summary>
		private IEnumerator HandleApiContentErrorCode(ApiErrorInfo errorInfo, Action<bool> notifyRetry)
		{

			switch ((AppErrorCode)errorInfo.code)
			{
			case AppErrorCode.ProductsExpiredError:
			case AppErrorCode.FesOutOfTerm:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					ExternalTextController.Instance.GetText("products_expired_error_message")
				);
				SceneTransitionManager.GotoScene(SceneType.NameSetting, null, TransitionType.FadeBlack);
				break;

			case AppErrorCode.AlreadyLpMax:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					ExternalTextController.Instance.GetText("shop_use_gem_lp_is_full")
				);
				break;

			case AppErrorCode.AlreadySpMax:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					ExternalTextController.Instance.GetText("shop_use_gem_sp_is_full")
				);
				break;

			case AppErrorCode.NotRequestedFrined:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					ExternalTextController.Instance.GetText("friend_list_unable_to_apply")
				);
				break;

			case AppErrorCode.AlreadyOwnedContent:
			case AppErrorCode.UnownedCard:
			case AppErrorCode.AlreadyIncludedInstance:
			case AppErrorCode.AlreadyIncludedOtherTeam:
			case AppErrorCode.AlreadyIncludedSameCard:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("connection_error_title"),
					ExternalTextController.Instance.GetText("connection_error_message")
				);
				SceneTransitionManager.GotoScene(SceneType.NameSetting, null, TransitionType.FadeBlack);
				break;

			case AppErrorCode.DuplicationID:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					ExternalTextController.Instance.GetText("duplication_transfer_id_error_message")
				);
				break;

			case AppErrorCode.TransferRunError:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					ExternalTextController.Instance.GetText("transfer_run_error_message")
				);
				break;

			case AppErrorCode.DuplicationPassWord:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					ExternalTextController.Instance.GetText("duplicate_password_message")
				);
				break;

			case AppErrorCode.CurrentAccountError:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					ExternalTextController.Instance.GetText("transfer_error_target_is_current_account")
				);
				break;

			case AppErrorCode.MilkHallShortenTimeError:
				// This alert does not wait, so the coroutine finishes right away and Connect's
				// failure callback can run while the popup is still open.
				AlertManager.ShowConfirmAlert
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					ExternalTextController.Instance.GetText("milk_hall_shorten_time_outed_popup_message"),
					null,
					UpperViewLayer.Popup,
					AlertManager.SizeType.Medium
				);
				break;
			case AppErrorCode.CostInfoNotMatchedError:
				// Also non-waiting; the move to NameSetting happens in the alert's close action,
				// after Connect has already reported failure.
				AlertManager.ShowConfirmAlert
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					ExternalTextController.Instance.GetText("cost_info_not_matched_error_popup_message"),
					() => SceneTransitionManager.GotoScene(SceneType.NameSetting, null, TransitionType.BgChange),
					UpperViewLayer.Alert,
					AlertManager.SizeType.Small
				);
				break;
			case AppErrorCode.ResourcesUpdate:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					ExternalTextController.Instance.GetText("resources_update_error_message")
				);
				SceneTransitionManager.GotoScene(SceneType.NameSetting, null, TransitionType.FadeBlack);
				break;
			case AppErrorCode.OverDay:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					ExternalTextController.Instance.GetText("over_day_error_message")
				);
				SceneTransitionManager.GotoScene(SceneType.NameSetting, null, TransitionType.FadeBlack);
				break;
			case AppErrorCode.FesOutOfPlayTerm:
			case AppErrorCode.FesOutOfBattleTerm:
				// Counts as a normal event only when a current fes exists, its id is nonzero, and
				// it is not a revival. Otherwise the user goes Home. For example, a revival fes
				// with id 12 goes Home.
				bool isNormalEvent = ContentsDataManager.Instance.CurrentMFes != null &&
									 ContentsDataManager.Instance.CurrentMFes.m_fes_id != 0 &&
									 !ContentsDataManager.Instance.CurrentMFes.isRevival;

				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					isNormalEvent ? ExternalTextController.Instance.GetText("battle_out_of_term_normal_event") : ExternalTextController.Instance.GetText("battle_out_of_term_to_home")
				);  
				if(isNormalEvent)
				{
					SceneTransitionService sceneTransitionService = new SceneTransitionService();
					sceneTransitionService.GoToEventTop(ContentsDataManager.Instance.CurrentMFes.m_fes_id, ContentsDataManager.Instance.CurrentMFes.isRevival, TransitionType.FadeBlack);
				}
				else
				{
					SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.FadeBlack);
				}
				break;
			case AppErrorCode.FesUnavailableForUser:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					ExternalTextController.Instance.GetText("fes_unavailable_user_error_message")
				);
				SceneTransitionManager.GotoScene(SceneType.NameSetting, null, TransitionType.FadeBlack);
				break;
			case AppErrorCode.RevivalFesClear:
				// Looks up the revival master by the current fes's revival id. When nothing is
				// found, the title in the formatted message is empty.
				Quaritro.Model.MRevivalFes mRevivalFes = Quaritro.Model.MasterDataRepository.revivalFes.FindOne(ContentsDataManager.Instance.CurrentMFes.m_revival_fes_id);
				string fesTitle = mRevivalFes != null ? mRevivalFes.name : string.Empty;
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("confirm_popup_title"),
					string.Format(ExternalTextController.Instance.GetText("revival_event_clear_popup_label"),fesTitle)
				);
				SceneTransitionManager.GotoScene(SceneType.RevivalList, null, TransitionType.FadeBlack);
				break;
			default:
				yield return AlertManager.ShowConfirmAlertAndWait
				(
					ExternalTextController.Instance.GetText("connection_error_title"),
					ExternalTextController.Instance.GetText("connection_error_message")
				);
				SceneTransitionManager.GotoScene(SceneType.NameSetting, null, TransitionType.FadeBlack);
				break;
			}
			notifyRetry(false);
		}

		private IEnumerator ShowDefaultErrorAlert(ApiErrorInfo errorInfo)
		{
			yield return AlertManager.ShowConfirmAlertAndWait
			(
                ExternalTextController.Instance.GetText("connection_error_title"),
				ExternalTextController.Instance.GetText("connection_error_message")
			);
			SceneTransitionManager.GotoScene(SceneType.NameSetting, null, TransitionType.FadeBlack);
		}

		private IEnumerator ShowTimeoutErrorAlert(ApiErrorInfo errorInfo)
		{
			yield return AlertManager.ShowConfirmAlertAndWait
			(
                ExternalTextController.Instance.GetText("connection_error_title"),
				ExternalTextController.Instance.GetText("connection_timeout_message")
			);
			SceneTransitionManager.GotoScene(SceneType.NameSetting, null, TransitionType.FadeBlack);
		}

		public void AddGetParameter<T>(T paramObject)
		{
			// The object goes through a JSON round trip, so each member that JsonMapper serializes
			// becomes one key with its deserialized value.
			var json = JsonMapper.ToJson(paramObject);
			var dictionary = JsonMapper.ToObject<Dictionary<string, object>>(json);

			foreach (var pair in dictionary)
			{
				_GetParameter.Add(pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Unlike AddGetParameter, each pair goes through AddPostKeyValue, so null values are
		/// skipped and lists become JSON text.
		/// </summary>
		public void AddPostParameter<T>(T paramObject)
		{
			var json = JsonMapper.ToJson(paramObject);
			var dictionary = JsonMapper.ToObject<Dictionary<string, object>>(json);

			foreach (var pair in dictionary)
			{
				AddPostKeyValue(pair.Key, pair.Value);
			}
		}

		public void AddPostKeyValue(string key, object value)
		{
			// A null or empty key, or a null value, is silently ignored instead of being added.
			if (string.IsNullOrEmpty(key) || value == null)
			{
				return;
			}

			// arrayの場合jsonに変換して追加する
			if (value is IList)
			{
				_PostParameter.Add(key, JsonMapper.ToJson(value));
			}
			else
			{
				_PostParameter.Add(key, value);
			}
		}

		/// <summary>
		/// 共通の送信Parameter
		/// </summary>
		enum CommonParameterKey
		{
			dlap_uid,
			appli_version,
			platform_id,
		}

		/// <summary>
		/// レスポンスのKey
		/// </summary>
		enum ResponseKey
		{
			player,
			data,
			common
		}
	}
}
