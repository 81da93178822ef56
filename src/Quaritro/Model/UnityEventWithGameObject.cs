/*
 * A parameterless UnityEvent that also carries a public GameObject reference.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Quaritro.Model
{
    public class UnityEventWithGameObject : UnityEvent
    {
        public GameObject gameObject;
    }
}
