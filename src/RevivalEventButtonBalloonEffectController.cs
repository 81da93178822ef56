/*
 * Triggers the balloon animations on the revival event button through two Animator triggers. The
 * trigger names must match the Animator controller's parameters.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////
//  class RevivalEventButtonBalloonEffectController
//  class override : MonoBehaviour
//
//  description:
//  [
//      コントローラ
//  ]
////////////////////////////////////////////////////////////////
public class RevivalEventButtonBalloonEffectController : MonoBehaviour
{
	/***************************
	 * SerializeField
	 ***************************/
	[SerializeField]
	private Animator _animator			= null;		// Animator 

	/***************************
	 * Member Function
	 ***************************/
	//------------------------------
	//	TextFreeを再生する
	public void PlayTextFreeOpen()
	{
		// Calling this again before the Animator uses the trigger does not queue a second play.
		_animator.SetTrigger( "FreeOpenTrigger" );
	}

	//------------------------------
	//	Textを再生する
	public void PlayTextPlay()
	{
		// The same applies here: a trigger set twice before it is used plays once.
		_animator.SetTrigger( "PlayTrigger" );
	}
}
