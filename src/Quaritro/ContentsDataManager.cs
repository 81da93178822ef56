/*
 * A singleton that holds the session's player, user, common and resource data, plus the home
 * character, character detail and the current event. Several coroutines call AuthDownloadApi under
 * different null conditions and store the returned DTO in _userData. Each reports success through
 * an optional callback once the request finishes. Every frame, Update counts down the LP and SP
 * recovery timers in real time and recomputes the current values from them. The singleton also
 * keeps card-list-changed listeners keyed by GameObject and caches the active event's master row.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.CharaDetail;
using Quaritro.Common;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.Events;

namespace Quaritro {
    public class ContentsDataManager : SingletonBehaviour<ContentsDataManager> {
        PlayerData _playerData = null;

        public PlayerData playerData {
            get { return this._playerData; }
            set { this._playerData = value; }
        }

        AuthDownloadDto _userData = null;

        public AuthDownloadDto UserData { get { return this._userData; } }

        CommonData _commonData = new CommonData();

        public CommonData commonData {
            get { return this._commonData; }
            set { this._commonData = value; }
        }

        public ResourceUpdateDto resourceData { get { return this._resourceData; } set { this._resourceData = value; } }

        ResourceUpdateDto _resourceData;

        /// <summary>
        /// The home character defaults to id 1 until something sets it.
        /// </summary>
        int _homeCharaId = 1;

        public int homeCharaId {
            get { return this._homeCharaId; }
            set { this._homeCharaId = value; }
        }

        public CharaDetailDto CharaDetailDto { get; set; }
        public MFes CurrentMFes { get; set; }     // 出撃中のイベントのm_fes_idを保存する

        //動作確認でデータ取得通信を行う
        public IEnumerator GetCommonIfEditorAndNull() {
            if (_playerData == null && Application.isEditor) {
                // This passes no callback, so the downloaded DTO is not stored in _userData here.
                yield return new AuthDownloadApi().ConnectAndWait<AuthDownloadDto>(null);
            }
            yield break;
        }

        /// <summary>
        /// データをnullだったら取って来る
        /// </summary>
        /// <param name="callback"></param>
        public IEnumerator GetCommonIfNull(System.Action<bool> callback) {
            // The request is skipped only when _playerData is already set, yet the result is
            // written to _userData.
            if (_playerData != null) {
                if (callback != null) {
                    callback(true);
                }
                yield break;
            }
            var isSuccess = false;
            // The lambda captures isSuccess. The callback reads it only after the yield, once the
            // request has completed.
            yield return new AuthDownloadApi().ConnectAndWait<AuthDownloadDto>((suc, dto) => {
                isSuccess = suc;
                _userData = dto;
            });
            if (callback != null) {
                callback(isSuccess);
            }
        }

        /// <summary>
        /// データをnull以外だったら強制的に取得し直す
        /// </summary>
        /// <param name="callback"></param>
        public IEnumerator UpdateCommonForciblyIfNotNull(System.Action<bool> callback) {
            // The request is skipped only when all three fields are null, as they are after
            // DeleteAllUserData. _commonData starts non-null, so the request is normally sent.
            if (_playerData == null && _userData == null && _commonData == null) {
                if (callback != null) {
                    callback(true);
                }
                yield break;
            }
            var isSuccess = false;
            yield return new AuthDownloadApi().ConnectAndWait<AuthDownloadDto>((suc, dto) => {
                isSuccess = suc;
                _userData = dto;
            });
            if (callback != null) {
                callback(isSuccess);
            }
        }

        /// <summary>
        /// This holds the unscaled real time of the last Update. Recovery timers therefore advance
        /// in real seconds, whatever Time.timeScale is.
        /// </summary>
        private float prevFrameRealTime;

        protected override void Awake() {
            base.Awake();
            prevFrameRealTime = Time.realtimeSinceStartup;
        }

        void Update() {
            if (playerData == null) {
                // The timestamp is refreshed while there is no player data. Otherwise the first
                // delta after data arrives would include the time spent waiting.
                prevFrameRealTime = Time.realtimeSinceStartup;
                return;
            }
            float delta = Time.realtimeSinceStartup - prevFrameRealTime;
            // max_recovery_time is the remaining seconds until the value is full. It is reduced by
            // the frame's delta and clamped at 0.
            playerData.lp.max_recovery_time = Mathf.Max(0, playerData.lp.max_recovery_time - delta);
            playerData.sp.max_recovery_time = Mathf.Max(0, playerData.sp.max_recovery_time - delta);
            // Current is derived as the max minus the number of recovery intervals still pending.
            // For example, max_lp 10, recovery_time 60 and max_recovery_time 125 give ceil(125/60)
            // = 3, so current becomes 7. It is rewritten only while below the max and when it
            // differs from the derived value.
            if (playerData.lp.current < playerData.max_lp && (playerData.lp.current != playerData.max_lp - Mathf.Ceil(playerData.lp.max_recovery_time / playerData.lp.recovery_time))) {
                playerData.lp.current = playerData.max_lp - Mathf.CeilToInt(playerData.lp.max_recovery_time / playerData.lp.recovery_time);
            }
            if (playerData.sp.current < playerData.max_sp && (playerData.sp.current != playerData.max_sp - Mathf.Ceil(playerData.sp.max_recovery_time / playerData.sp.recovery_time))) {
                playerData.sp.current = playerData.max_sp - Mathf.CeilToInt(playerData.sp.max_recovery_time / playerData.sp.recovery_time);
            }
            // Once the timer reaches 0 while still below the max, the timer is zeroed and the
            // value is filled.
            if (playerData.lp.current < playerData.max_lp && playerData.lp.max_recovery_time <= 0) {
                playerData.lp.max_recovery_time = 0;
                playerData.lp.current = playerData.max_lp;
            }
            if (playerData.sp.current < playerData.max_sp && playerData.sp.max_recovery_time <= 0) {
                playerData.sp.max_recovery_time = 0;
                playerData.sp.current = playerData.max_sp;
            }

            // The time is recorded at the end, so the next frame's delta covers exactly one frame.
            prevFrameRealTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// ユーザーデータをまだ取得していなかったらデータを最新へ更新する
        /// </summary>
        /// <returns>The user data if null.</returns>
        public IEnumerator RequestUserDataIfNull(System.Action<bool> callback) {
            // Fetches directly, so a missing _userData is requested even when _playerData is set.
            if (_userData != null) {
                if (callback != null) {
                    callback(true);
                }
                yield break;
            }
            var isSuccess = false;
            yield return new AuthDownloadApi().ConnectAndWait<AuthDownloadDto>((suc, dto) => {
                isSuccess = suc;
                _userData = dto;
            });
            if (callback != null) {
                callback(isSuccess);
            }
        }

        public void DeleteAllUserData()
        {
            // _resourceData, _homeCharaId, CharaDetailDto and CurrentMFes are left untouched. A
            // null _commonData makes CustomUrlSchemeManager return early.
            _playerData = null;
            _userData = null;
            _commonData = null;
        }

        /// <summary>
        /// Each entry is a UnityEvent tied to one GameObject, so listeners can be dropped when
        /// their owner is destroyed.
        /// </summary>
        private List<Quaritro.Model.UnityEventWithGameObject> onCardListChangedEvents = new List<Quaritro.Model.UnityEventWithGameObject>();

        /// <summary>
        /// カードリストが変更されたら呼びたいコールバックを追加する
        /// </summary>
        /// <param name="action"></param>
        public void AddOnCardListChangedListener(GameObject gameObject, UnityAction action)
        {
            // Entries whose GameObject has been destroyed are pruned. Any earlier registration for
            // the same GameObject is also removed, so each object keeps at most one action.
            onCardListChangedEvents.RemoveAll(ev => ev.gameObject == null || ev.gameObject == gameObject);
            Quaritro.Model.UnityEventWithGameObject ev = new Quaritro.Model.UnityEventWithGameObject {
                gameObject = gameObject
            };
            ev.AddListener(action);
            onCardListChangedEvents.Add(ev);
        }

        public void InvokeCardListChangedEvent()
        {
            // Destroyed owners compare equal to null in Unity, so they are pruned here before the
            // remaining events are invoked.
            onCardListChangedEvents.RemoveAll(ev => ev.gameObject == null);
            onCardListChangedEvents.ForEach(ev => { ev.Invoke(); });
        }

        /// <summary>
        /// イベント情報をキャッシュする。
        /// 引数のmFesIdが、キャッシュしておいたm_fes_idと違う場合は入れ替える
        /// </summary>
        /// <param name="mFesId"></param>
        public void CacheMFesDataIfNull( int mFesId, bool isRevival = false) {
            // When the same id is already cached, the call returns at once, and isRevival is not
            // updated either.
            if (CurrentMFes != null && CurrentMFes.m_fes_id == mFesId) {
                return;     // 既に一致するイベントをキャッシュ済みの場合処理しない
            }
            if (isRevival) {    // 復刻イベントの場合、復刻専用のIDを保持させるためマスタを参照せず、IDのみを登録する
                // A revival event stores only its id, and all other fields keep their defaults.
                CurrentMFes = new MFes() { m_fes_id = mFesId };
            }
            else {
                MFesGetDao dao = new MFesGetDao();
                dao.AddParameter(mFesId);
                CurrentMFes = dao.Read<MFes>().FirstOrDefault();
            }
            CurrentMFes.isRevival = isRevival;
        }
        
        public void CacheMFesDataIfNull(MFes mFes, bool isRevival = false) {
            if (CurrentMFes != null && CurrentMFes.m_fes_id == mFes.m_fes_id) {
                return;     // 既に一致するイベントをキャッシュ済みの場合処理しない
            }
            // The caller's instance is stored by reference, so setting isRevival also changes the
            // object the caller holds.
            CurrentMFes = mFes;
            CurrentMFes.isRevival = isRevival;
        }
    }
}
