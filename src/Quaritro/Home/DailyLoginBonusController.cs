/*
 * Shows the daily login bonus screen. Initialize sets the description text and turns on the
 * support-point effect only when points were received. It always starts the daily effect and loads
 * the image of the first listed bonus item. A coroutine then waits for the daily effect's ripple
 * animation to finish, adds a click listener to the tap collider and reveals the tap-screen
 * object. Each click plays a sound and invokes the shared static callback with true.
 */
using Quaritro.Model;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;
using RALDATOR.UI;

namespace Quaritro.Home
{
	/// <summary>
	/// ログインボーナス:デイリーの描画、演出を管理するクラス
	/// </summary>
	public class DailyLoginBonusController : LoginBonusControllerBase
	{
		#region SerializeField
		[Header ("Common")]
		[SerializeField] GameObject _itemArea;
		/// <summary>
		/// Gets its click listener only after the ripple effect ends, so taps before then reach no
		/// handler.
		/// </summary>
		[SerializeField] RALDATOR.UI.GraphicCollider _tapScreenCollider;
		[SerializeField] GameObject _goTapScreen;
		[SerializeField] Text _discription;

		[Header ("Daily")]
		[SerializeField] DailyLoginBonusEffectController _dailyBonusController;
		[SerializeField] RawImage _itemImage;

		[Header ("Support")]
		[SerializeField] DailyLoginBonusEffectController _supportBonusController;
		[SerializeField] Text _getPoint;
		#endregion

		#region Delegate
		/// <summary>
		/// タップスクリーン用のコールバック
		/// </summary>
		/// <value>The tap screen.</value>
		public static event Action<bool> _tapScreen;
		#endregion

		#region Public method
		/// <summary>
		/// タップスクリーンのコールバックを設定する
		/// </summary>
		/// <param name="tapScreen_">タップスクリーン用のコールバック</param>
		public void SetTapScreenCallback (Action<bool> tapScreen_)
		{
			// The event is static, so this assignment replaces any earlier handler for every
			// instance.
			_tapScreen = tapScreen_;
		}
		#endregion

		#region Override method
		/// <summary>
		/// 描画クラスの初期化
		/// </summary>
		/// <param name="data">ログインボーナスのデータ</param>
		public override void Initialize (LoginBonus data)
		{
			base.Initialize (data);

			// Default text; it is replaced below when support points are above zero.
			_discription.text = SingletonBehaviour<ExternalTextController>.Instance.GetText ("common_loginbonus_discription");

			//サポートポイントを受け取った場合の演出
			if (data.support_info.get_point > 0)
			{
				_discription.text = SingletonBehaviour<ExternalTextController>.Instance.GetText ("support_loginbonus_discription");
				_supportBonusController.gameObject.SetActive (true);
				// The localized format string gets get_point as its single argument.
				_getPoint.text = string.Format (SingletonBehaviour<ExternalTextController>.Instance.GetText ("routine_deck_select_bonus_count"), data.support_info.get_point);
			}

			//デイリーボーナスの演出
			_dailyBonusController.gameObject.SetActive (true);
			// Runs alongside the rest of Initialize; the tap screen appears only once the daily
			// ripple animation reports it is finished.
			StartCoroutine (CoActivateTapScreenOnEffectFinished ());
			// Only the first id in the list is looked up; its give_id selects the texture loaded
			// into _itemImage.
			MLoginBonusItem item = MasterDataRepository.loginBonusItem.FindOne (data.get_item.m_login_bonus_item_id_list [0]);
			int give_id = item.give_id;
            TextureLoader.Item.LoadOrDownload (give_id, _itemImage, null);
		}
		#endregion

		#region Private method
		/// <summary>
		/// デイリーボーナスのエフェクトが終了したらタップスクリーンをアクティブ化し、
		/// タップしたらコールバックを呼び出す。
		/// </summary>
		/// <returns>エフェクトの再生終了を待つ間の時間</returns>
		private IEnumerator CoActivateTapScreenOnEffectFinished ()
		{
            // デイリーボーナスのリップルエフェクトの再生終了を待つ
            yield return new WaitWhile (() => !_dailyBonusController.IsRippleEffectFinished);

            _tapScreenCollider.AddEventListener (UnityEngine.EventSystems.EventTriggerType.PointerClick, _ =>
            {
                SoundManager.SystemSE.Play (SystemSEType.ButtonPositive);
                _tapScreen (true);
            });

            _goTapScreen.SetActive (true);
		}
		#endregion
	}
}
