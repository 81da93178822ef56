/*
 * A plain public class, not a Unity component, with no fields, methods or state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

using LitJson;

using System.Xml.Serialization;







using ScriptEngine;

namespace ScriptEngine {
    public class PackageManager {
    }
}
