/*
 * Moves a target object to a fixed X/Z offset from the local position captured by StartMove, and
 * re-applies that position every frame until StopMove is called. StartMove must run first so that
 * a base position exists.
 */
using UnityEngine;

namespace Quaritro.Quest.Main
{
    public class QuestPlayCumulateMoveController : MonoBehaviour
    {
		[SerializeField] GameObject _targetObject;
		[SerializeField] float _addPositionX;
		[SerializeField] float _addPositionZ;

        bool _moveFlag;

        float _basePositionX;
        float _basePositionZ;

        void Update()
        {
			if (_moveFlag)
			{
                var nextPositionX = _basePositionX + _addPositionX;
				var nextPositionZ = _basePositionZ + _addPositionZ;

                // Y is always forced to 0. The offset is not added again each frame: base (2, 5)
                // with offset (1, -1) gives (3, 0, 4) on every frame.
                _targetObject.transform.localPosition = new Vector3(nextPositionX, 0, nextPositionZ);
			}
        }

        public void StartMove()
        {
            _basePositionX = _targetObject.transform.localPosition.x;
            _basePositionZ = _targetObject.transform.localPosition.z;
            _moveFlag = true;
        }

        public void StopMove()
        {
            _moveFlag = false;
        }
    }
}
