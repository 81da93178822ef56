/*
 * Scene controller for the scroll sample, which only wires the back button to return to the sample
 * top scene.
 */
using System.Collections;
using RALDATOR.UI;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.UI;

namespace CyviRen.Sample9
{
	public class Sample9Controller : SceneControllerBase
	{
		[SerializeField] private Button _backButton;

		public override IEnumerator OnEnterScene()
		{
			_backButton.onClick.AddListener(() =>
			{
				SceneTransitionManager.GotoScene(SceneType.SampleTop);
			});
			yield break;
		}
	}
}
