/*
 * Each frame shows the medal count with group separators in the assigned text, if one is set.
 */
using Quaritro;
using UnityEngine;
using UnityEngine.UI;

public class MedalDisplayController : MonoBehaviour
{
	[SerializeField]
	private Text _medalText;

	private void Update()
	{
		if (this._medalText == null)
		{
			return;
		}
		this._medalText.text = ItemManager.medal_count.ToString("n0");
	}
}
