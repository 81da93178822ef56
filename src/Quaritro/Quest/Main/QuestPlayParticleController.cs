using UnityEngine;

namespace Quaritro.Quest.Main
{
    /// <summary>
    /// Shifts the synchronized object by a fixed offset from where it stood when synchronizing
    /// started.
    /// </summary>
    public class QuestPlayParticleController : MonoBehaviour
    {
		[SerializeField] GameObject _buildingCamera;
		[SerializeField] GameObject _synchronizeObject;
		[SerializeField] float _addPositionX;
		[SerializeField] float _addPositionZ;

        bool _synchroFlag;

		float _basePositionX;
		float _basePositionZ;

		float _targetBasePositionX;
		float _targetBasePositionZ;

        void Update()
		{
			// The offset applies to the captured base, so the position stays fixed rather than
			// drifting.
			if (_synchroFlag)
			{
				var nextPositionX = _basePositionX + _addPositionX;
				var nextPositionZ = _basePositionZ + _addPositionZ;

				_synchronizeObject.transform.localPosition = new Vector3(nextPositionX, 0, nextPositionZ);
			}
		}

		public void StartSynchronize()
		{
			_basePositionX = _synchronizeObject.transform.localPosition.x;
			_basePositionZ = _synchronizeObject.transform.localPosition.z;

			_targetBasePositionX = _buildingCamera.transform.localPosition.x;
			_targetBasePositionZ = _buildingCamera.transform.localPosition.z;

			_synchroFlag = true;
		}

		public void StopSynchronize()
		{
			_synchroFlag = false;
		}
    }
}
