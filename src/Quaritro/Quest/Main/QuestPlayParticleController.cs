using UnityEngine;

namespace Quaritro.Quest.Main
{
    /// <summary>
    /// Moves the synchronized object with the building camera, shifted by a fixed offset from where
    /// it stood when synchronizing started.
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
			// The offset applies to the captured base plus the camera's movement since synchronizing
			// started, so the object follows the camera.
			if (_synchroFlag)
			{
				var nextPositionX = _basePositionX + (_buildingCamera.transform.localPosition.x - _targetBasePositionX) + _addPositionX;
				var nextPositionZ = _basePositionZ + (_buildingCamera.transform.localPosition.z - _targetBasePositionZ) + _addPositionZ;

				_synchronizeObject.transform.localPosition = new Vector3(nextPositionX, _synchronizeObject.transform.localPosition.y, nextPositionZ);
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
