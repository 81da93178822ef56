/*
 * Shows one character's thumbnail next to a speech bubble. When tapped, it opens its own bubble
 * and closes the bubble of every other such controller under its grandparent, so one bubble is
 * shown at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using RALDATOR.ResourceLoader;

public class CharaCommentButtonController : MonoBehaviour, IPointerClickHandler
{
	[SerializeField]
	GameObject	goFukidashi;

	[SerializeField]
	Text	lbFukidashi;

	[SerializeField]
	RawImage	imgFace;

	bool _isOn;
	public bool IsOn
	{
		get	{return _isOn;}
		// Setting the flag also shows or hides the bubble object.
		set
		{
			_isOn = value;
			goFukidashi.SetActive(_isOn);
		}
	}

	public void Set( int mCharaId, string message )
	{
		TextureLoader.CharaThumb.LoadOrDownload(new CharaLoadInfo(mCharaId, CharaImageType.thumb_square), texture => {
			imgFace.texture = texture;
		});
		lbFukidashi.text = message;
	}

	#region	UnityEvent

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		this.IsOn = true;
		if( (this.IsOn) )
		{
			foreach(CharaCommentButtonController ctrl in this.transform.parent.parent.GetComponentsInChildren<CharaCommentButtonController>() )
			{
				if( ctrl != this )
				{
					ctrl.IsOn = false;
				}
			}

			this.IsOn = this.IsOn;
		}
	}
	#endregion
}
