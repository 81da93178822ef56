/*
 * Wires the back button to return to the SampleTop scene when the scene is entered; every other
 * transition hook keeps the base class's empty default.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;
using CyviRen;

namespace CyviRen.Sample10
{
	public class Sample10Controller : SceneControllerBase
	{
		#region Inspector Parameters

		[Header("Button"), SerializeField]
		private Button _backButton;

		#endregion

		public override System.Collections.IEnumerator OnEnterScene()
		{
			_backButton.onClick.AddListener(
				() =>
				{
					SceneTransitionManager.GotoScene(SceneType.SampleTop);
				});

			yield break;
		}
	}
}
