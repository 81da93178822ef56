/*
 * Popup with three fixed comment slots filled from a character detail row; a slot whose intro
 * character id is zero or less is hidden. The slot at selectIndex_ opens its bubble. Tapping the
 * overlay or pressing the back key destroys the popup and then runs the close callback.
 */
using UnityEngine;
using UniRx;
using RALDATOR.UpperView;
using Quaritro.Model;
using Quaritro.Quest;
using RALDATOR.ResourceLoader;
using System;
using Quaritro;
using RALDATOR.UI;
using RALDATOR;
using UnityEngine.UI;

namespace Quaritro.CharaDetail
{
	public class CharaCommentPopup : PopupBase
	{
		[SerializeField]
		CharaCommentButtonController[] _commentButtons;

		[SerializeField]
		Button pbOverlay;

		public void Initialize(Quaritro.Model.MCharaDetail param_, int selectIndex_,Action closeCallback_)
		{
			if (param_.intro_chara_id_01 > 0){
				_commentButtons [0].Set (param_.intro_chara_id_01, param_.intro_comment_01);
			}else{
				_commentButtons [0].gameObject.SetActive (false);
			}
			if (param_.intro_chara_id_02 > 0){
				_commentButtons [1].Set (param_.intro_chara_id_02, param_.intro_comment_02);
			}else{
				_commentButtons [1].gameObject.SetActive (false);
			}
			if (param_.intro_chara_id_03 > 0){
				_commentButtons[2].Set(param_.intro_chara_id_03,param_.intro_comment_03);
			}else{
				_commentButtons [2].gameObject.SetActive (false);
			}

			// Setting IsOn here does not close other bubbles; only a tap does that.
			_commentButtons [selectIndex_].IsOn = true;

			pbOverlay.onClick.RemoveAllListeners ();
			pbOverlay.onClick.AddListener(() =>{
				UpperViewManager.HideAndDestroy(gameObject, null, true);
				closeCallback_();
			});
		}

		public override void OnClickBackKey()
		{
			base.OnClickBackKey();
			if (pbOverlay != null) {
				pbOverlay.onClick.Invoke ();
			}
		}
	}
}
