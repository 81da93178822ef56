/*
 * Shows toast cells stacked around the container's center. ShowMessage only queues an info; the
 * next Update rents a pooled cell for each queued info, adds it below the cells already listed and
 * starts its show and hide cycle. Every frame, Update also eases each listed cell toward the slot
 * for its list index, so the stack closes up once a leaving cell is dropped from the list. A cell
 * that has finished hiding goes back to the pool, and when none remain and nothing is queued,
 * onCompleteAllMessage fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx.Toolkit;

namespace RALDATOR.UpperView {
	public class CenterToastContainer : MonoBehaviourWithInit, IToastContainer {
        [SerializeField]
        CenterToastCell _cellPrototype;

        [SerializeField]
        Transform _container;

        [SerializeField]
        float _showDuration;

        [SerializeField]
        float _distanceY;

        /// <summary>
        /// Pool that clones the prototype when no returned cell is free.
        /// </summary>
        class CellPool : ObjectPool<CenterToastCell> {
            CenterToastCell prototype;

            public CellPool(CenterToastCell prototype) {
                this.prototype = prototype;
            }

            protected override CenterToastCell CreateInstance () {
			    return GameObject.Instantiate<CenterToastCell>(prototype);
		    }
        }

        CellPool _cellPool;

        /// <summary>
        /// Counts cells from spawn until their hide has finished, while _showingCellList drops a
        /// cell as soon as its hide starts.
        /// </summary>
        int _showingMessageCount;
        List<CenterToastCell> _showingCellList = new List<CenterToastCell>();

        List<ToastInfo> _nextFrameInfoList = new List<ToastInfo>();

        public Action onCompleteAllMessage {
		    set {
			    _onCompleteAllMessage = value;
		    }
	    }
	    Action _onCompleteAllMessage;

		protected override void Init () {
            // Hidden so the template itself never shows as a toast.
            _cellPrototype.gameObject.SetActive(false);
            _cellPool = new CellPool(_cellPrototype);
            _showingMessageCount = 0;
		}

		void Update() {
            // 1フレーム前に入った分を出現させる
            int count = _nextFrameInfoList.Count;
            if (count > 0) {
                int existingCount = _showingCellList.Count;
                int totalCount    = existingCount + count;

                for (int i = 0; i < count; i++) {
                    var cell = _cellPool.Rent();
                    _showingCellList.Add(cell);
                    cell.gameObject.SetActive(true);
                    cell.transform.SetParent(_container, false);

                    int showingIndex = i;
                    int index        = existingCount + i;

                    // The slot for list index i of n cells is distanceY * ((n - 1) / 2 - i): with
                    // n = 3 and distanceY = 50 the slots are 50, 0 and -50, centered on the
                    // container. A single cell sits at 0.
                    float posY = totalCount >= 2 ? _distanceY * (0.5f * (totalCount - 1) - index) : 0;
                    cell.transform.localPosition = new Vector3(0f, posY, 0f);
                    _showingMessageCount += 1;
                    cell.ShowAndHide(_nextFrameInfoList[showingIndex], _showDuration, // 表示時間
                                     () => { // 退場開始
                                         // Dropping the cell here lets the loop below move the
                                         // remaining cells into the freed slot while this cell is
                                         // still animating out.
                                         _showingCellList.Remove(cell);
                                     },
                                     () => { // 退場完了
                                         OnFinishHide(cell);
                                     });
                }

                _nextFrameInfoList.Clear();
            }


            // ある程度まで上に詰めてあげる
            int showingCellCount = _showingCellList.Count;
            for (int i = 0; i < showingCellCount; i++) {
                var cell    = _showingCellList[i];
                var index   = i;
                float posY  = showingCellCount >= 2 ? _distanceY * (0.5f * (showingCellCount - 1) - index) : 0;
                // Example: slot 50 and a cell at 0; the smoothing step moves it to 10, then 18,
                // closing 20 percent of the gap each frame. When |distanceY| is below 1 the cell
                // snaps to its slot, and when it is 0 the cell is not moved.
                float moveY = posY - cell.transform.localPosition.y;

                if (_distanceY != 0) {
                    if (Mathf.Abs(_distanceY) < 1.0f) {
                        cell.transform.localPosition = new Vector3(0f, posY, 0f);
                    } else { // 滑らかに動かす
                        cell.transform.localPosition = new Vector3(0f, cell.transform.localPosition.y + moveY * 0.2f, 0f);
                    }
                }
            }
		}

        void OnDestroy() {
            if(_cellPool != null) {
                _cellPool.Dispose();
            }
            _cellPool = null;
        }

        public void ShowMessage(ToastInfo info) {
            InitIfNeeded();
            _nextFrameInfoList.Add(info);
        }

        public void HideAllMessage() {
            // Hide kills each cell's running sequence, so its onStartHide never runs; the list is
            // cleared below instead, and infos that had not spawned yet are dropped.
            foreach (var cell in _showingCellList) {
                cell.Hide(() => {
                    OnFinishHide(cell);
                });
            }

            _showingCellList.Clear();
            _nextFrameInfoList.Clear();
        }

        void OnFinishHide(CenterToastCell cell) {
            if (_cellPool != null) {
                _cellPool.Return(cell);
            }
            _showingMessageCount -= 1;

            // Fires only when no cell is between spawn and finished hide and no info is waiting
            // for the next frame.
            if (_showingMessageCount == 0 && _nextFrameInfoList.Count == 0 && _onCompleteAllMessage != null) {
                _onCompleteAllMessage();
            }
        }

        GameObject IToastContainer.gameObject { get { return this.gameObject; } }
    }
}
