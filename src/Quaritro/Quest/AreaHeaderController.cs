/*
 * Switches an area header between a stamina gauge and a row of cost-item cells, fading in
 * whichever layout becomes visible. Initialize takes either a cost list or a stage DTO, whose
 * display_cost_list it forwards. A non-empty list rebuilds the item cells from a hidden prototype;
 * otherwise the gauge is shown. HideAll keeps the two layouts from being visible together, and the
 * fade runs only when the visible layout changes.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Quaritro.Quest;

namespace Quaritro.Quest
{
	public class AreaHeaderController : MonoBehaviour
	{
		
		[Header("大枠")]
		[SerializeField] private GameObject _StaminaGuage_Layout;
		[SerializeField] private GameObject _StaminaItem_Layout;

		[Header("_LayoutStaminaItem_Layout")]
		[SerializeField] Transform           _ItemLabelGrid;
		[SerializeField] AreaStaminaItemCell _ItemLabelPrototype;
		private List<AreaStaminaItemCell> _cloneList = new List<AreaStaminaItemCell>();

		public void Initialize(List<AreaCostData> displayCostList, System.Action urlSchemeCallback = null)
		{

			// The cells are rebuilt even when the item layout is already visible, so the list
			// still refreshes. Only the hide-and-fade step is skipped.
			if (displayCostList != null && displayCostList.Count > 0)
			{
				DrawLayoutStaminaItem(displayCostList, urlSchemeCallback);
				if (_StaminaItem_Layout.activeSelf) return;
				HideAll();
				_StaminaItem_Layout.SetActive(true);
				FadeIn(_StaminaItem_Layout.GetComponentInChildren<CanvasGroup>());
			}
			else
			{
				if (_StaminaGuage_Layout.activeSelf) return;
				HideAll();
				_StaminaGuage_Layout.SetActive(true);
				FadeIn(_StaminaGuage_Layout.GetComponentInChildren<CanvasGroup>());
			}
		}


		public void Initialize(UAreaStage dto, System.Action urlSchemeCallback = null)
		{
			// A null dto or a null list becomes an empty list, which selects the gauge layout.
			List<AreaCostData> list = new List<AreaCostData>();

			if (dto != null && dto.display_cost_list != null) 
			{
				list = dto.display_cost_list;
			} 
		
			Initialize(list, urlSchemeCallback);
		}


		private void HideAll()
		{
			_StaminaGuage_Layout.SetActive(false);
			_StaminaItem_Layout .SetActive(false);
		}

		private void FadeIn(CanvasGroup canvasGroup)
		{
			// Alpha is reset to 0 when the sequence starts, so each fade goes from invisible to
			// fully shown over 0.3 seconds.
			DOTween.Sequence()
				.OnStart(() =>
				         {
							canvasGroup.alpha = 0.0f;
						 })
				.Append(canvasGroup.DOFade(1.0f, 0.3f))
				.Play();
		}
		private void DrawLayoutStaminaItem(List<AreaCostData> displayCostList, System.Action urlSchemeCallback)
		{
			// Earlier clones are destroyed before new ones are made, so repeated calls don't pile
			// up cells.
			if (_cloneList != null)
			{
				foreach (var target in _cloneList) Destroy(target.gameObject);
				_cloneList = new List<AreaStaminaItemCell>();
			}

			foreach (var dto in displayCostList)
			{
				var item = Instantiate(_ItemLabelPrototype, _ItemLabelGrid);
				item.Initialize(dto, 
               		() =>
               		{
               			// The wrapper lets urlSchemeCallback be null without the cell having to
               			// check it.
               			if (urlSchemeCallback != null) urlSchemeCallback();
               		});	
                // Clones copy the prototype's active state, and the prototype is hidden after the
                // first call. Each clone is therefore activated explicitly.
                item.gameObject.SetActive(true);
				_cloneList.Add(item);
			}

			// The prototype stays in the grid but is hidden, so it never shows as a cell itself.
			_ItemLabelPrototype.gameObject.SetActive(false);
		}
	}
}
