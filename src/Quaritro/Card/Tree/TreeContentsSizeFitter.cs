/*
 * Sizes the content rect to span its active child rects horizontally, at a fixed height of 650.
 */
using UnityEngine;
using System.Linq;

namespace Quaritro.Card.Tree
{
	public class TreeContentsSizeFitter : MonoBehaviour
	{
		private RectTransform _contentTransform;

		public TreeContentsSizeFitter()
		{
		}

		public void FixSize()
		{
			// This also counts the object's own rect. Children at x 0 and 400, with the rightmost
			// one 180 wide, give a width of 580.
			var maxX = transform.GetComponentsInChildren<RectTransform> (false).Max (t => t.localPosition.x);
			var minX = transform.GetComponentsInChildren<RectTransform> (false).Min (t => t.localPosition.x);
			var width = transform.GetComponentsInChildren<RectTransform> (false).First (t => t.localPosition.x == maxX).sizeDelta.x;

			_contentTransform = GetComponent<RectTransform>();
			_contentTransform.sizeDelta = new Vector2(maxX - minX + width, 650f);
		}

		public float GetWidth()
		{
			return _contentTransform.sizeDelta.x;
		}
	}
}
