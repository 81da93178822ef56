/*
 * Coordinates the maps and their UI layers, indexed by MapType. Awake joins every map's spots into
 * one list in map order, and SetData fills those spots with characters by index. SetData also
 * passes the talk data to the talk controller and to each map UI. ShowMap switches the visible
 * map, optionally behind a black fade, and can focus a talk position. LockInput and UnlockInput
 * hold a counter so nested locks disable map input only once.
 */
using System.Collections.Generic;
using UnityEngine;
using RALDATOR;
using RALDATOR.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.MilkHall
{
    public class MapController : UnityEngine.MonoBehaviour
    {
        
        [SerializeField] private Map2DController[] _map2DList;
        [SerializeField] private MapUIController[] _mapUIList;
        [SerializeField] private MapScaler _mapScaler;
        [SerializeField] private DragAndPinchContent _dragAndPinch;
        [SerializeField] private TalkController _talkController;

        private MapType _currentMapType;

        /// <summary>
        /// All spots of all maps in _map2DList order. Index i here matches index i of
        /// spotIndexToCharaId.
        /// </summary>
        private CharaSpot[] _charaSpots;
        public CharaSpot[] charaSpots { get { return _charaSpots; } }

        private CharaPositionDataHolder _charaPositionDataHolder;

        /// <summary>
        /// _map2DList and _mapUIList are indexed by the MapType value, so both arrays must follow
        /// the enum order.
        /// </summary>
        public Map2DController currentMap2D { get { return _map2DList[(int)_currentMapType]; } }
        public MapUIController currentMapUI  { get { return _mapUIList[(int)_currentMapType]; } }

        /// <summary>
        /// Counts how many active locks exist. Map input stays disabled while it is above 0.
        /// </summary>
        private int _inputLockCount = 0;        //入力ロックするカウント

        private void Awake()
        {
            _mapScaler.enabled = false;

            var spotList = new List<CharaSpot>();
            foreach (var map in _map2DList)
            {
                spotList.AddRange(map.spots);
            }
            _charaSpots = spotList.ToArray();
            foreach(var mapUI in _mapUIList)
            {
                // Tapping a talk position starts a modal talk. Changing map fades to black and
                // does not focus.
                mapUI.Init((int talkPositionId) => {
                    StartCoroutine(_talkController.StartModalTalk(talkPositionId));
                }, (MapType mapType) => {
                    StartCoroutine(ShowMap(mapType, true,false));
                });
            }
        }

        public void SetData(CharaPositionDataHolder charaPositionDataHolder, bool playFreeTalk)
        {
            _charaPositionDataHolder = charaPositionDataHolder;

            // The talk controller is set up before the spots are filled below.
            _talkController.Init(this, charaPositionDataHolder, playFreeTalk);


            var charaPositionData = _charaPositionDataHolder.charaPositionData;

            foreach (var map in _mapUIList)
            {
                map.SetData(charaPositionData);
            }


            var charaIdList = charaPositionData.spotIndexToCharaId;
            // Only the shorter length is used. For example, ids [5, 0, 7] with 4 spots show 5 at
            // spot 0, empty spot 1, show 7 at spot 2 and leave spot 3 as it was.
            var length = UnityEngine.Mathf.Min(charaIdList.Length, _charaSpots.Length);

            for (int i = 0; i < length; i++)
            {
                _charaSpots[i].DestroyCharacter();

                var charaId = charaIdList[i];
                // Id 0 marks an empty spot, which stays empty after DestroyCharacter.
                if (charaId != 0)
                {
                    _charaSpots[i].ShowCharacter(charaId);
                }

            }
        }

        public void RegisterDownloadInfo(int milkHallId)
        {
            foreach (var map2d in _map2DList)
            {
                map2d.RegisterDownloadInfo(milkHallId);
            }
        }

        public void DrawImages(int milkHallId)
        {
            foreach (var map2d in _map2DList)
            {
                map2d.DrawImages(milkHallId);
            }
        }

        /// <summary>
        /// Maps are checked in index order, so the first map with a matching spot wins. Pair talks
        /// take priority over specific talks, and InnerMilkHall is the fallback.
        /// </summary>
        public MapType GetInitialMapType()
        {
            var data = _charaPositionDataHolder.charaPositionData;

            //まずは行動(トーク)
            if (data.talkPositionIdToPairTalkDataMap != null && data.talkPositionIdToPairTalkDataMap.Count > 0)
            {
                var keys = data.talkPositionIdToPairTalkDataMap.Keys;
                for (int mapType = 0; mapType < _map2DList.Length; mapType++)
                {
                    var map2d = _map2DList[mapType];
                    foreach (var key in keys)
                    {
                        // Keys are numeric strings. int.Parse throws FormatException on any other
                        // key.
                        var talkPositionId = int.Parse(key);
                        foreach (var spot in map2d.spots)
                        {
                            if (spot.spotType == CharaSpotType.Pair && spot.talkPositionId == talkPositionId)
                            {
                                return (MapType)mapType;
                            }
                        }
                    }
                }
            }

            //次は推しの人の部屋
            if (data.talkPositionIdToSpecificTalkDataMap != null && data.talkPositionIdToSpecificTalkDataMap.Count > 0)
            {
                var keys = data.talkPositionIdToSpecificTalkDataMap.Keys;
                for (int mapType = 0; mapType < _map2DList.Length; mapType++)
                {
                    var map2d = _map2DList[mapType];
                    foreach (var key in keys)
                    {
                        var talkPositionId = int.Parse(key);
                        foreach (var spot in map2d.spots)
                        {
                            if (spot.spotType == CharaSpotType.Specific && spot.talkPositionId == talkPositionId)
                            {
                                return (MapType)mapType;
                            }
                        }
                    }
                }
            }

            return MapType.InnerMilkHall;
        }

        public System.Collections.IEnumerator ShowMap(MapType type, bool blackOut, bool focus)
        {
            // Set first so currentMap2D and currentMapUI already point at the new map during the
            // transition.
            _currentMapType = type;
            // Drag is turned off during the switch and turned back on only if it was on at the
            // start.
            var dragEnabledOnStart = _dragAndPinch.interactable;
            
            if (dragEnabledOnStart)
            {
                _dragAndPinch.interactable = false;
            }

            UnityEngine.GameObject blackOutObject = null;

            if (blackOut)
            {
                blackOutObject = GameObjectUtil.InstantiateFromResources("Prefabs/SceneTransition_FadeBlack", null);
                var finishShow = false;
                UpperViewManager.Show(blackOutObject, UpperViewMode.Modal, UpperViewLayer.Transition, () =>
                {
                    finishShow = true;
                });
                // The maps are swapped only after the fade has fully covered the screen, so the
                // swap is hidden.
                yield return new UnityEngine.WaitUntil(() => finishShow);
            }

            _talkController.DestroyBalloons();
            _dragAndPinch.Reset();
            // Scale and drag offset go back to their defaults so the new map starts unzoomed. The
            // scaler stays off until the swap is done.
            _mapScaler.transform.localScale = UnityEngine.Vector3.one;
            _mapScaler.enabled = false;

            var showIndex = (int)type;
            for (int i = 0; i < _map2DList.Length; i++)
            {
                _map2DList[i].gameObject.SetActive(i == showIndex);
            }
            for (int i = 0; i < _mapUIList.Length; i++)
            {
                _mapUIList[i].gameObject.SetActive(i == showIndex);
            }

            if (blackOut)
            {
                UpperViewManager.HideAndDestroy(blackOutObject);
            }

            _mapScaler.enabled = true;

            if (focus)
            {
                // A short pause after the switch before focusing on a talk position.
                yield return new UnityEngine.WaitForSeconds(0.4f);

                yield return FocusIfNeeded();
            }

            if (dragEnabledOnStart)
            {
                _dragAndPinch.interactable = true;
            }
        }

        public System.Collections.IEnumerator FocusIfNeeded()
        {
            // -1 means no target. When nothing on the current map matches, no focus happens.
            var targetTalkPositionId = -1;
            var charaPositionData = _charaPositionDataHolder.charaPositionData;
            //まずは行動(トーク)
            if (charaPositionData.talkPositionIdToPairTalkDataMap != null && charaPositionData.talkPositionIdToPairTalkDataMap.Count > 0)
            {
                // Only spots on the current map are checked here, unlike GetInitialMapType, which
                // checks all maps.
                var keys = charaPositionData.talkPositionIdToPairTalkDataMap.Keys;
                
                    foreach (var key in keys)
                    {
                        var talkPositionId = int.Parse(key);
                        foreach (var spot in currentMap2D.spots)
                        {
                            if (spot.spotType == CharaSpotType.Pair && spot.talkPositionId == talkPositionId)
                            {
                            targetTalkPositionId = talkPositionId;
                            break;

                            }
                        }
                    }
                
            }

            //次は推しの人の部屋
            if (targetTalkPositionId == -1 && charaPositionData.talkPositionIdToSpecificTalkDataMap != null && charaPositionData.talkPositionIdToSpecificTalkDataMap.Count > 0)
            {
                var keys = charaPositionData.talkPositionIdToSpecificTalkDataMap.Keys;
                
                    foreach (var key in keys)
                    {
                        var talkPositionId = int.Parse(key);
                        foreach (var spot in currentMap2D.spots)
                        {
                            if (spot.spotType == CharaSpotType.Specific && spot.talkPositionId == talkPositionId)
                            {
                                targetTalkPositionId = talkPositionId;
                            break;
                           
                            }
                        }
                    }
                
            }

            if (targetTalkPositionId != -1)
            {
                yield return currentMapUI.SetFocus(targetTalkPositionId, 0.5f);
            }
        }

        //背景の入力をロックする
        public void LockInput()
        {
            // Only the first lock disables input. For example, Lock, Lock, Unlock leaves input
            // disabled, and the second Unlock enables it again.
            if (_inputLockCount == 0)
            {
                currentMapUI.SetInputEnabled(false);
                _dragAndPinch.interactable = false;
            }

            _inputLockCount++;
        }

        //マップ背景の入力ロック解除
        public void UnlockInput()
        {
            var tutorialManager = UnityEngine.Object.FindObjectOfType<MilkHallTutorialScenario>();
            var isDone = tutorialManager.GetPhase() == MilkHallTutorialScenario.Phase.Done;

            // Extra unlocks are ignored, so the count never drops below 0.
            if (_inputLockCount <= 0)
            {
                return;
            }

            _inputLockCount--;

            if (_inputLockCount <= 0)
            {
                

                // Input comes back only when the tutorial is Done. During the tutorial, fully
                // unlocking still leaves map input disabled.
                currentMapUI.SetInputEnabled(isDone);
                _dragAndPinch.interactable = isDone;
            }
        }
    }
}
