/*
 * Renders a ChapterSetData item inside the carousel lister. The first route of the first half goes
 * to a fixed chapter button, and each latter-half route gets a copy of a template object placed at
 * a fixed local position. Old copies are destroyed on every draw, so redrawing the same cell does
 * not pile them up. ChapterSetData carries the two route lists and the selection callback that all
 * buttons share.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RALDATOR.UI;

namespace Quaritro.Story.Main.ChapterSelect
{
    public class ChapterSetCell : ItemListerCell<ChapterSetData>
    {
		[SerializeField]
		private ChapterController BeforeHalfChapterController;
		[SerializeField]
		private GameObject AfterHalfChapterObject;

        /// <summary>
        /// Slot positions are looked up by the route's index in AfterStage, so a null route skips
        /// its index and leaves that slot empty.
        /// </summary>
        private static readonly IList<Vector3> PositionList = new List<Vector3>()
        {
            new Vector3(-47.0f, -30.4f),
            new Vector3(131.3f, -30.4f),
            new Vector3(-135.0f, -260.0f),
            new Vector3(46.0f, -260.0f),
            new Vector3(230.0f, -260.0f),
        };

        protected override IEnumerator DrawData(ChapterSetData setData)
        {
            // 前半
            if (setData.BeforeStage == null || setData.BeforeStage.Count == 0)
            {
                BeforeHalfChapterController.gameObject.SetActive(false);
            }
            else
            {
                BeforeHalfChapterController.gameObject.SetActive(true);
                // Only the first route of the first half is drawn, but the full list is passed
                // along so the callback receives it.
                BeforeHalfChapterController.Initialize(setData.BeforeStage.First(), setData.BeforeStage, setData.OnSelect);
            }

            // 2章以降生成済みのテンプレート削除
            foreach (Transform child in AfterHalfChapterObject.transform.parent)
            {
                if (child.gameObject != AfterHalfChapterObject)
                {
                    Destroy(child.gameObject);
                }
            }

            // テンプレートはRender後の描画対象にされている。
            // ゆえに初期化前にAfterHalf分全部renderしている模様
            // → 非表示にする
            AfterHalfChapterObject.SetActive(false);

            // 後半 (ない場合もありえる)
            if (setData.AfterStage == null)
            {
                yield break;
            }

            for (int i = 0; i < setData.AfterStage.Count; i++)
            {
                if (setData.AfterStage[i] == null)
                {
                    continue;
                }

                // Copies are made from the now inactive template under the same parent, and each
                // is activated only after its position is set.
                var newObj = Instantiate(AfterHalfChapterObject, AfterHalfChapterObject.transform.parent);
                var newObjComponent = newObj.GetComponent<ChapterController>();
                newObjComponent.Initialize(setData.AfterStage[i], setData.AfterStage, setData.OnSelect);

                newObj.transform.localPosition = PositionList[i];
                newObj.SetActive(true);
            }
        }

        public GameObject GetBeforeHalfChapterObject()
        {
            return BeforeHalfChapterController.gameObject;
        }

    }

    public class ChapterSetData
    {
        public List<StoryRouteMainDto> BeforeStage { get; set; }
        public List<StoryRouteMainDto> AfterStage { get; set; }
        public System.Action<List<StoryRouteMainDto>, StoryRouteMainDto> OnSelect { get; set; }
    }

    public class ChapterSetListerView : CarouselItemLister<ChapterSetCell, ChapterSetData>
    {
        protected override void OnCreateCell(ChapterSetCell cell)
        {
        }
    }
}
