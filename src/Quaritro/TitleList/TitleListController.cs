namespace Quaritro.TitleList
{
    using Quaritro.Common;
    using Quaritro.Model;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using RALDATOR.UpperView;

    /// <summary>
    /// The titles of the master, each with what the player holds of it (glory/list); a held title is set as the main or
    /// sub title (glory/set), and its bonus taken once (glory/get_bonus).
    /// </summary>
    public class TitleListController : SceneControllerBase
    {
        [Header("Objects")]
        [SerializeField]
        private TitleListerView titleListerView;

        /// <summary>
        /// Slot 0 holds the main title id and slot 1 the sub title id; 0 means no title.
        /// </summary>
        private List<int> _setGloryList = new List<int> { 0, 0 };

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            NavigationController.Instance.SetBackButtonCallback(() =>
            {
                SceneTransitionManager.BackScene(TransitionType.BgChange);
            });
            yield return GetAndRefresh();
        }

        public IEnumerator GetAndRefresh()
        {
            GloryListDto listDto = null;
            yield return new GloryListApi().ConnectAndWait<GloryListDto>((suc, dto) => listDto = suc ? dto : null);
            // A failed request leaves the list as it was.
            if (listDto == null) yield break;

            _setGloryList = listDto.set_glory_list;
            // Held titles are collected from both the main and events lists. A title missing from
            // both gets null OwnedGloryInfo.
            var owned = listDto.have_glory.main.Concat(listDto.have_glory.events).ToList();
            // Titles are sorted by display_type, then by priority.
            var titles = new MGloryGetDao().Read<MGlory>().OrderBy(g => g.display_type).ThenBy(g => g.priority).ToList();
            titles.ForEach(g =>
            {
                g.OwnedGloryInfo = owned.FirstOrDefault(o => o.m_glory_id == g.m_glory_id);
                g.IsSetToMain = _setGloryList[0] == g.m_glory_id;
                g.IsSetToSub = _setGloryList[1] == g.m_glory_id;
            });
            titleListerView.SetItemList(titles);
        }

        /// <summary>
        /// Sets the title as the main or the sub title; the other keeps its title unless it was this one.
        /// </summary>
        public void SetTitle(MGlory glory, bool isMain)
        {
            // With main 5 and sub 7: setting 7 as main sends 7 and 0, setting 5 as sub sends 0 and
            // 5, and setting 9 as main sends 9 and 7.
            int main = isMain ? glory.m_glory_id : (_setGloryList[0] == glory.m_glory_id ? 0 : _setGloryList[0]);
            int sub = isMain ? (_setGloryList[1] == glory.m_glory_id ? 0 : _setGloryList[1]) : glory.m_glory_id;
            StartCoroutine(CoConnectAndRefresh<GlorySetDto>(new GlorySetApi(main, sub), null));
        }

        public void GetBonus(MGlory glory)
        {
            StartCoroutine(CoConnectAndRefresh<GloryGetBonusDto>(new GloryGetBonusApi(glory.m_glory_id), dto =>
            {
                // The message shows only the first bonus entry.
                var bonus = dto.get_glory_bonus_list[0];
                AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                    string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("title_list_bonus_get_message"), bonus.MItem.item_name, bonus.give_count));
            }));
        }

        private IEnumerator CoConnectAndRefresh<T>(AbstractApi api, System.Action<T> onSuccess) where T : BaseDto
        {
            T answer = null;
            yield return api.ConnectAndWait<T>((suc, dto) => answer = suc ? dto : null);
            // onSuccess runs only on success and before the refresh; the refresh runs either way.
            if (answer != null && onSuccess != null) onSuccess(answer);
            yield return GetAndRefresh();
        }
    }
}
