/*
 * Sets up the deck menu scene. After the base scene entry finishes, it points the navigation back
 * button at the character menu and wires the quest, battle and favorite deck buttons so that each
 * opens its own deck edit scene.
 */
using System.Collections;
using RALDATOR;
using Quaritro.Common;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Quaritro.Card;

namespace Quaritro.Card.DeckMenu
{
    public class DeckMenuController : SceneControllerBase
    {
        [SerializeField, Header("Button")]
        private Button QuestDeckEditButton;
        [SerializeField]
        private Button BattleDeckEditButton;
        [SerializeField]
        private Button FavoriteDeckEditButton;
        

        public override IEnumerator OnEnterScene()
        {
            // Runs the base entry to completion first, so the navigation callback and button
            // listeners are only attached once the shared scene setup is done.
            yield return base.OnEnterScene();
            NavigationController.Instance.SetBackButtonCallback(() => SceneTransitionManager.GotoScene(SceneType.CharaMenu));
            QuestDeckEditButton.onClick.AddListener(() => SceneTransitionManager.GotoScene(SceneType.QuestDeckEdit));
            BattleDeckEditButton.onClick.AddListener(() => SceneTransitionManager.GotoScene(SceneType.BattleDeckEdit));
            FavoriteDeckEditButton.onClick.AddListener(() => SceneTransitionManager.GotoScene(SceneType.FavoriteDeckEdit));
        }
    }
}
