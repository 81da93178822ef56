/*
 * Draws one quest-area cell in a horizontal list, and the list can scroll a given cell toward the
 * centre of view. It also builds a row of difficulty tabs that report the chosen difficulty. For
 * the cell, DrawData fills labels, icons and images from a UAreaStage, picks the click behaviour
 * and applies a white or gray tint. Update and OnApplicationPause then count down the area's
 * remaining seconds. When the count reaches zero, they gray the cell and swap its click behaviour.
 */
namespace Quaritro.Quest.AreaSelect
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Quaritro;
    using Quaritro.Model;
    using Quaritro.MissionList;
    using UnityEngine;
    using UnityEngine.UI;
    using RALDATOR.ResourceLoader;
    using RALDATOR.UI;
    using RALDATOR.UpperView;

    public class AreaController : ItemListerCell<UAreaStage>
    {
        [SerializeField]
        private Button AreaButton;

        [SerializeField]
        private GameObject ClearIcon;

        [SerializeField]
        private GameObject CompleteIcon;

        [SerializeField]
        private GameObject LockIcon;

        [SerializeField]
        private GameObject BattleIcon;

        [SerializeField]
        private GameObject EventBattleIcon;

        [SerializeField]
        private RawImage ButtonImage;

        [SerializeField]
        private Text TalkLabel;

        [SerializeField]
        private Text MissionLabel;

        [SerializeField]
        private Text LpCost;

        [SerializeField]
        private RectTransform _bottomFrame;

        [SerializeField]
        private Text _releaseCondition;

        [SerializeField]
        private Text _weekLabel;

        [SerializeField]
        private GameObject _revivalTextObject;

        [SerializeField]
        private GameObject[] _battleLvGroupObjects;

        [SerializeField]
        private Text[] _battleLvLabels;

        [SerializeField]
        private GameObject _goCpImages;

        [SerializeField]
        private RawImage _ptCpImage;

        /// <summary>
        /// Keyed by weekly_type 0 to 6 to fill the weekly popup caption; any other weekly_type
        /// throws KeyNotFoundException at the lookup.
        /// </summary>
        private static readonly Dictionary<int, string> WEEK = new Dictionary<int, string>()
        {
            { 0, "日" },
            { 1, "月" },
            { 2, "火" },
            { 3, "水" },
            { 4, "木" },
            { 5, "金" },
            { 6, "土" },
        };

        /// <summary>
        /// Seconds left on the area's timer; null, -1 and 0 all mean no countdown is running.
        /// </summary>
        double? RemainingTime = null;
        UAreaStage _area;
        bool IsLock;
        /// <summary>
        /// Set by Grayout and cleared by Whiteout, so Update does not halve colours a second time.
        /// </summary>
        bool IsGrayouted;

        /// <summary>
        /// Real time, from Time.realtimeSinceStartup, at which the app was paused, read back on
        /// resume.
        /// </summary>
        float pausedTime;

        /// <summary>
        /// All work is synchronous and the coroutine ends at once; the texture loads finish later
        /// through their callbacks.
        /// </summary>
        protected override IEnumerator DrawData(UAreaStage area)
        {
            // Make timer from server's remaining seconds
            this.RemainingTime = area.remaining_seconds;
            this._area = area;

            this.TalkLabel.text = area.talk + "/" + area.talk_max;
            this.MissionLabel.text = area.mission + "/" + area.mission_max;

            // Only main areas show the LP cost row; the bottom frame is 84 tall with that row and
            // 72 without it.
            if(area.MArea.area_category != Quaritro.Model.AreaCategory.main)
            {
                this.LpCost.transform.parent.gameObject.SetActive(false);
                this._bottomFrame.sizeDelta = new Vector2(this._bottomFrame.sizeDelta.x, 72f);
            }
            else
            {
                this.LpCost.text = string.Format(ExternalTextController.Instance.GetText("routine_area_lp_cost"), area.stamina_cost);
                this.LpCost.transform.parent.gameObject.SetActive(true);
                this._bottomFrame.sizeDelta = new Vector2(this._bottomFrame.sizeDelta.x, 84f);
            }

#region Weekly Dungeon count text
            var parentTransform = this._weekLabel.transform.parent.GetComponent<RectTransform>();
            // Weekly areas show a localized label at font size 32 in a frame 192 wide; event areas
            // show their end date at size 24 in a frame 300 wide.
            if(area.MArea.area_category == AreaCategory.weekly)
            {
                this._weekLabel.text = ExternalTextController.Instance.GetText("routine_weekly_label_" + area.weekly_type);
                this._weekLabel.fontSize = 32;
                parentTransform.sizeDelta = new Vector2(192f, parentTransform.sizeDelta.y);
            }
            else if(area.MArea.area_category == AreaCategory.events)
            {
                this._weekLabel.text = area.end_date.HasValue ? area.end_date.Value.ToString(ExternalTextController.Instance.GetText("quest_limit_end_date_format")) : string.Empty;
                this._weekLabel.fontSize = 24;
                parentTransform.sizeDelta = new Vector2(300f, parentTransform.sizeDelta.y);
            }
            // An event area with no end_date hides the label frame, so its empty text is never
            // shown.
            this._weekLabel.transform.parent.gameObject.SetActive(
                area.MArea.area_category == AreaCategory.weekly
                || (area.MArea.area_category == AreaCategory.events && area.end_date.HasValue)
            );
#endregion
            // Both counts must be above zero, so an area with 0/0 talks or 0/0 missions never
            // shows the complete icon.
            this.CompleteIcon.SetActive(area.mission > 0 && area.talk > 0 && area.mission == area.mission_max && area.talk == area.talk_max);
            this.ClearIcon.SetActive(area.is_clear);
            // A disabled area with no condition text is not locked: its button stays clickable and
            // the click handler below decides what happens.
            this.IsLock = !area.is_enable && !string.IsNullOrEmpty(area.MAreaStage.condition_description);
            this.LockIcon.SetActive(IsLock);
            this._releaseCondition.gameObject.SetActive(IsLock);
            this._releaseCondition.text = area.MAreaStage.condition_description;
            // An encountered battle place shows EventBattleIcon on event areas and BattleIcon on
            // all other areas.
            this.BattleIcon.SetActive(area.BattlePlace != null && area.BattlePlace.is_encounted && area.MArea.area_category != AreaCategory.events);
            this.EventBattleIcon.SetActive(area.BattlePlace != null && area.BattlePlace.is_encounted && area.MArea.area_category == AreaCategory.events);
            var hasLevel = area.enemy_level > 0;
            foreach(var battleLvGroupObject in this._battleLvGroupObjects)
            {
                battleLvGroupObject.SetActive(hasLevel);
            }
            if(hasLevel)
            {
                var battleLevelString = string.Format(ExternalTextController.Instance.GetText("routine_area_battle_level_format"), area.enemy_level);
                foreach(var battleLvLabel in this._battleLvLabels)
                {
                    battleLvLabel.text = battleLevelString;
                }
            }
            var areaStageId = area.MAreaStage.m_area_stage_id;
            // For a revival fes, the button art comes from the first area in master data with the
            // same fes id, then from that area's first stage; First throws if either lookup finds
            // nothing.
            if(area.MArea.MFes != null && area.MArea.MFes.isRevival)
            {
                var originalAreaId = MasterDataRepository.area.FindAll().First(a => a.m_fes_id == area.MArea.MFes.m_fes_id).m_area_id;
                areaStageId = MasterDataRepository.areaStage.FindAll().First(s => s.m_area_id == originalAreaId).m_area_stage_id;
            }
            TextureLoader.Default.LoadOrDownload("/quest/Button_Quest_Area_" + areaStageId + ".png", (Texture2D texture) =>
            {
                ButtonImage.texture = texture;
            });

            this._revivalTextObject.SetActive(area.is_revival);
            // Clears the clones made on an earlier draw but keeps the template, which is hidden
            // and then cloned once per entry in label_list.
            this._goCpImages.GetComponentsInChildren<RawImage>()
                .Where(cell => cell != this._ptCpImage)
                .ToList()
                .ForEach(cell => Destroy(cell.gameObject));

            this._ptCpImage.gameObject.SetActive(false);
            if(area.label_list != null)
            {
                foreach(var additionalLabel in area.label_list)
                {
                    var cpImage = GameObject.Instantiate<RawImage>(this._ptCpImage, this._goCpImages.transform);
                    cpImage.gameObject.SetActive(true);
                    TextureLoader.Default.LoadOrDownload(additionalLabel.image_file_name, cpImage);
                }
            }

            // Touch behaviour
            this.AreaButton.interactable = !IsLock;
            // Clearing first keeps exactly one click handler, however many times the cell is
            // drawn.
            this.AreaButton.onClick.RemoveAllListeners();
            this.AreaButton.onClick.AddListener(() =>
            {
                // Disabled event areas lead to the beginner-mission prompt, and disabled weekly
                // areas show the day popup; every other click opens stage select.
                if(area.MArea.area_category == AreaCategory.events && !area.is_enable)
                {
                    base.StartCoroutine(this.CoGotoBeginnerMissionList());
                    return;
                }
                else if(area.MArea.area_category == AreaCategory.weekly && !area.is_enable)
                {
                    AlertManager.ShowConfirmAlert(ExternalTextController.Instance.GetText("routine_weekly_popup_title"),
                        string.Format(ExternalTextController.Instance.GetText("routine_weekly_popup_caption"), WEEK[area.weekly_type]), null);
                    return;
                }
                else
                {
                    // Copies the counted-down time back into the area, so the next scene starts
                    // from the current remaining seconds.
                    area.remaining_seconds = (long)this.RemainingTime;
                    SceneTransitionManager.GotoScene(SceneType.QuestStageSelect, area);
                }
            });

            // Whiteout runs first in both branches because Grayout halves the current colours, and
            // starting from white keeps the gray level from compounding across redraws.
            if(IsLock || !area.is_enable)
            {
                Whiteout();
                Grayout();
            }
            else
            {
                Whiteout();
            }

            yield break;
        }

        private void Update()
        {
            // A stopped or absent timer needs no per-frame work.
            if(RemainingTime == null || RemainingTime == -1 || RemainingTime == 0)
            {
                return;
            }

            RemainingTime -= Time.deltaTime;
            // Overshoot is clamped to 0; for example, 0.01 left minus a 0.02 frame becomes 0, and
            // the timer then stops.
            if(RemainingTime != null && RemainingTime <= 0)
            {
                RemainingTime = 0;

                if(!IsGrayouted)
                {
                    Grayout();
                }

                // Finish timer
                this.AreaButton.onClick.RemoveAllListeners();

                // On expiry, weekly areas keep a clickable button that only shows the day popup,
                // and every other category loses interaction.
                if(_area.MArea.area_category == Quaritro.Model.AreaCategory.weekly)
                {
                    this.AreaButton.onClick.AddListener(() =>
                    {
                        AlertManager.ShowConfirmAlert(ExternalTextController.Instance.GetText("routine_weekly_popup_title"),
                            string.Format(ExternalTextController.Instance.GetText("routine_weekly_popup_caption"), WEEK[this._area.weekly_type]), null);
                    });
                }
                else
                {
                    this.AreaButton.interactable = false;
                }

                // Event areas keep is_enable, so a redraw of an expired event area does not grey
                // it through the !is_enable branch.
                if(_area.MArea.area_category != AreaCategory.events)
                {
                    _area.is_enable = false;
                }
            }
        }

        /// <summary>
        /// Subtracts the time spent paused from the timer.
        /// </summary>
        /// <param name="pauseStatus"></param>
        private void OnApplicationPause(bool pauseStatus)
        {
            if(RemainingTime == null || RemainingTime == -1 || RemainingTime == 0)
            {
                return;
            }

            // Time.deltaTime does not cover the pause, so the pause length is measured in real
            // time; paused at 100.0 and resumed at 160.5 takes 60.5 seconds off.
            if(pauseStatus)
            {
                this.pausedTime = Time.realtimeSinceStartup;
            }
            else
            {
                var resumeTime = Time.realtimeSinceStartup;
                var diff = resumeTime - this.pausedTime;
                // The result can go below zero; the next Update then clamps it to 0 and runs the
                // expiry steps.
                RemainingTime -= diff;
            }
        }

        /// <summary>
        /// Halves the RGB of every child Graphic and restores alpha to 1, so white (1,1,1,1)
        /// becomes (0.5,0.5,0.5,1).
        /// </summary>
        private void Grayout()
        {
            foreach(Graphic graphic in base.gameObject.GetComponentsInChildren<Graphic>())
            {
                // The lock icon and release-condition text keep full colour, so the unlock hint
                // stays readable.
                if(graphic == LockIcon.GetComponent<Graphic>() || graphic == this._releaseCondition.GetComponent<Graphic>())
                {
                    continue;
                }

                // IsChildOf is true for the week label itself and for its ancestors, so the label
                // and its frame chain keep their colours.
                if(this._weekLabel.transform.IsChildOf(graphic.transform))
                {
                    continue;
                }

                var color = graphic.color / 2;
                color.a = 1;
                graphic.color = color;
            }

            IsGrayouted = true;
        }

        /// <summary>
        /// Resets the tint: the talk and mission labels get the main text colour, the week label
        /// and its ancestors are left alone, and all other graphics become white.
        /// </summary>
        private void Whiteout()
        {
            foreach(Graphic graphic in base.gameObject.GetComponentsInChildren<Graphic>())
            {
                if(graphic == TalkLabel || graphic == MissionLabel)
                {
                    graphic.color = SiteConfig.TextMainColor;
                }
                else
                {
                    if(this._weekLabel.transform.IsChildOf(graphic.transform))
                    {
                        continue;
                    }

                    graphic.color = Color.white;
                }
            }

            IsGrayouted = false;
        }

        private IEnumerator CoGotoBeginnerMissionList()
        {
            // Navigation waits until the confirm alert is closed.
            yield return AlertManager.ShowConfirmAlertAndWait(
                ExternalTextController.Instance.GetText("fes_beginner_missions_complete_required_confirm_title"),
                ExternalTextController.Instance.GetText("fes_beginner_missions_complete_required_confirm_body")
            );
            SceneTransitionManager.GotoScene(SceneType.MissionList, new MissionList.MissionListSceneController.MissionListSceneParam(1), TransitionType.BgChange);
        }
    }
}
