// The host's part of the engine: starts the game as Unity would and takes the text commands.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class PlayerHost
    {
        static readonly Assembly Game = typeof(CyviRen.SceneControllerBase).Assembly;

        // Runs the game's start: the before-load methods, the first scene, the after-load methods.
        public static void Start(string firstScene)
        {
            foreach (var pair in SceneTable.Scenes) EngineHost.sceneTable[pair.Key] = pair.Value;
            foreach (var pair in SceneTable.Sprites) EngineHost.sceneSprites[pair.Key] = pair.Value;
            foreach (var pair in SceneTable.Objects) EngineHost.sceneObjects[pair.Key] = pair.Value;
            foreach (var pair in SceneTable.ClipEvents) EngineHost.sceneClipEvents[pair.Key] = pair.Value;
            foreach (var array in SceneTable.Arrays.Values.SelectMany(a => a)) EngineHost.sceneArrays[array.Key] = array.Value;
            foreach (var nested in SceneTable.Nested.Values.SelectMany(n => n)) EngineHost.sceneNested.Add(nested);
            foreach (var held in SceneTable.Holds.Values.SelectMany(h => h)) EngineHost.sceneHolds[held.Key] = held.Value;
            foreach (var held in SceneTable.ChildHolds.Values.SelectMany(a => a)) EngineHost.sceneChildHolds[held.Key] = held.Value;
            foreach (var prefab in SceneTable.Prefabs.Values.SelectMany(a => a)) EngineHost.scenePrefabs.Add(prefab);
            foreach (var topLeft in SceneTable.TopLeft.Values.SelectMany(a => a)) EngineHost.sceneTopLeft.Add(topLeft);
            foreach (var name in SceneTable.Names.Values.SelectMany(a => a)) EngineHost.sceneNames[name.Key] = name.Value;
            foreach (var parent in SceneTable.Parents.Values.SelectMany(a => a)) EngineHost.sceneParents[parent.Key] = parent.Value;
            foreach (var value in SceneTable.Values.Values.SelectMany(a => a)) EngineHost.sceneValues[value.Key] = value.Value;
            foreach (var entries in SceneTable.Entries.Values.SelectMany(a => a)) EngineHost.sceneEntries[entries.Key] = entries.Value;
            foreach (var click in SceneTable.Clicks.Values.SelectMany(a => a)) EngineHost.sceneClicks[click.Key] = click.Value;
            foreach (var same in SceneTable.Same.Values.SelectMany(a => a)) EngineHost.sceneSame.Add(same);
            foreach (var shared in SceneTable.Shared.Values.SelectMany(a => a)) EngineHost.sceneShared[shared.Key] = shared.Value;
            foreach (var grouped in SceneTable.ToggleGroups.Values.SelectMany(a => a)) EngineHost.sceneToggleGroups[grouped.Key] = grouped.Value;
            foreach (var pair in SceneTable.Steps) EngineHost.sceneSteps[pair.Key] = pair.Value;
            // The game's clips end with the Anim_End event that AnimationEventCommon receives.
            if (!EngineHost.blankClipEndEvents.Contains("Anim_End")) EngineHost.blankClipEndEvents.Add("Anim_End");
            EngineHost.LoadSceneNow(firstScene, false, () => RunInitializeMethods(load => load != RuntimeInitializeLoadType.AfterSceneLoad));
            RunInitializeMethods(load => load == RuntimeInitializeLoadType.AfterSceneLoad);
            EngineHost.Frame();
        }

        static void RunInitializeMethods(Func<RuntimeInitializeLoadType, bool> when)
        {
            foreach (var type in Game.GetTypes())
                foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a != null && when(a.loadType) && !m.ContainsGenericParameters) m.Invoke(null, null);
                }
        }

        // Runs one command line; answers what it prints, or null for quit.
        public static string Execute(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2);
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "": return "";
                case "wait": EngineHost.RunSeconds(float.Parse(arg, CultureInfo.InvariantCulture)); return "";
                case "tree": return Tree();
                case "tap":
                    if (InputLocked()) return "input is locked\n";
                    return Tap(arg) ? "" : "no active object named or reading '" + arg + "'\n";
                case "drag":
                    if (InputLocked()) return "input is locked\n";
                    var nd = arg.Split(' ');
                    return nd.Length > 2 && Drag(string.Join(" ", nd.Take(nd.Length - 2)), float.Parse(nd[nd.Length - 2], CultureInfo.InvariantCulture), float.Parse(nd[nd.Length - 1], CultureInfo.InvariantCulture))
                        ? "" : "no active object with a drag handler named or reading '" + arg + "'\n";
                case "type":
                    var nt = arg.Split(new[] { ' ' }, 2);
                    return Type(nt[0], nt.Length > 1 ? nt[1] : "") ? "" : "no active InputField named '" + nt[0] + "'\n";
                case "quit": return null;
                default: return "unknown command: " + parts[0] + " (wait SECONDS, tree, tap NAME-OR-TEXT[#N], drag NAME-OR-TEXT DX DY, type NAME TEXT, quit)\n";
            }
        }

        static System.Collections.Generic.IEnumerable<(GameObject go, int depth)> Walk(Transform t, int depth)
        {
            if (!t.gameObject.activeInHierarchy) yield break;
            yield return (t.gameObject, depth);
            for (int i = 0; i < t.childCount; i++)
                foreach (var x in Walk(t.GetChild(i), depth + 1)) yield return x;
        }
        static System.Collections.Generic.IEnumerable<(GameObject go, int depth)> Active()
        {
            return EngineHost.RootObjects().SelectMany(r => Walk(r.transform, 0));
        }

        // Looks without adding: GetComponent on a blank prefab's copy would add the component.
        static T Get<T>(GameObject go) where T : Component { return go.GetComponents<T>().FirstOrDefault(); }

        public static string Tree()
        {
            var sb = new StringBuilder();
            foreach (var (go, depth) in Active())
            {
                sb.Append(' ', depth * 2).Append(go.name);
                var text = Get<Text>(go);
                if (text != null) sb.Append(" \"").Append(text.text).Append('"');
                var button = Get<Button>(go);
                if (button != null) sb.Append(button.interactable ? " [Button]" : " [Button disabled]");
                var toggle = Get<Toggle>(go);
                if (toggle != null) sb.Append(toggle.isOn ? " [Toggle on]" : " [Toggle off]");
                var input = Get<InputField>(go);
                if (input != null) sb.Append(" [InputField \"").Append(input.text).Append("\"]");
                sb.Append('\n');
            }
            return sb.ToString();
        }

        // A name may be led by its parents' names, "Parent/Child", where two objects share a name; "NAME#N" is the Nth of those that match.
        public static GameObject Find(string nameOrText)
        {
            int at = nameOrText.LastIndexOf('#'), n = 1;
            if (at > 0 && int.TryParse(nameOrText.Substring(at + 1), out n)) nameOrText = nameOrText.Substring(0, at); else n = 1;
            return Active().Select(x => x.go).Where(g => g.name == nameOrText || Get<Text>(g)?.text == nameOrText || PathEndsWith(g, nameOrText)).Skip(n - 1).FirstOrDefault();
        }

        static bool PathEndsWith(GameObject go, string path)
        {
            var names = path.Split('/');
            if (names.Length < 2) return false;
            var t = go.transform;
            for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != names[i]) return false;
            return true;
        }

        // The game turns its EventSystem off while a transition runs; taps go nowhere then.
        public static bool InputLocked()
        {
            return EventSystem.current == null && UnityEngine.Object.FindObjectsOfType<EventSystem>(true).Length > 0;
        }

        // A pointer click on the object: down, up and click, each to its first handler up the hierarchy.
        public static bool Tap(string nameOrText)
        {
            var found = Find(nameOrText);
            if (found == null) return false;
            // The click lands on the first handler up the hierarchy; where the scene's blank
            // placeholders put it beside the text instead (a cell's button and its label), the
            // nearest one within the enclosing object takes it.
            var go = found;
            for (var t = found.transform; t != null && ExecuteEvents.GetEventHandler<IPointerClickHandler>(go) == null; t = t.parent)
                go = t.GetComponentsInChildren<Component>().Where(c => c is IPointerClickHandler && (!(c is Behaviour b) || b.isActiveAndEnabled)).Select(c => c.gameObject).FirstOrDefault() ?? go;
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler) ?? go;
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
            EngineHost.Frame();
            return true;
        }

        // A finger drag by (dx, dy) screen points on the first drag handler up the object's hierarchy (a scroll view): it begins,
        // moves in one frame, is held still a frame (no glide) and is let go, with no click; the first press handler up the
        // hierarchy (a flick input) is pressed where the finger starts and released where it ends.
        public static bool Drag(string nameOrText, float dx, float dy)
        {
            var found = Find(nameOrText);
            var go = ExecuteEvents.GetEventHandler<IDragHandler>(found);
            var press = ExecuteEvents.GetEventHandler<IPointerDownHandler>(found);
            if (go == null && press == null) return false;
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerDrag = go, dragging = go != null };
            if (press != null) ExecuteEvents.Execute(press, data, ExecuteEvents.pointerDownHandler);
            if (go != null) ExecuteEvents.Execute(go, data, ExecuteEvents.initializePotentialDrag);
            if (go != null) ExecuteEvents.Execute(go, data, ExecuteEvents.beginDragHandler);
            foreach (var delta in new[] { new Vector2(dx, dy), Vector2.zero })
            {
                data.delta = delta;
                data.position += delta;
                if (go != null) ExecuteEvents.Execute(go, data, ExecuteEvents.dragHandler);
                EngineHost.Frame();
            }
            if (go != null) ExecuteEvents.Execute(go, data, ExecuteEvents.endDragHandler);
            if (press != null) ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
            EngineHost.Frame();
            return true;
        }

        public static bool Type(string name, string text)
        {
            var input = Active().Select(x => Get<InputField>(x.go)).FirstOrDefault(i => i != null && i.name == name);
            if (input == null) return false;
            input.ActivateInputField();
            input.text = text;
            input.DeactivateInputField();
            EngineHost.Frame();
            return true;
        }
    }
}
