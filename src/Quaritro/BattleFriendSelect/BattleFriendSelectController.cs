/*
 * Runs the cooperator selection screen that sits between stage choice and deck selection. On entry
 * it makes sure the selected battle knows its area, looking it up in the event area list when it
 * is missing. It then plays music and loads the cooperator list with thumbnails. Only after a
 * successful load does it wire the refresh button, the back callback and the first-battle guide.
 * Picking a cell calls SelectCooperator through the static Main, which stores the chosen uid in
 * the scene parameter and moves on to deck selection. The scene parameter and the last fetched DTO
 * are shared by every step, so OnEnterScene must run first.
 */
using Quaritro.Battle;
using Quaritro.Card;
using Quaritro.Common;
using Quaritro.FriendList;
using Quaritro.Guide;
using Quaritro.Quest;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.BattleFriendSelect
{
    public class BattleFriendSelectController : SceneControllerBase
    {
        /// <summary>
        /// Assigned at the start of OnEnterScene; list cells reach the controller through it to
        /// report the chosen cooperator.
        /// </summary>
        public static BattleFriendSelectController Main { get; private set; }

        [Header("UI"), SerializeField] private Button _refreshListButton;
        [SerializeField] private GraphicColorTransition _refreshListButtonColor;
        [SerializeField] private CooperatorLister cooperatorLister;

        private BattleDeckSelectSceneParam _sceneParam;
        /// <summary>
        /// Replaced on every list call, even a failed one, so it can be null afterwards; the guide
        /// checks it before starting.
        /// </summary>
        private BattleCooperatorListDto _dto;

        public override IEnumerator OnEnterScene()
        {
            Main = this;
            yield return base.OnEnterScene();

            // バトル画面ではなくデバッグ用にここから起動した場合に備える
            _sceneParam = (BattleDeckSelectSceneParam)SceneTransitionManager.currentSceneParam;
            if (_sceneParam == null)
            {
                SceneTransitionManager.GotoScene(SceneType.Home);
                yield break;
            }
            {
                // The nested coroutine is stepped by hand so that its waits are forwarded to Unity
                // and its last yielded value can still be read from Current afterwards.
                var coroutine = this.CoGetBattlePlaceAndUAreaStageIfNull();
                while (coroutine.MoveNext()) yield return coroutine.Current;
                try
                {
                    // Only an explicit false (battle not found among event stages) shows the
                    // expired alert; a null Current continues. If the last value is not a bool,
                    // the cast throws and the catch below sends the player to the top scene.
                    if (coroutine.Current != null && ((bool)coroutine.Current) == false)
                    {
                        AlertManager.ShowConfirmAlert(ExternalTextController.Instance.GetText("confirm_popup_title"), ExternalTextController.Instance.GetText("products_expired_error_message"), () => SceneTransitionManager.GotoScene(SceneType.Top), UpperViewLayer.Alert);
                        yield break;
                    }
                }
                catch (System.InvalidCastException e)
                {
                    Debug.LogError(e.Message + "@" + e.StackTrace);
                    SceneTransitionManager.GotoScene(SceneType.Top);
                    yield break;
                }
            }

            Debug.Log($"_sceneParam.selectStage.area.MArea.m_fes_id = {_sceneParam.selectStage.area.MArea.m_fes_id}");
            // The music track depends on whether the selected stage is a fes battle.
            SoundManager.BGM.Play(_sceneParam.selectStage.IsFesBattle ? "bgm18" : "bgm08");

            // 協力者取得・表示
            bool apiSuccess = false;
            // apiSuccess becomes true only when callApiAndRefresh reaches its end; on any failure
            // the scene stays up with no refresh action, back callback or guide.
            yield return callApiAndRefresh(() => apiSuccess = true);
            if (!apiSuccess)
                yield break;

            // リフレッシュボタンアクション登録
            _refreshListButton.onClick.AddSingleListener(() => StartCoroutine(clickRefreshButtonAction()));

            // 戻るボタン登録 for リザルト画面から戻ってきた時
            if (SceneTransitionManager.prevScene == SceneType.BattleResult)
            {
                // The callback fetches the area list again before leaving; see BackStageSelect.
                NavigationController.Instance.SetBackButtonCallback(this.BackStageSelect);
            }

            // Started as its own coroutine so that OnEnterScene can finish while the guide waits
            // for the player's tap.
            StartCoroutine(CoShowBattleGuideIfNeeded());
        }

        /// <summary>
        /// Greys out and disables the refresh button for the call, then for a further two seconds,
        /// whether or not the call succeeded.
        /// </summary>
        private IEnumerator clickRefreshButtonAction()
        {
            _refreshListButtonColor.SetColorImmediate(Color.gray);
            _refreshListButton.interactable = false;
            yield return callApiAndRefresh();
            yield return new WaitForSeconds(2);
            _refreshListButtonColor.SetColorImmediate(Color.white);
            _refreshListButton.interactable = true;
        }

        /// <summary>
        /// Fetches the cooperators for the selected battle, downloads their thumbnails and then
        /// fills the list. onSuccessCallback runs only after all of these steps are done.
        /// </summary>
        private IEnumerator callApiAndRefresh(UnityAction onSuccessCallback = null)
        {
            bool succeeded = false;
            yield return new BattleCooperatorListApi(_sceneParam.selectStage.m_battle_id).ConnectAndWait<BattleCooperatorListDto>((suc, dto) =>
            {
                succeeded = suc;
                this._dto = dto;
            });
            // On failure the list keeps its previous items, and the callback is not invoked.
            if (!succeeded || this._dto == null)
                yield break;

            // カードサムネイルの準備
            _dto.cooperator.ForEach(info => TextureLoader.CardThumb.RegisterDownloadInfo(new CardLoadInfo(info.card.m_card_id, info.card.display_limit_break_flag, CardImageType.thumb_square), ResourceDownloader.QueueType.Default));
            // The thumbnails are downloaded before the list is built, so cells can draw their card
            // images straight away.
            yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);

            // 協力者リストを生成
            _dto.cooperator.ForEach(c => c.MBattle = _sceneParam.selectStage.MBattle); //取り急ぎ（プレビューに使用する予定はないため）
            // The first cooperator is flagged so the guide can find its cell through
            // CooperatorListerCell.IsFirstCell.
            if (_dto.cooperator.Count > 0)
                _dto.cooperator[0].IsFirstCooperator = true;
            // Set before SetItemList because the lister copies enemyColor into each cell as that
            // cell is created.
            cooperatorLister.enemyColor = _dto.enemy.color;
            cooperatorLister.SetItemList(_dto.cooperator);
            onSuccessCallback?.Invoke();
        }


        public override IEnumerator OnExitScene()
        {
            // チュートリアル中だったら終了
            if (TutorialManager.isRunning)
            {
                yield return TutorialManager.EndTutorialAndWait();
                TutorialManager.DestroyAll();
            }
        }


        // リストセルの中身にボタンを配置できないので
        public void SelectCooperator(int dlap_uid)
        {
            // The same parameter object goes back to deck select, so the stage and the other post
            // values carry over with the new cooperator id.
            _sceneParam.postParam.cooperator_id = dlap_uid;
            SceneTransitionManager.GotoScene(SceneType.BattleDeckSelect, _sceneParam, TransitionType.BgChange);
        }


        // UAreaStageがnullであれば、API経由で取得する
        private IEnumerator CoGetBattlePlaceAndUAreaStageIfNull()
        {
            // Returns without yielding anything when the area is already known, so the caller's
            // Current check sees null and continues.
            if (_sceneParam.selectStage.area != null)
                yield break;

            var mBattleId = _sceneParam.selectStage.m_battle_id;

            {
                bool success = false;
                AreaListDto areaListDto = null;
                yield return new AreaListApi().ConnectAndWait<AreaListDto>((suc, dto) =>
                {
                    success = suc;
                    areaListDto = dto;
                });
                // The area list call failed; no bool is yielded here.
                if (!success || areaListDto == null)
                    yield break;

                BattlePlace battle = null;
                UAreaStage stage = null;
                var allEventStages = areaListDto.area.events;
                // Event stages are scanned in order, and the first stage whose battle list holds
                // the id wins.
                foreach (var s in allEventStages)
                {
                    if (s.battle_list == null || s.battle_list.Count == 0)
                        continue;
                    battle = s.battle_list.FirstOrDefault(b => b.m_battle_id == mBattleId);
                    if (battle != null)
                    {
                        stage = s;
                        break;
                    }
                }
                if (battle == null)
                {
                    // A final false tells the caller that the battle is no longer among the event
                    // stages.
                    yield return false;
                    yield break;
                }
                // Links the found battle back to its stage, so later code such as the fes check,
                // music choice and BackStageSelect can read the area.
                battle.area = stage; // UAreaStageへアクセスするための情報
                _sceneParam.selectStage = battle;
                yield return true;
            }
        }


        private IEnumerator CoShowBattleGuideIfNeeded()
        {
            Debug.LogWarning("政府要請ガイド");
            // ガイド番号にあわせて特殊ガイドを表示する
            Debug.LogWarning("現ガイド番号: " + SingletonBehaviour<ContentsDataManager>.Instance.UserData.GetGuideStep(Quaritro.Guide.GuideType.FirstQuestAndBattle));
            // Continues only while the first quest and battle guide is exactly at its Start step.
            if (SingletonBehaviour<ContentsDataManager>.Instance.UserData.GetGuideStep(Quaritro.Guide.GuideType.FirstQuestAndBattle) != (int)GuideStep.Start) yield break;

            // Needs at least one cooperator, because the guide points at the flagged first cell.
            if (_dto == null || _dto.cooperator == null || _dto.cooperator.Count == 0) yield break;
            TutorialManager.StartTutorial(); //チュートリアル開始
            TutorialManager.ShowOverlay(); //オーバーレイを表示する
            yield return new WaitForSeconds(0.5f);

            // 打つ英雄を説明
            CooperatorListerCell firstCell = FindObjectsOfType<CooperatorListerCell>().First(c => c.IsFirstCell);
            // Stops the thumbnail's long tap from opening card detail while the guide is shown.
            firstCell.FobbitOpenCardDetail(); // 拡張ボタンだけ一時的に動作を抑止
            Vector2 pos = firstCell.transform.GetRelativePositionFromCanvas();
            Vector2 targetSize = firstCell.GetComponent<RectTransform>().sizeDelta;
            // The focus is the cell size padded by 192 wide and 48 tall. For example, a 900×240
            // cell gets a 1092×288 focus, centred 120 below pos.
            Vector2 focusSize = new Vector2(targetSize.x + 192, targetSize.y + 48);
            TutorialManager.ShowFocus(new Vector2(pos.x, (pos.y - targetSize.y * 0.5f)), focusSize, TutorialFocusShape.Rectangle, false);
            TutorialManager.ShowArrow(new Vector2(pos.x + 10, pos.y - 96), TutorialArrowDirection.Up);
            TutorialManager.LiftUpObject(firstCell.gameObject, false, true);
            // Blocks until the lifted cell's Button is clicked once, then removes the lift, arrow,
            // focus and overlay.
            yield return firstCell.GetComponent<Button>().OnClickAsObservable().First().ToYieldInstruction();
            TutorialManager.LiftDownAllObject();
            TutorialManager.HideArrow();
            TutorialManager.HideFocusAndOverlay(false);
        }

        /// <summary>
        /// Looks up a fresh UAreaStage for the current stage's area by category, difficulty and
        /// area id. A failed call does nothing and the player stays on this screen.
        /// </summary>
        private void BackStageSelect()
        {
            var _area = _sceneParam.selectStage.area;
            new AreaListApi().Connect<AreaListDto>((suc, dto) =>
            {
                if (!suc) return;
                // The difficulty is parsed from the name of the stage_type value, so that name
                // must exist in AreaDifficulty.
                var area = dto.FindUAreaStage(_area.MArea.area_category, EnumUtil.Parse<AreaDifficulty>(_area.MAreaStage.stage_type.ToString()), _area.m_area_id);
                // The found stage's BattlePlace is marked with select_flag before it is passed to
                // the quest stage select scene.
                area.BattlePlace.select_flag = true;
                SceneTransitionManager.GotoScene(SceneType.QuestStageSelect, area, TransitionType.BgChange);
            });
        }
    }
}
