/*
 * Builds carousel cells from the current data list. Each CreateCells call destroys the previous
 * cells and clones the hidden prototype once per data item under the carousel. It hands the
 * clones' RectTransforms to the carousel, then rebuilds the cell list in the order the carousel
 * returns and starts drawing data into each cell. The centered-cell and centered-data getters and
 * the scroll helpers all read or drive the carousel's currentIndex, so they rely on the cell and
 * data lists lining up with the carousel's indices.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace RALDATOR.UI
{
    public abstract class CarouselItemLister<ITEMCELL, ITEMDATA> : ItemListerBase<ITEMCELL, ITEMDATA>
        where ITEMCELL : ItemListerCell<ITEMDATA>
    {
        public CarouselBase carousel
        {
            get { return _carousel; }
        }

        [SerializeField]
        protected CarouselBase _carousel;
        [SerializeField]
        protected ITEMCELL _cellPrototype;
        //生成したItemを管理する
        protected List<ITEMCELL> _cells = new List<ITEMCELL> ();

        protected override void Init()
        {
            // The prototype serves only as a template, and hiding it keeps it out of the carousel;
            // each clone is switched back on right after Instantiate.
            _cellPrototype.gameObject.SetActive(false);
        }

        protected override void CreateCells(List<ITEMDATA> dataList)
        {
            // Every call starts from scratch: earlier clones are destroyed rather than reused, and
            // null entries or missing objects are skipped.
            foreach (ITEMCELL cell in _cells)
            {
                if (cell != null && cell.gameObject != null)
                {
                    GameObject.Destroy(cell.gameObject);
                }
            }
            _cells.Clear();

            int count = _currentDataList.Count;
            for (int i = 0, length = count; i < length; i++)
            {
                ITEMCELL cell = Instantiate(_cellPrototype, _carousel.transform);
                cell.gameObject.SetActive(true);

                cell.name = i.ToString();

                // List管理
                _cells.Add(cell);
            }

            // The carousel receives every cell's RectTransform and returns a list that becomes the
            // new cell order; the second argument 0 is passed as given.
            List<RectTransform> list = _carousel.SetItemList(_cells.Select(cell => cell.GetComponent<RectTransform>()), 0);
            _cells.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                // この辺の処理はコンポーネントが必ずついているという仮定のもと
                // すべての参照を都度取得するようにしており、効率があまりよろしくない
                ITEMCELL cell = list[i].GetComponent<ITEMCELL>();
                
                // List管理
                _cells.Add(cell);
                
                // データセット開始
                OnCreateCell(cell);
                // The modulo maps each returned transform back to a data item, so if the carousel
                // returns more transforms than there are items the data repeats, e.g. 3 items and
                // 6 transforms give items 0,1,2,0,1,2.
                cell.StartDrawData(_currentDataList[i % currentDataList.Count]);
            }
        }

        protected override ITEMCELL GetCellByIndex_Inner(int index)
        {
            return _cells[index];
        }

        public List<ITEMCELL> GetCellList()
        {
            // Only clones whose own active flag is set are returned.
            return _cells.FindAll(cell => cell.gameObject.activeSelf);
        }

        public ITEMCELL GetCenteredCell()
        {
            return _cells[_carousel.currentIndex];
        }

        public ITEMDATA GetCenteredData()
        {
            return _currentDataList[_carousel.currentIndex];
        }

        public void ScrollTo(int index, bool immediate = false)
        {
            _carousel.ScrollTo(index, immediate);
        }

        public void ScrollToData(ITEMDATA data, bool immediate = false)
        {
            // IndexOf uses the default equality of ITEMDATA; data not in the list is ignored
            // instead of scrolling.
            int dataIndex = _currentDataList.IndexOf(data);
            if (dataIndex < 0)
            {
                return;
            }
            _carousel.ScrollTo(dataIndex, immediate);
        }
    }
}
