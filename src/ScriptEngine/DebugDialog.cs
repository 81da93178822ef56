/*
 * An internal MonoBehaviour component that declares no fields, methods or behavior.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using ScriptEngine;

namespace ScriptEngine {
    internal class DebugDialog : MonoBehaviour {
    }
}
