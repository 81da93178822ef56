/*
 * A list cell that shows a menu entry's name and re-raises its button's click as onClick, carrying
 * the cell's current MenuData.
 */
using RALDATOR.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

namespace CyviRen.Top
{
	public class MenuItem : ItemListerCell<MenuData>
	{
		public SelectEvent onClick
		{
			get { return _onClick; }
		}
		
		[SerializeField] private UnityEngine.UI.Button _button;
		[SerializeField] private Text _nameText;

		private SelectEvent _onClick = new SelectEvent();

		private void Awake()
		{
			_button.onClick.AddListener(() =>
			{
				// currentData is read at click time, so the event carries whatever data the cell
				// holds when it is clicked.
				onClick.Invoke(currentData);
			});
		}

		protected override IEnumerator DrawData(MenuData data)
		{
			_nameText.text = data.name;
			yield break;
		}
		
		[System.Serializable]
		public class SelectEvent : UnityEvent<MenuData> { }
	}
}
