/*
 * Defines menu entries and a recycling list that forwards any cell's click to a single
 * onSelectData event, passing along the clicked entry.
 */
using RALDATOR.UI;
using UnityEngine.Events;
using RALDATOR.UpperView;

namespace CyviRen.Top
{
	public class MenuData
	{
		public string name;
		public SceneType nextScene;
	}
	
	public class MenuSelector : RecycleScrollItemLister<MenuItem, MenuData>
	{
		public SelectEvent onSelectData
		{
			get { return _onSelectData; }
		}
		
		private SelectEvent _onSelectData = new SelectEvent();

		protected override void OnCreateCell(MenuItem cell)
		{
			cell.onClick.AddListener(data =>
			{
				_onSelectData.Invoke(data);
			});
		}
		
		[System.Serializable]
		public class SelectEvent : UnityEvent<MenuData> { }
	}
}
