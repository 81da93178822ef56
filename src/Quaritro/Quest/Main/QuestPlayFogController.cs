/*
 * Copies both fog distances into the global RenderSettings every frame, so a change to either
 * field takes effect on the next frame.
 */
using UnityEngine;

namespace Quaritro.Quest.Main
{
    public class QuestPlayFogController : MonoBehaviour
    {
        public float _fogStartDistance;
        [SerializeField] public float _fogEndDistance;

        void Update()
        {
            RenderSettings.fogStartDistance = _fogStartDistance;
            RenderSettings.fogEndDistance = _fogEndDistance;
        }
    }
}
