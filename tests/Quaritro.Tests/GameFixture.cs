// The shared start of the game (once per process) and the steps the tests take through it: scenes, taps, time, logs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Player;
using RALDATOR.UpperView;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quaritro.Tests
{
    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    public class GameFixture
    {
        public GameFixture()
        {
            var dir = Path.Combine(Path.GetTempPath(), "quaritro-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("PLAYER_DATA_DIR", dir);
            Application.logMessageReceived += (message, stack, type) => Game.Logs.Add(type == LogType.Exception ? message + " " + stack : message);
            PlayerHost.Start("SampleTop");
            Game.Wait(1);
        }
    }

    public static class Game
    {
        public static readonly List<string> Logs = new List<string>();

        public static void Wait(float seconds)
        {
            PlayerHost.Execute("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static void Tap(string nameOrText)
        {
            Assert.Equal("", PlayerHost.Execute("tap " + nameOrText));
        }

        public static bool Shows(string nameOrText)
        {
            return PlayerHost.Find(nameOrText) != null;
        }

        public static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // Moves to the scene through the game's own transition and runs it until the scene has appeared.
        // prepare runs on the scene's objects just before their OnEnterScene, where a scene would have its settings.
        public static void Goto(SceneType scene, Action prepare = null)
        {
            Assert.True(Arrives(scene, () => SceneTransitionManager.GotoScene(scene), prepare: prepare),
                "scene " + scene + " did not appear; last log: " + string.Join(" | ", Logs.Skip(Math.Max(0, Logs.Count - 3))));
            Wait(0.5f);
        }

        // Runs the action and then frames until the transition it starts has brought the scene to its appear step.
        public static bool Arrives(SceneType scene, Action action, float seconds = 20f, Action prepare = null)
        {
            var appeared = false;
            UnityEngine.Events.UnityAction onEnter = () => { if (SceneTransitionManager.currentScene == scene) prepare?.Invoke(); };
            UnityEngine.Events.UnityAction onAppear = () => appeared = SceneTransitionManager.currentScene == scene;
            SceneTransitionManager.onEnterScene.AddListener(onEnter);
            SceneTransitionManager.onAppearScene.AddListener(onAppear);
            try
            {
                action();
                return EngineHost.RunUntil(() => appeared, seconds);
            }
            finally
            {
                SceneTransitionManager.onEnterScene.RemoveListener(onEnter);
                SceneTransitionManager.onAppearScene.RemoveListener(onAppear);
            }
        }

        public static bool RunUntil(Func<bool> condition, float seconds = 10f)
        {
            return EngineHost.RunUntil(condition, seconds);
        }

        // Sets a scene-set value (a serialized field the scene would fill) where the class offers no other way.
        public static void SetField(object target, string field, object value)
        {
            var type = target.GetType();
            FieldInfo f = null;
            for (var t = type; t != null && f == null; t = t.BaseType)
                f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            Assert.True(f != null, type.Name + " has no field " + field);
            f.SetValue(target, value);
        }

        public static T GetField<T>(object target, string field)
        {
            FieldInfo f = null;
            for (var t = target.GetType(); t != null && f == null; t = t.BaseType)
                f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            Assert.True(f != null, target.GetType().Name + " has no field " + field);
            return (T)f.GetValue(target);
        }

        public static string TextOf(string name)
        {
            var go = PlayerHost.Find(name);
            Assert.True(go != null, "no active object " + name);
            return go.GetComponent<UnityEngine.UI.Text>().text;
        }

        // A pointer click on the object itself: down, up and click, as a finger would give.
        public static void Click(GameObject go)
        {
            var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left };
            UnityEngine.EventSystems.ExecuteEvents.ExecuteHierarchy(go, data, UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
            UnityEngine.EventSystems.ExecuteEvents.ExecuteHierarchy(go, data, UnityEngine.EventSystems.ExecuteEvents.pointerUpHandler);
            UnityEngine.EventSystems.ExecuteEvents.ExecuteHierarchy(go, data, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
            EngineHost.Frame();
        }

        // The sample's own back button (the game's navigation bar above it has one too).
        public static void Back()
        {
            Click(Child(UnityEngine.Object.FindObjectOfType<CyviRen.SceneControllerBase>(), "backButton"));
        }

        public static GameObject Child(Component parent, string name)
        {
            var found = parent.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == name);
            Assert.True(found != null, parent.name + " has no child " + name);
            return found.gameObject;
        }

        public static bool Logged(string message)
        {
            return Logs.Any(l => l.Contains(message));
        }
    }
}
