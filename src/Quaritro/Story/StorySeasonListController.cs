/*
 * Rebuilds the season button list from a template: it destroys every earlier copy, creates and
 * initializes one copy per series, and then hides the template.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 章選択 リスト
/// </summary>
namespace Quaritro.Story
{
    public class StorySeasonListController: MonoBehaviour
    {
        [SerializeField]
        private GameObject SeasonBtn;

        /// <summary>
        /// Holds the Button of the copy at index 1; with fewer than two series it keeps whatever
        /// value it had before.
        /// </summary>
        private Button _akatsukiBtn;
        public Button AkatsukiBtn
        {
            get { return _akatsukiBtn; }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="storySeriesList"></param>
        /// <param name="onClickSeasonBtn"></param>
        public void Initialize(List<IStorySeries> storySeriesList, Action<IStorySeries> onClickSeasonBtn)
        {
            // Every sibling of the template is destroyed; Destroy is deferred to the end of the
            // frame.
            foreach (Transform t in SeasonBtn.transform.parent)
            {
                if (t == SeasonBtn.transform)
                {
                    continue;
                }
                UnityEngine.Object.Destroy(t.gameObject);
            }

            for (int i = 0; i < storySeriesList.Count; i++)
            {
                GameObject btn_obj = Instantiate(SeasonBtn, SeasonBtn.transform.parent) as GameObject;

                StorySeasonController storySeasonController =
                    btn_obj.GetComponent<StorySeasonController>();

                storySeasonController.Initialize(storySeriesList[i], onClickSeasonBtn);

                if (i == 1)
                {
                    _akatsukiBtn = btn_obj.GetComponent<Button>();
                }

                btn_obj.SetActive(true);
            }

            // The template is hidden only after copying, and each copy is activated on its own, so
            // the template's state does not decide whether the copies show.
            SeasonBtn.SetActive(false);
        }
    }
}
