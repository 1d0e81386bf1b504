global using Start;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>
    /// Each test starts on an empty engine, with the app's statics as on entering play, the
    /// prefabs the host holds registered under their Resources paths, and a fresh data folder.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected static readonly Assembly App = typeof(LoaderManager).Assembly;
        LocalServer server;
        readonly string startDirectory = Environment.CurrentDirectory;
        protected LocalServer Server => server ??= new LocalServer();
        protected readonly List<(string name, object data)> Events = new List<(string, object)>();

        protected AppTest()
        {
            Engine.Reset();
            Engine.ReloadDomain(App);
            Prefabs.Register();
        }

        public void Dispose()
        {
            server?.Dispose();
            Environment.CurrentDirectory = startDirectory;
        }

        protected static void Hooks() => Engine.RunInitializeHooks(App, RuntimeInitializeLoadType.BeforeSceneLoad);

        /// <summary>Records every dispatch of the named events.</summary>
        protected void Listen(params string[] names)
        {
            foreach (string name in names) EventManager.instance.AddEventListener(name, e => Events.Add((name, e)));
        }

        /// <summary>Sets a serialized field, as the engine's loader does from the scene file.</summary>
        public static void Set(object target, string field, object value) => Scenes.Set(target, field, value);
        public static T Get<T>(object target, string field) => Scenes.Get<T>(target, field);
        public static T Make<T>(string name, Component parent = null) where T : Component => Scenes.Make<T>(name, parent);

        public static void Click(Button button) => button.OnPointerClick(new PointerEventData(EventSystem.current));

        /// <summary>Makes the named scene hold what build creates when it loads.</summary>
        protected static void Scene(string name, Action build = null) => Engine.SceneContents[name] = _ => build?.Invoke();

        /// <summary>Loads a scene directly, as the editor's play button does, and runs its first frames.</summary>
        protected static void Open(string name)
        {
            SceneManager.LoadScene(name);
            Engine.RunFrames(2);
        }

        protected static string ActiveScene => SceneManager.GetActiveScene().name;

        /// <summary>The names of the clips played so far as one-shots on the app's SFX player.</summary>
        protected static List<string> SfxPlayed => Get<AudioSource>(SFXPlayer.instance, "sfxSource").OneShots.ConvertAll(c => c.name);

        /// <summary>A main camera at the origin looking down z, as a 2D game scene holds.</summary>
        protected static Camera MainCamera()
        {
            var camera = Make<Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            return camera;
        }

        /// <summary>Runs frames until the scene is active and the loader has finished.</summary>
        protected static bool ArriveAt(string scene) => Engine.RunUntil(() => ActiveScene == scene && !Get<bool>(LoaderManager.instance, "isLoading"));

        /// <summary>A day's "Play Game": from the main scene, SceneNavigator.GoToScene as the game transition calls it,
        /// through the loader and its freemium gate; true once the game's scene is open.</summary>
        protected static bool PlayGame(string scene)
        {
            Hooks();
            Open(SceneNavigator.mainScene.sceneName);
            SceneNavigator.GoToScene(scene);
            return ArriveAt(scene);
        }

        /// <summary>What a world scene holds for taps: event system, main camera, the saved-state manager and the interaction manager.</summary>
        protected static InteractiveObjectDataManager WorldInput(string file = "Homebase")
        {
            Make<EventSystem>("EventSystem");
            Make<Camera>("Main Camera").tag = "MainCamera";
            var data = Make<InteractiveObjectDataManager>("Scene Data");
            data.JSONFilename = file;
            Set(Make<InteractionManager>("Interaction"), "dataManager", data);
            return data;
        }

        /// <summary>A tap on a world object: the pointer pressed and released over it.</summary>
        protected static void Tap(Component target)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
            Input.Press(KeyCode.Mouse0);
            Engine.Frame();
            Input.Release(KeyCode.Mouse0);
            Engine.Frame();
        }

        /// <summary>A folder of its own for the test, made the current directory (the updater's install folder).</summary>
        protected static string InstallFolder()
        {
            string dir = Path.Combine(Application.temporaryCachePath, "..", "install");
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            return Environment.CurrentDirectory;
        }
    }
}
