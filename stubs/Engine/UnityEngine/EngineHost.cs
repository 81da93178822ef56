// The host's side of the engine stand-in: what the Player (and tests) use to load scenes and run frames.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Scene name -> the controller class that scene holds.
        public static readonly Dictionary<string, Type> sceneTable = new Dictionary<string, Type>();
        // Scene name -> the names of the sprites of its art that the code looks up by name.
        public static readonly Dictionary<string, string[]> sceneSprites = new Dictionary<string, string[]>();
        // Scene name -> the components of its other objects that the code reaches without a field (through their own Instance), or that no field holds.
        public static readonly Dictionary<string, Type[]> sceneObjects = new Dictionary<string, Type[]>();
        public static bool quitRequested { get; internal set; }
        // The animation events a blank clip sends when it ends (the game's clips are art the host lacks).
        public static readonly List<string> blankClipEndEvents = new List<string>();
        // Scene name -> the trigger or state whose blank clip carries animation events -> those events, sent when that clip ends.
        public static readonly Dictionary<string, Dictionary<string, string[]>> sceneClipEvents = new Dictionary<string, Dictionary<string, string[]>>();
        // "Class._field" -> how many blank entries a scene- or prefab-held array of that field holds (the entries the code indexes).
        public static readonly Dictionary<string, int> sceneArrays = new Dictionary<string, int>();
        // "Class._field" of a scene's object that sits in a blank object of its own: the code shows or hides it through its parent,
        // or fills that parent with its copies and clears it of all but it.
        public static readonly HashSet<string> sceneNested = new HashSet<string>();
        // "Class._field" of a scene's object -> the components it holds beside the field's own, which the code takes from it (GetComponent).
        public static readonly Dictionary<string, Type[]> sceneHolds = new Dictionary<string, Type[]>();
        // "Class._field" -> the components of its children that the code finds among them (one child each, in order).
        public static readonly Dictionary<string, Type[]> sceneChildHolds = new Dictionary<string, Type[]>();
        // "Class._field" -> a prefab (an asset the code copies), though its name does not say so.
        public static readonly HashSet<string> scenePrefabs = new HashSet<string>();
        // "Class._field" -> a blank RectTransform of that field lies along its parent's top edge from its top-left corner (pivot and anchors at the top).
        public static readonly HashSet<string> sceneTopLeft = new HashSet<string>();
        // "Class._field" -> the name the scene gives the field's object, where the code finds it by that name.
        public static readonly Dictionary<string, string> sceneNames = new Dictionary<string, string>();
        // "Class._field" -> the class's field whose object holds that field's object in the scene.
        public static readonly Dictionary<string, string> sceneParents = new Dictionary<string, string>();
        // "Class._field._member" -> a number or flag a scene sets on the component of that field (a selector's capacity), or on a
        // component the object holds (sceneHolds); "Class._member" -> on the class's own component.
        public static readonly Dictionary<string, object> sceneValues = new Dictionary<string, object>();
        // "Class._field" of a list -> the fields ("Class._field", that class on its object or up its parents) whose objects' components are its entries.
        public static readonly Dictionary<string, string[]> sceneEntries = new Dictionary<string, string[]>();
        // "Class._field" of a Button -> the class's method that the scene's OnClick list calls (a persistent call: copies keep it).
        public static readonly Dictionary<string, string> sceneClicks = new Dictionary<string, string>();
        // "Class._field" -> the field holds the component of its type on the class's own object, not a blank child.
        public static readonly HashSet<string> sceneSame = new HashSet<string>();
        // "Class._field" -> the class's field whose object already holds, among its children, the one component of that field's type both reach.
        public static readonly Dictionary<string, string> sceneShared = new Dictionary<string, string>();
        // "Class._field" of a Toggle (or of an object holding one) -> the class whose object holds the ToggleGroup the scene puts it in.
        public static readonly Dictionary<string, Type> sceneToggleGroups = new Dictionary<string, Type>();
        // Scene name -> a clip (trigger) of the scene's animation -> what it switches on, one a time the clip ends, in turn:
        // "Class._field" (that field's object) or "Class" (that component, held off until then).
        public static readonly Dictionary<string, Dictionary<string, string[]>> sceneSteps = new Dictionary<string, Dictionary<string, string[]>>();

        // Loads a scene at once; beforeObjects runs once the scene is active and before its objects wake.
        public static void LoadSceneNow(string sceneName, bool additive = false, Action beforeObjects = null)
        {
            SceneManager.LoadNow(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single, beforeObjects);
        }
        public static void Frame() { Runtime.Tick(); }
        public static void RunFrames(int count) { for (int i = 0; i < count; i++) Runtime.Tick(); }
        public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / Runtime.FrameTime - 1e-3)); }
        // Runs frames until the condition holds or the time runs out; tells whether it held.
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            int frames = (int)Math.Ceiling(maxSeconds / Runtime.FrameTime);
            for (int i = 0; i < frames; i++) { if (condition()) return true; Runtime.Tick(); }
            return condition();
        }
        public static GameObject[] RootObjects() { return Runtime.Roots().ToArray(); }
    }
}
