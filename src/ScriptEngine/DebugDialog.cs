using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using ScriptEngine;
using ScriptEngine.ForProgrammer.Converter;
using ScriptEngine.ForProgrammer.Converter.Jsx;
using ScriptEngine.ForProgrammer.Jsx;

namespace ScriptEngine {
    /// <summary>
    /// Empty component; adding it to a GameObject adds no behaviour.
    /// </summary>
    internal class DebugDialog : MonoBehaviour {
    }
}
