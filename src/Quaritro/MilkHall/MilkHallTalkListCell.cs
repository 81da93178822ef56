/*
 * Draws one talk-list row: the name, a got or lock icon by read flag, a white or gray tint, and,
 * for nonzero character ids, the character face icon. All of this is done synchronously, even
 * though the method is a coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace Quaritro.MilkHall
{
    public class MilkHallTalkListCell : ItemListerCell<CharaHakoniwaTalkData>
    {
        [SerializeField] private RawImage _faceIcon;
        [SerializeField] private Text _nameText;
        [SerializeField] private GameObject _getIcon;
        [SerializeField] private GameObject _lockIcon;
        [SerializeField] private GraphicColorTransition _grayTransition;
        [SerializeField] private GraphicColorTransition _whiteTransition;

        protected override IEnumerator DrawData(CharaHakoniwaTalkData data)
        {
            _nameText.text = data.name;
            _getIcon.SetActive(data.read_flag);
            _lockIcon.SetActive(!data.read_flag);

            // Read talks get the white transition applied at once, and unread ones get the gray.
            if (data.read_flag)
            {
                _whiteTransition.SetColorImmediate();
            }
            else
            {
                _grayTransition.SetColorImmediate();
            }

            // A character id of 0 skips the face icon and the added transition.
            if (data.m_chara_id != 0)
            {
                TextureLoader.CharaFaceIcon.Load(data.m_chara_id, _faceIcon);
                // A new GraphicColorTransition is added to the face icon on every draw of this
                // row, and it is applied at once only for unread talks.
                var coloredEvent = _faceIcon.gameObject.AddComponent<GraphicColorTransition>();

                if (!data.read_flag)
                {
                    coloredEvent.SetColorImmediate();
                }
            }
            yield break;
        }
    }
}
