/*
 * Cycles the quest background groups found under this object. The last group in hierarchy order
 * counts as the front one. RotateBg moves it to the first sibling slot, so the next group becomes
 * last.
 */
using UnityEngine;
using System.Linq;

namespace Quaritro.Quest
{
	/// <summary>
	/// クエストプレイの背景のコントローラー
	/// </summary>
	public class QuestPlayBgController : MonoBehaviour
	{
		[SerializeField]
		private QuestPlayBgGroup _bgGroup01;
		[SerializeField]
		private QuestPlayBgGroup _bgGroup02;

		void Start()
		{

		}

		void Update()
		{

		}

		/// <summary>
		/// BGを回転させる
		/// </summary>
		public void RotateBg()
		{
			//子供の一番下を先頭へ移動させる
			var _lastObj = gameObject.GetComponentsInChildren<QuestPlayBgGroup>().Last();
            _lastObj.transform.SetAsFirstSibling();
		}

		/// <summary>
		/// 前面にある背景を取得
		/// </summary>
		/// <returns>The front bg.</returns>
		public QuestPlayBgGroup GetFrontBg()
		{
			return gameObject.GetComponentsInChildren<QuestPlayBgGroup>().Last();
		}
	}
}
