using System.Linq;
using Quaritro.Model;
using UnityEngine;

namespace Quaritro.Card
{
	public static class CardFullLayoutUtil
	{
		/// <summary>
		/// Reference face size; Adjust scales each card so its face matches this size.
		/// </summary>
		private const float STANDARD_FACE_SIZE = 236f;

		public enum FaceScaleType
		{
			Default,
			Adjust,			// 顔のサイズを揃える
		}

		public enum LayoutType
		{
			Face,
			Body,
			Whole,
		}

		/// <summary>
		/// カード全体をベースに、child をカード３D オブジェクト上で自然な位置に配置する
		/// </summary>
		/// <param name="target">This transform that you should set as a child of</param>
		/// <param name="layoutType">LayoutType that defines base the face, the body or whole</param>
		public static void SetLayoutUIRoot(
			int m_card_id,
			bool displaylimitBreakFlag,
			Transform target,
			LayoutType layoutType = LayoutType.Face,
			FaceScaleType faceScaleType = FaceScaleType.Default
		)
		{
			// get the layout data
			var layout = MasterDataRepository.cardLayout.Find(m_card_id).ToList().Find(l => l.limit_break_flag == displaylimitBreakFlag);
			// Layout data is looked up by card id and limit-break flag; with no match the target
			// is left unchanged.
			if (layout == null) {	// 想定外だがデータがなければ何もしない
				return;
			}

			var scaleFactor = 1f;

			// scale normalize
			if (faceScaleType == FaceScaleType.Adjust && layout.face_size != 0) {
				// e.g. face_size 118 gives a factor of 2, so the target is scaled to twice its
				// size.
				scaleFactor = STANDARD_FACE_SIZE / (layout == null ? STANDARD_FACE_SIZE : layout.face_size);
				target.localScale *= scaleFactor;
			}
			// position normalize
			target.localPosition -= GetDiffPosition(layout, layoutType) * scaleFactor;
		}

		/// <summary>
		/// カード全体をベースに、child をカード２D オブジェクト上で自然な位置に配置する
		/// </summary>
		/// <param name="target">This transform that you should set as a child of</param>
		/// <param name="layoutType">LayoutType that defines base the face, the body or whole</param>
		public static void SetLayout2DRoot(
			int m_card_id,
			bool displaylimitBreakFlag,
			Transform target,
			LayoutType layoutType = LayoutType.Face,
			FaceScaleType faceScaleType = FaceScaleType.Default
		)
		{
			// get the layout data
			var layout = MasterDataRepository.cardLayout.Find(m_card_id).FirstOrDefault(l => l.limit_break_flag == displaylimitBreakFlag);
			if (layout == null) {	// 想定外だがデータがなければ何もしない
				return;
			}

			var scaleFactor = 1f;

			// scale normalize
			if (faceScaleType == FaceScaleType.Adjust && layout.face_size != 0) {
				scaleFactor = STANDARD_FACE_SIZE / (layout == null ? STANDARD_FACE_SIZE : layout.face_size);
				target.localScale *= scaleFactor;
			}
			// position normalize
			target.localPosition -= GetDiffPosition(layout, layoutType) / 100f * scaleFactor;
		}

		private static Vector3 GetDiffPosition(MCardLayout data, LayoutType layoutType)
		{
			var result = Vector3.zero;
			if (data != null) {
				switch (layoutType) {
				case LayoutType.Face:
					result = new Vector3(data.face_pos_x, data.face_pos_y);
					break;
				case LayoutType.Body:
					result = new Vector3(data.body_pos_x, data.body_pos_y);
					break;
				case LayoutType.Whole:
					// Whole uses the midpoint between the face and body positions.
					var center = (new Vector3(data.face_pos_x, data.face_pos_y) + new Vector3(data.body_pos_x, data.body_pos_y)) / 2f;
					result = center;
					break;
				default:
					break;
				}
			}
			return result;
		}
	}
}
