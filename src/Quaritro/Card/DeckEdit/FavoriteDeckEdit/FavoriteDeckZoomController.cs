/*
 * Shows each card of a favorite deck at full size. Awake reads the deck from the scene parameter,
 * which the edit screen sends through its zoom button. OnEnterScene clones the CardObject template
 * once per card and loads each card's images in turn before making the next clone. It then hides
 * the template, sets the back button, and lets a double tap fade the header and navigation. Base
 * scene entry runs only after every image has loaded.
 */
namespace Quaritro.Card.DeckEdit.FavoriteDeckEdit
{
    using System.Collections;

    using DG.Tweening;

    using UnityEngine;
    using UnityEngine.UI;

    using Quaritro.Common;
    using RALDATOR;
    using RALDATOR.ResourceLoader;
    using RALDATOR.UI;
    using RALDATOR.UpperView;

    public class FavoriteDeckZoomController : SceneControllerBase
    {
        [SerializeField] private GameObject CardObject = null;

        [SerializeField] private DoubleTapButton DoubleTapButton = null;
        [SerializeField] private Image HeaderBackground = null;

        // Properties
        FavoriteDeckDto Dto;

        // State
        bool IsUiHide = false; // UI 表示状態フラグ

        // Common
        void Awake()
        {
            base.Awake();

            // 引数取得
            Dto = (FavoriteDeckDto) RALDATOR.UpperView.SceneTransitionManager.currentSceneParam;
        }

        // Lifecycle
        public override IEnumerator OnEnterScene()
        {
            yield return ResourceDownloader.StartDownloadAndWait(false, ResourceDownloader.LoadingResourceViewType.Default);

            // カード一覧作成
            foreach (var card in Dto.card_list)
            {
                // Clones share the template's parent, so they join the same layout; the template
                // is hidden after the loop.
                var clone = Instantiate(CardObject, CardObject.transform.parent);
                var cardImage = clone.GetComponent<CardImageController>();
                yield return cardImage.DownloadAllImage(card);
                cardImage.ShowStillImage();
            }

            CardObject.SetActive(false);

            // 戻るボタンに関する処理を追加
            NavigationController.Instance.SetBackButtonCallback(() =>
            {
                SceneTransitionManager.BackScene(TransitionType.BgChange);
            });

            // UI 表示トグルに関する処理を追加
            DoubleTapButton.onDoubleTap.AddListener(() =>
            {
                if (IsUiHide)
                {
                    NavigationController.Instance.Show();
                    // Raycasts on the enclosing canvas stay off during the 0.2-second fade and
                    // come back when it completes, so taps mid-fade are ignored.
                    this.GetComponentInParent<GraphicRaycaster>().enabled = false;
                    HeaderBackground.DOFade(1f, 0.2f).OnComplete(() => this.GetComponentInParent<GraphicRaycaster>().enabled = true);
                }
                else
                {
                    NavigationController.Instance.Hide();
                    this.GetComponentInParent<GraphicRaycaster>().enabled = false;
                    HeaderBackground.DOFade(0f, 0.2f).OnComplete(() => this.GetComponentInParent<GraphicRaycaster>().enabled = true);
                }

                // The flag flips after the fade starts, so the next double tap reverses this one.
                IsUiHide = !IsUiHide;
            });

            yield return base.OnEnterScene();

            Input.multiTouchEnabled = true;
        }
    }
}
