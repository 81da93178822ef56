/*
 * Runs the login bonus scene, which receives a HomeDto as its scene parameter. OnEnterScene
 * registers every image each bonus will need and waits for one download pass, then starts Execute,
 * which shows the bonuses one by one in list order. Each bonus panel is created from a prefab and
 * the coroutine polls every frame until the panel's tap callback reports true, then moves to the
 * next. After the last bonus the scene returns to Home with the same HomeDto.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

using RALDATOR.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;


namespace Quaritro.Home
{
    public class LoginBonusSceneController : SceneControllerBase
    {
        #region Field

        // ==================================================
        // Objects

        [Header("Objects")]
        [SerializeField]
        GameObject _parent;

        [SerializeField]
        GameObject _dailyBonusPrefab;

        [SerializeField]
        GameObject _eventBonusPrefab;

        DailyLoginBonusController _dailyLoginBonusController;

        EventLoginBonusController _eventLoginBonusController;
        #endregion


        #region Override
        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            var homeDto = (HomeDto)SceneTransitionManager.currentSceneParam;

            // Without a HomeDto or bonus list there is nothing to show, so the scene goes straight
            // back to Home with a black fade.
            if (homeDto == null || homeDto.login_bonus_list == null)
            {
                Debug.Log("Error : currentSceneParam is null.");
                SceneTransitionManager.GotoScene(SceneType.Home, homeDto, TransitionType.FadeBlack);
                yield break;
            }

            // All assets are registered before StartDownloadAndWait, so the later LoadOrDownload
            // calls in the panels find them already fetched.
            foreach (var data in homeDto.login_bonus_list)
            {
                if (data.item_list != null)
                {
                    foreach (var bonus in data.item_list)
                    {
                        // アイテムアイコン
                        TextureLoader.Item.RegisterDownloadInfo(bonus.give_id);
                    }
                }

                var getItem = data.get_item;
                // Same chara-over-card priority that LoginBonusControllerBase.InitializeChara uses
                // to pick the portrait.
                if (getItem.m_chara_id > 0)
                {
                    // キャラフル画像
                    TextureLoader.CharaFull.RegisterDownloadInfo(data.get_item.m_chara_id);
                }
                else if (getItem.m_card_id > 0)
                {
                    // カードフル画像
                    TextureLoader.CardFull.RegisterDownloadInfo(new CardFullLoadInfo(getItem.m_card_id, getItem.display_limit_break_flag, CardFullImageType.card));
                }

                // 背景
                TextureLoader.Default.RegisterDownloadInfo("/bg/body/" + data.image_file_name);

                // ヘッダー画像
                if (data.category_type == LoginBonusType.limited)
                {
                    // Only limited bonuses register a header, matching the event panel that loads
                    // this path.
                    TextureLoader.Default.RegisterDownloadInfo("login_bonus/header_login_bonus_" + data.m_login_bonus_id + ".png");
                }
            }

            yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);
            // Started as its own coroutine, so OnEnterScene finishes once the panels begin
            // showing.
            StartCoroutine(Execute(homeDto));
        }

        IEnumerator Execute(HomeDto homeDto_)
        {
            // Category types other than loop and limited match no case and are skipped.
            foreach (LoginBonus data in homeDto_.login_bonus_list)
            {
                switch (data.category_type)
                {
                    case LoginBonusType.loop:
                        // The daily panel stays until the next daily bonus replaces it or the
                        // scene changes.
                        CreateDailyBonus(data);
                        var isFinishedDaily = false;
                        // Only a true argument ends the wait; false keeps the loop polling.
                        _dailyLoginBonusController.SetTapScreenCallback(isYes => { if (isYes) isFinishedDaily = true; });
                        while (!isFinishedDaily)
                        {
                            yield return null;
                        }

                        break;
                    case LoginBonusType.limited:
                        // CreateEventBonus yields one frame after Initialize, so the layout group
                        // has a frame to place the cells before PlayEffect disables it.
                        yield return StartCoroutine(CreateEventBonus(data));

                        _eventLoginBonusController.PlayEffect();
                        var isFinishedEvent = false;
                        // Because the event's callback is static, this assignment replaces any
                        // handler left by a previous panel; the panel is destroyed before the loop
                        // moves on.
                        _eventLoginBonusController.SetTapScreenCallback(isYes => { if (isYes) { Destroy(_eventLoginBonusController.gameObject); isFinishedEvent = true; } });
                        while (!isFinishedEvent)
                        {
                            yield return null;
                        }

                        break;
                }
            }

            // Reached only after every bonus in the list has been tapped through.
            SceneTransitionManager.GotoScene(SceneType.Home, homeDto_, TransitionType.FadeWhite);
        }

        void CreateDailyBonus(LoginBonus data)
        {
            // An earlier daily panel is destroyed before a new one is created, so at most one
            // exists.
            if (_dailyLoginBonusController != null)
            {
                Destroy(_dailyLoginBonusController.gameObject);
                _dailyLoginBonusController = null;
            }

            var go = Instantiate(_dailyBonusPrefab, _parent.transform);
            _dailyLoginBonusController = go.GetComponent<DailyLoginBonusController>();
            _dailyLoginBonusController.Initialize(data);
        }

        IEnumerator CreateEventBonus(LoginBonus data)
        {
            // Same replacement rule as CreateDailyBonus, for event panels.
            if (_eventLoginBonusController != null)
            {
                Destroy(_eventLoginBonusController.gameObject);
                _eventLoginBonusController = null;
            }

            var tmp = Instantiate(_eventBonusPrefab, _parent.transform);
            _eventLoginBonusController = tmp.GetComponent<EventLoginBonusController>();

            _eventLoginBonusController.Initialize(data);
            yield return null;
        }

        #endregion
    }
}
