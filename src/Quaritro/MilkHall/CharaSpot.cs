/*
 * Represents one map position that holds at most one character. ShowCharacter records the id,
 * loads the character under this transform at the shared hall scale, raises its sorting order by
 * the inspector margin and starts the animation chosen by the spot type. DestroyCharacter removes
 * the character and marks the spot empty again. Every animation played here uses the pose set in
 * the inspector, so only body and face vary per call. Other code reads the type, talk position id
 * and balloon position to match talk data to this spot.
 */
using UnityEngine;

namespace Quaritro.MilkHall
{
    public class CharaSpot : MonoBehaviour
    {

        [SerializeField] private int _orderInLayerMargin;

        [SerializeField] private CharaSDController.PoseType _poseType;
        [SerializeField] private CharaSpotType _spotType;
        [SerializeField] private int _talkPositionId;
        [SerializeField] private int[] _specificMotionCharaIds;
        [SerializeField] private BalloonPositionType _balloonPosition;
        



        public CharaSDController.PoseType poseType { get { return _poseType; } }
        public CharaSpotType spotType { get { return _spotType; } }
        public int talkPositionId { get { return _talkPositionId; } }
        public int[] specificMotionCharaIds { get { return _specificMotionCharaIds; } }
        public BalloonPositionType balloonPosition { get { return _balloonPosition; } }


        private CharaSDController _charaSD;
        public CharaSDController charaSd { get { return _charaSD; } }
        /// <summary>
        /// -1 means the spot is empty. DestroyCharacter sets it back to this value.
        /// </summary>
        private int _charaId = -1;
        public int charaId { get { return _charaId; } }

        /// <summary>
        /// The previous character is not removed here, so callers such as MapController.SetData
        /// call DestroyCharacter first to avoid two loaded characters under one spot.
        /// </summary>
        public void ShowCharacter(int charaId)
        {
            _charaId = charaId;

            var scale = new Vector3(MilkHallSettings.CHARA_SCALE, MilkHallSettings.CHARA_SCALE, 1);
            _charaSD = CharaSDLoader.Load(charaId, transform, scale);
            // Adds the per-spot margin to the loaded character's sorting order so overlapping
            // spots can draw in a chosen order.
            _charaSD.AddOrderInLayer(_orderInLayerMargin);

            PlayInitialAnimation();
        }

        public void DestroyCharacter()
        {
            _charaId = -1;
            if (_charaSD != null)
            {
                Destroy(_charaSD.gameObject);
                _charaSD = null;
            }
        }

        /// <summary>
        /// Does nothing when no character is loaded, so it is harmless on an empty spot.
        /// </summary>
        public void PlayAnimation(CharaSDController.BodyType body, CharaSDController.FaceType face)
        {
            if (_charaSD != null)
            {
                _charaSD.PlayAnimation(_poseType, body, face);
            }
        }

        /// <summary>
        /// Specific spots use the specific body and face. Pair spots start already talking. Every
        /// other type idles with the basic face.
        /// </summary>
        public void PlayInitialAnimation()
        {
            if (_spotType == CharaSpotType.Specific)
            {
                PlayAnimation(CharaSDController.BodyType.Specific, CharaSDController.FaceType.Specific);
            }
            else if (_spotType == CharaSpotType.Pair)
            {
                PlayAnimation(CharaSDController.BodyType.Talk, CharaSDController.FaceType.Basic);
            }
            else
            {
                PlayAnimation(CharaSDController.BodyType.Idle, CharaSDController.FaceType.Basic);
            }
        }
    }
}
