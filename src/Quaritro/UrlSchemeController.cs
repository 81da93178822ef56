/*
 * Parses a query-style message into key/value pairs and acts on its LinkType value. It can show an
 * alert, open the external browser, open the in-app web view popup, open an exchange shop popup,
 * or move to a scene with parameters built from the other keys. The caller's callback receives the
 * parsed LinkType only for the shop and scene kinds: for the shop it runs in the popup's
 * completion action, for scenes before the transition starts. A message with no LinkType key, or
 * with a value none of the cases match, does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Quaritro.Quest;
using Quaritro.Battle;
using Quaritro.Story.Main;
using Quaritro.Story.Card;
using Quaritro.Story.Events;
using Quaritro.Story.Roman;
using Quaritro.Story.Campaign;
using Quaritro.RevivalList;
using Quaritro.CharaDetail;
using Quaritro.EventTop;
using Quaritro.Card.Gacha;
using Quaritro.Shop;
using Quaritro.MissionList;
using Quaritro.Model;
using RALDATOR.UpperView;

namespace Quaritro
{
    /// <summary>WebView内から呼び出されるUrlSchemeのコントローラー
    /// </summary>
    public class UrlSchemeController : MonoBehaviour
    {
        /// <summary>
        /// Member names must match the LinkType strings in messages, because EnumUtil.Parse turns
        /// the matched case label back into this enum for the callback.
        /// </summary>
        public enum LinkType
        {
            /// <summary>遷移しないリンク
            /// </summary>
            fesNotPlayable,
            /// <summary>ブラウザに遷移するリンク
            /// </summary>
            browser,
            /// <summary>Webviewを開くリンク
            /// </summary>
            webview,
            /// <summary>ショップの交換ポップアップを開くリンク
            /// </summary>
            shopExchangePopup,
            /// <summary>シーン遷移するリンク
            /// </summary>
            scene,
        }

        /// <summary>
        /// UrlSchemeの起動
        /// </summary>
        /// <param name="message"></param>
        public static void ActionUrlScheme(string message, System.Action<LinkType> callback = null)
        {
            Dictionary<string, object> msg_obj = new Dictionary<string, object>();
            // Each part keeps only the text between its first and second '='. A url value that
            // itself contains '=' or '&' is therefore cut short in this dictionary, and the url is
            // taken separately from the raw message below.
            string[] url_param = message.Split('&');
            foreach (string sparam in url_param)
            {
                string[] param = sparam.Split('=');

                if (param.Length > 1)
                {
                    // Dictionary.Add throws ArgumentException if a key appears twice in the
                    // message.
                    msg_obj.Add(param[0], param[1]);
                }
            }

            // The greedy pattern drops everything up to the last "&url=", so url is the rest of
            // the message, including any parameters that follow it. For example,
            // "LinkType=webview&url=/page&title='News'" leaves "/page&title='News'". Without
            // "&url=", the whole message is left.
            string url = Regex.Replace(message, @"^.*&url=", string.Empty);

            if (msg_obj != null)
            {
                if (msg_obj.ContainsKey("LinkType"))
                {
                    string linkTpe = msg_obj["LinkType"].ToString();

                    switch (linkTpe)
                    {
                        // FES遷移不可能リンク
                        case "fesNotPlayable":
                            {
                                AlertManager.ShowAlert(
                                    SingletonBehaviour<ExternalTextController>.Instance.GetText("fes_beginner_missions_complete_required_confirm_title"),
                                    SingletonBehaviour<ExternalTextController>.Instance.GetText("fes_beginner_missions_complete_required_confirm_body"),
                                    new[] 
                                    {
                                        new AlertPopup.ButtonSettings(SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_close"), AlertPopup.ButtonType.Negative, null, true),
                                        new AlertPopup.ButtonSettings(
                                            SingletonBehaviour<ExternalTextController>.Instance.GetText("fes_beginner_missions_complete_required_confirm_button"),
                                            AlertPopup.ButtonType.Positive,
                                            () =>
                                            {
                                                SceneTransitionManager.GotoScene(
                                                    SceneType.MissionList,
                                                    new MissionListSceneController.MissionListSceneParam(1),
                                                    TransitionType.BgChange);
                                            },
                                            false),
                                    },
                                    UpperViewLayer.Alert,
                                    AlertManager.SizeType.Small);
                                break;
                            }
                        // ブラウザ起動
                        case "browser":
                            {
                                // A browser link with an empty url sends an error report and
                                // returns without calling the callback.
                                if (string.IsNullOrEmpty(url))
                                {
                                    ErrorReportApi.SendClientErrorReport("url is empty, so could not open browser.");
                                    return;
                                }
                                Application.OpenURL(url);
                                break;
                            }
                        case "webview":
                            {
                                // Strips the trailing title parameter, turning
                                // "/page&title='News'" into "/page".
                                url = Regex.Replace(url, "&title=.*$", string.Empty);
                                if (string.IsNullOrEmpty(url))
                                {
                                    ErrorReportApi.SendClientErrorReport("url is empty, so could not open webview.");
                                    return;
                                }
                                // Single quotes around the title are trimmed, so 'News' becomes
                                // News. The url is percent-decoded before the popup opens.
                                var title = msg_obj.ContainsKey("title") ? msg_obj["title"].ToString().Trim('\'') : null;
                                // ウェブビュー起動
                                WebviewPopupManager.Show(System.Uri.UnescapeDataString(url), title: title);
                                break;
                            }
                        // 交換ショップ購入ポップアップ起動
                        case "shopExchangePopup":
                            // Without an id key, nothing opens and the callback is never called.
                            if (msg_obj.ContainsKey("id"))
                            {
                                // Convert.ToInt32 throws FormatException if the id is not an
                                // integer string.
                                var param = new PopupBody()
                                {
                                    popup_type = PopupBody.PopupType.exchangeShop,
                                    content_id = Convert.ToInt32(msg_obj["id"])
                                };
                                CommonPopupManager.Show(param, () => 
                                {
                                    if (callback != null)
                                    {
                                        var linkType = (EnumUtil.Parse<LinkType>(linkTpe));
                                        callback(linkType);
                                    }
                                });
                            }
                            break;
                        // シーン遷移
                        case "scene":
                            // Without a name key, no transition happens and the callback is not
                            // called.
                            if (msg_obj.ContainsKey("name"))
                            {
                                // The callback runs before the transition; for example, the web
                                // view popup destroys itself when it sees the scene link type.
                                if (callback != null)
                                {
                                    var linkType = (EnumUtil.Parse<LinkType>(linkTpe));
                                    callback(linkType);
                                }

                                var sceneName = msg_obj["name"].ToString();
                                object param = null;
                                // The name must parse as a SceneType, which decides the branch
                                // below.
                                var sceneType = EnumUtil.Parse<SceneType>(sceneName);

                                // Scene-specific parameters are built only when an id is present;
                                // otherwise param stays null, and QuestAreaSelect is handled
                                // separately.
                                if (msg_obj.ContainsKey("id"))
                                {
                                    switch (sceneType)
                                    {
                                        case SceneType.GachaTop:
                                            // series_id is optional and defaults to 0.
                                            int gachaSeriesId = 0;

                                            if (msg_obj.ContainsKey("series_id"))
                                            {
                                                gachaSeriesId = Convert.ToInt32(msg_obj["series_id"]);
                                            }

                                            // The id is parsed as a GachaSeries by name.
                                            param = new GachaTopSceneParam()
                                            {
                                                gachaSeries = EnumUtil.Parse<GachaSeries>(msg_obj["id"].ToString()),
                                                gachaSeriesId = gachaSeriesId,
                                            };

                                            break;
                                        case SceneType.ShopList:
                                            param = new ShopListSceneParams(EnumUtil.Parse<ShopDisplayType>(msg_obj["id"].ToString()));
                                            break;
                                        case SceneType.EventTop:
                                        case SceneType.TowerEventTop:
                                            // Event tops go through the transition service and
                                            // return, so GotoScene below is skipped.
                                            var service = new Quaritro.Common.SceneTransitionService();
                                            service.GoToEventTop(Convert.ToInt32(msg_obj["id"]), false, TransitionType.BgChange);
                                            return;
                                        case SceneType.EventOverview:
                                            param = new EventOverviewSceneController.SceneParam()
                                            {
                                                MFesId = Convert.ToInt32(msg_obj["id"])
                                            };
                                            break;
                                        case SceneType.MissionList:
                                            param = new MissionListSceneController.MissionListSceneParam(Convert.ToInt32(msg_obj["id"]));
                                            break;
                                        case SceneType.StorySelect:
                                            // The id is read as a story part category number; each
                                            // category reads its own keys, and any category not
                                            // listed leaves param null.
                                            switch ((Quaritro.Story.StoryPartCategory)Convert.ToInt32(msg_obj["id"]))
                                            {
                                                case Quaritro.Story.StoryPartCategory.main:
                                                    param = new Quaritro.Story.Main.StorySelectParam(
                                                        series: Convert.ToInt32(msg_obj["series_id"]),
                                                        stage: Convert.ToInt32(msg_obj["stage_id"]),
                                                        route: Convert.ToInt32(msg_obj["route_id"])
                                                    );
                                                    break;
                                                case Quaritro.Story.StoryPartCategory.sub:
                                                    param = new Quaritro.Story.Roman.StorySelectParam(
                                                        charaId: Convert.ToInt32(msg_obj["chara_id"])
                                                    );
                                                    break;
                                                case Quaritro.Story.StoryPartCategory.other:
                                                    // A category value of 0 selects Card; any other
                                                    // value selects Quest.
                                                    param = new Quaritro.Story.Card.StorySelectParam(
                                                        charaId: Convert.ToInt32(msg_obj["chara_id"]),
                                                        category: (StoryOtherCategory)(Convert.ToInt32(msg_obj["category"]) == 0 ? StoryOtherCategory.Card : StoryOtherCategory.Quest)
                                                    );
                                                    break;
                                                case Quaritro.Story.StoryPartCategory.events:
                                                    param = new Quaritro.Story.Events.StorySelectParam(
                                                        subRoute: Convert.ToInt32(msg_obj["route_id"])
                                                    );
                                                    break;
                                                case Quaritro.Story.StoryPartCategory.campaign:
                                                    param = new Quaritro.Story.Campaign.StoryCampaignSelectParam(
                                                        charaId: Convert.ToInt32(msg_obj["chara_id"])
                                                    );
                                                    break;
                                            }
                                            break;
                                        case SceneType.CharaDetail:
                                            param = new CharaDetailSceneParams(Convert.ToInt32(msg_obj["id"]));
                                            break;
                                        case SceneType.TowerEventBattleDeckSelect:
                                            {
                                                var BattleId = Convert.ToInt32(msg_obj["id"]);
                                                // Resolves battle to area stage to area through
                                                // master data, so that only the area id is needed in
                                                // the parameter.
                                                var mBattle = MasterDataRepository.battle.FindAll().FirstOrDefault(battle => battle.m_battle_id == BattleId);
                                                var mStage = MasterDataRepository.areaStage.FindAll().FirstOrDefault(stage => stage.m_area_stage_id == mBattle.m_area_stage_id);
                                                var mArea = MasterDataRepository.area.FindAll().FirstOrDefault(area => area.m_area_id == mStage.m_area_id);
                                                param = new BattleDeckSelectSceneParam()
                                                {
                                                    selectStage = new BattlePlace()
                                                    {
                                                        m_battle_id = BattleId,
                                                        IsFesBattle = true,
                                                        area = new UAreaStage()
                                                        {
                                                            m_area_id = mArea.m_area_id
                                                        }
                                                    },
                                                    postParam = new BattleInfoPostParameter()
                                                    {
                                                        m_battle_id = BattleId
                                                    }
                                                };
                                                break;
                                            }
                                        case SceneType.RevivalList:
                                            // The id is used as the display year, and 0 is passed
                                            // to the constructor.
                                            param = new RevivalListController.SceneParam(0) { displayYear = Convert.ToInt32(msg_obj["id"]) };
                                            break;
                                        case SceneType.QuestAreaSelect:
                                            // With an id, the quest starts for that area category
                                            // and the method returns before the generic quest
                                            // start below.
                                            var areaCategory = EnumUtil.IntToEnum<AreaCategory>(Convert.ToInt32(msg_obj["id"]));
                                            SingletonBehaviour<ContentsDataManager>.Instance.StartCoroutine(QuestStartUtil.StartQuest(areaCategory));
                                            return;
                                    }
                                }
                                // QuestAreaSelect without an id starts the quest through the
                                // no-argument StartQuest instead of a scene transition.
                                if (sceneType == SceneType.QuestAreaSelect)
                                {
                                    SingletonBehaviour<ContentsDataManager>.Instance.StartCoroutine(QuestStartUtil.StartQuest());
                                    return;
                                }
                                // Every other scene, with or without an id, transitions using
                                // whatever param was built, which may be null.
                                SceneTransitionManager.GotoScene(
                                    sceneType,
                                    param,
                                    TransitionType.BgChange
                                );
                            }
                            break;
                    }
                }
            }
        }
    }
}
