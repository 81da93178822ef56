/*
 * Shows messages one after another in a masked text. Each message slides in from the mask's right
 * edge, pauses, then scrolls left by its own width at a fixed speed before the next one appears.
 * SetText stops any running coroutine and tween and restarts from the first message. A single
 * message that fits within the mask stays still after sliding in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace RALDATOR.UI
{
	public class SlideTickerText : MonoBehaviour
	{
		#region factor
		[SerializeField]
		private RectMask2D _mask;
		[SerializeField]
		private Text _text;

		[SerializeField]
		private float _slideInDuration = 0.3f;
		[SerializeField]
		private Ease _slideInEase = Ease.OutQuad;

		[SerializeField]
		private float _moveDelay = 2f;
		[SerializeField]
		private float _scrollSpeed = 100f;

		[SerializeField]
		private float _nextMessageInterval = 0.5f;
		#endregion

		#region member
		private string[] _messages;
		private int _showingIndex;
		private Coroutine _playingCoroutine;
		private DG.Tweening.Tweener _playingTween;
		#endregion

		#region public method
		public void SetText(params string[] messages)
		{
			if (_playingCoroutine != null)
				StopCoroutine(_playingCoroutine);
			if (_playingTween != null)
				_playingTween.Kill();

			// Null or empty input becomes one empty string, so Play always has a message to index.
			if (messages == null || messages.Length == 0)
				messages = new string[]{ string.Empty };

			_messages = messages;
			_showingIndex = 0;
			_text.rectTransform.anchoredPosition = new Vector2(_mask.rectTransform.rect.width, 0);
			_playingTween = null;
			_playingCoroutine = StartCoroutine(Play());
		}
		#endregion

		#region private method
		private IEnumerator Play()
		{
			while (true)
			{
				_text.text = _messages[_showingIndex];

				if (_slideInDuration > 0)
				{
					// Each message restarts from the mask's right edge, because the one before it
					// ended scrolled off to the left.
					_text.rectTransform.anchoredPosition = new Vector2(_mask.rectTransform.rect.width, 0);
					_playingTween = _text.rectTransform.DOAnchorPosX(0, _slideInDuration).SetEase(_slideInEase);
					yield return new WaitForSeconds(_slideInDuration);
				}
				else
					_text.rectTransform.anchoredPosition = Vector2.zero;

				if (_moveDelay > 0)
					yield return new WaitForSeconds(_moveDelay);

				var textWidth = _text.rectTransform.rect.width;
				if (_messages.Length == 1)
				{
					if (textWidth <= _mask.rectTransform.rect.width)
						yield break;
				}

				// Duration is width divided by speed, so text 400 wide at 100 per second scrolls
				// for 4 s. The wait uses this same time rather than waiting for the tween to
				// finish.
				var scrollDuration = textWidth / _scrollSpeed;
				_playingTween = _text.rectTransform.DOAnchorPosX(-1 * textWidth, scrollDuration).SetEase(Ease.Linear);
				yield return new WaitForSeconds(scrollDuration);

				if (_nextMessageInterval > 0)
					yield return new WaitForSeconds(_nextMessageInterval);

				_showingIndex = MathEx.UnsignedMod(_showingIndex + 1, _messages.Length);
			}
		}
		#endregion
	}
}
