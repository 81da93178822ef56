using DG.Tweening;
using Cyvatix.Package;
using UI.Add;
using UI.Animation;
using UI.Animation.SD;
using UI.OpeningEnding;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Debug = UI.Debug;

using LitJson;

using System.Xml.Serialization;





using Cyvatix.Package.Loader;
using ScriptCompiler;


using ScriptEngine;
using ScriptEngine.ForProgrammer.Converter;
using ScriptEngine.ForProgrammer.Converter.Jsx;
using ScriptEngine.ForProgrammer.Jsx;
using ScriptEngine.ForProgrammer.Standard;
using ScriptEngine.ForProgrammer.Standard.JsonExpression;

namespace ScriptEngine {
    /// <summary>
    /// Has no members, so an instance holds no state and offers nothing beyond what every object
    /// has.
    /// </summary>
    public class PackageManager {
    }
}
