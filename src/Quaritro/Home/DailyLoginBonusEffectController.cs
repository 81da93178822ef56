using System.Collections;
using UnityEngine;

namespace Quaritro.Home
{
	/// <summary>
	/// デイリーログインボーナスのエフェクトを制御するクラス
	/// </summary>
	public class DailyLoginBonusEffectController : MonoBehaviour
	{
		#region SerializeField
		[Header("Effect")]
		[SerializeField] GameObject _rippleEffect;
		[SerializeField] GameObject _thumbEffect;
		#endregion

		#region Public property
		/// <summary>
		/// エフェクトの再生が終了した時かどうか
		/// </summary>
		/// <value><c>true</c> if this instance is ripple effect finished; otherwise, <c>false</c>.</value>
		public bool IsRippleEffectFinished {
			get {
				Animator animator = _rippleEffect.GetComponent<Animator> ();
				// With no Animator there is nothing to wait for, so it counts as finished.
				if (animator == null)
					return true;

				// normalizedTime reaches 1 at the end of the first loop of layer 0.
				return animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1;
			}
		}
		#endregion

		/// <summary>
		/// エフェクトの再生を開始する
		/// </summary>
		private void Awake ()
		{
			PlayEffect ();
		}

		/// <summary>
		/// エフェクトの再生を開始する
		/// </summary>
		public void PlayEffect ()
		{
			StartCoroutine (Play ());
		}

		/// <summary>
		/// エフェクトを順次再生する
		/// </summary>
		/// <returns>エフェクトの再生が終了するまでの時間</returns>
		private IEnumerator Play ()
		{
			_rippleEffect.gameObject.SetActive (true);
			// The thumb effect appears 0.3 s after the ripple.
			yield return new WaitForSeconds (0.3f);
			_thumbEffect.gameObject.SetActive (true);
		}
	}
}
