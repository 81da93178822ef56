/*
 * Sets a Text's text and resizes its RectTransform width to the character count times a fixed
 * per-character size, keeping the height. width reports the current width plus a fixed extra, but
 * only when _widthRoot is assigned, and returns 0 otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

/* 1文字あたりの横幅を指定してそれに応じてtextの横幅の大きさとtextを変更する
 * 　文字タグとかの事は考慮しない
 */

[RequireComponent(typeof(Text))]
public class FitWidthText : MonoBehaviour
{
    [SerializeField]
    private float _perCharSize;

    [SerializeField]
    private float _staticSize;
#pragma warning disable 0414
    [SerializeField]
    private RectTransform _widthRoot;
#pragma warning restore 0414

    private Text _text;

    /// <summary>
    /// The Text is looked up on first use and then cached. RequireComponent guarantees that one
    /// exists on the same object.
    /// </summary>
    private Text text
    {
        get
        {
            if (_text == null)
                _text = GetComponent<Text>();
            return _text;
        }
    }

    public float width
    {
        get
        {
            if( _widthRoot != null )
            {
                return text.GetComponent<RectTransform>().sizeDelta.x + _staticSize;
            }
            return default(float);
        }
    }

    public void SetValue(string value)
    {
        text.text = value;
        var charSize = value.Length;
        var rectTransform = text.GetComponent<RectTransform>();
        var sizeDelta = rectTransform.sizeDelta;
        // For example, "abc" with _perCharSize 12 gives a width of 36. Markup such as <b> counts
        // toward the length.
        rectTransform.sizeDelta = new Vector2(charSize * _perCharSize, sizeDelta.y);
    }
}
