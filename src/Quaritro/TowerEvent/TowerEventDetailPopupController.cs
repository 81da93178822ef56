/*
 * Builds the ranking popup list. It sorts the player records by clear_level, highest first,
 * recreates one cell per non-null record, and binds the close button. After a short delay it
 * scrolls so the target player's row is in view. Each cell's click passes that cell's own record
 * to the caller's handler.
 */
using System.Collections.Generic;
using System.Linq;
using Quaritro.Fes;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.TowerEvent
{
	public class TowerEventDetailPopupController : PopupBase
	{
		[SerializeField]
		private Button _closeButton;

		[SerializeField]
		private Transform _userListGrid;

		[SerializeField]
		private ScrollRect _listScrollRect;

		[SerializeField]
		private TowerEventDetailPopupCell _userCellPrototype;

		public void DrawData(List<TowerEventPlayerData> dataList, TowerEventPlayerData targetData, UnityAction<TowerEventPlayerData> onClick)
		{
			// A null list is reported and the popup closes itself instead of drawing.
			if (dataList == null)
			{
				ErrorReportApi.SendClientErrorReport("player data is null, so could not draw scroll.");
				HideAndDestroySelf(null);
				return;
			}
			// The LINQ sort is stable, so players with equal levels keep their input order.
			List<TowerEventPlayerData> list = (from x in dataList
				orderby x.clear_level descending
				select x).ToList();
			_userCellPrototype.gameObject.SetActive(value: false);
			foreach (Transform item in _userListGrid)
			{
				Object.Destroy(item.gameObject);
			}
			foreach (TowerEventPlayerData playerData in list)
			{
				if (playerData != null)
				{
					TowerEventDetailPopupCell towerEventDetailPopupCell = Object.Instantiate(_userCellPrototype, _userListGrid);
					towerEventDetailPopupCell.gameObject.SetActive(value: true);
					towerEventDetailPopupCell.DrawData(playerData, delegate
					{
						onClick(playerData);
					});
				}
			}
			_closeButton.onClick.RemoveAllListeners();
			_closeButton.onClick.AddListener(delegate
			{
				HideAndDestroySelf(null);
			});
			float initialPosition = 1f;
			if (targetData != null && list.Count > 1)
			{
				// Maps the target's position to a normalized scroll value where 1 is the top. With
				// 5 rows, index 0 gives 4/4 = 1 and index 4 gives 0/4 = 0. With one row or no
				// target the value stays 1.
				initialPosition = (float)(list.Count - (list.IndexOf(targetData) + 1)) / (float)(list.Count - 1);
			}
			// Applied after a 0.1 second timer rather than at once; AddTo(this) disposes the
			// subscription if this popup is destroyed first.
			Observable.Timer(System.TimeSpan.FromSeconds(0.1f)).Subscribe(delegate
			{
				_listScrollRect.verticalNormalizedPosition = initialPosition;
			}).AddTo(this);
		}
	}
}
