/*
 * Drives one dress-up tab. Active swaps the active and inactive buttons and fades the content in
 * or out. AddListener hooks a callback to both buttons.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quaritro.CharaDressUp
{
    /// <summary>
    /// キャラ着替えページのタブ
    /// </summary>
    public class CharaDressUpTab : MonoBehaviour
    {
        [SerializeField]
        private Button tabActiveButton;
        
        [SerializeField]
        private Button tabButton;
        
        [SerializeField]
        private CanvasGroup content;

        private const float FadeTime = 0.3f;
        
        private bool _active;
        
        public bool Active
        {
            get => _active;
            set
            {
                _active = value;

                tabActiveButton.gameObject.SetActive(_active);
                tabButton.gameObject.SetActive(!_active);

                if (_active)
                {
                    // Content is shown before it fades in so the fade is visible. When
                    // deactivating, it stays shown until the fade ends.
                    content.gameObject.SetActive(_active);
                }

                float alpha = _active ? 1f : 0f;
                content.DOFade(alpha, FadeTime).OnComplete(() =>
                                                           {
                                                               // This checks _active when the fade ends, so a tab
                                                               // turned back on during the 0.3 s fade-out is not
                                                               // hidden.
                                                               if (!_active)
                                                               {
                                                                   content.gameObject.SetActive(_active);
                                                               }
                                                           });
            }
        }

        public void AddListener(UnityAction callback)
        {
            // Both buttons get the callback, so a tap works in either state.
            tabActiveButton.onClick.AddListener(callback);
            tabButton.onClick.AddListener(callback);
        }
    }
}
