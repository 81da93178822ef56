/*
 * Each frame, copies the target's scale and one hundredth of its position. For example, a position
 * of 200 becomes 2.
 */
using UnityEngine;

namespace Quaritro.MilkHall
{
    public class MapScaler : MonoBehaviour
    {
        [SerializeField] private Transform _target;

        private void Update()
        {
            transform.localScale = _target.localScale;
            transform.localPosition = _target.localPosition * 0.01f;
        }
    }
}
