/*
 * List cell that shows its integer as text; drawing finishes at once, so the coroutine yields
 * nothing.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RALDATOR.UI
{
	public class DrumRollNumberCell : ItemListerCell<int>
	{
		[SerializeField]
		private Text _text;

		protected override IEnumerator DrawData(int data)
		{
			_text.text = data.ToString();
			yield break;
		}
	}
}
