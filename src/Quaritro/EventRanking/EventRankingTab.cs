/*
 * Shows one tab button whose active and inactive visuals and toggle follow the Active property.
 * Selecting the tab tells the scene controller to switch lists, and its label text comes from a
 * key built from the tab type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.EventRanking
{
	// イベント報酬ランキング:タブ
	public class EventRankingTab : MonoBehaviour
	{
		#region SerializeField
		[SerializeField]
		Text _lbActive = null;
		[SerializeField]
		Text _lbInactive = null;
		[SerializeField]
		GameObject _goActive = null;
		[SerializeField]
		GameObject _goInactive = null;
		#endregion
		bool _active;
		
		/// <summary>
		/// アクティブ判定
		/// </summary>
		public bool Active
		{
			get
			{
				return _active;
			}
			// Keeps the toggle, its interactability and both visual sets in step. An active tab is
			// made non-interactable so it cannot be switched off by tapping it again.
			set
			{
				_active = value;
				_toggle.isOn = _active;
				_toggle.interactable = !_active;
				
				_goActive.SetActive(_active);
				_goInactive.SetActive( !_active );
			}
		}

		Toggle _toggle;
		
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="tabType"></param>
		/// <param name="isActive"></param>
		public void Initialize
		(
			TabType tabType,
			bool isActive
		)
		{
			// トグル
			_toggle = gameObject.GetComponent<Toggle>();

			// A listener is added on every call, so Initialize should run only once per tab or the
			// handlers will stack.
			_toggle.onValueChanged.AddListener( isOn =>
			{
				Active = isOn;
				EventRankingSceneController.Instance.OnToggleTab( tabType );
			} );

			Active = isActive;
			
			var title = SingletonBehaviour<ExternalTextController>.Instance.GetText( string.Format( "event_ranking_tab_{0}", tabType ) );
			_lbInactive.text = title;
			_lbActive.text = title;
		}
	}
}
