// The start: does the engine's part of running the app. It runs the BeforeSceneLoad hooks, starts
// the local server stand-in, loads build scene 0 and ticks frames; for each scene of the start chain
// it creates the objects that the scene would hold and that its scripts look up (scenes are not
// written). It prints the scene loads and the app's own log lines.
using System;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

Engine.Reset();
Engine.EchoLog = true;
using var server = new LocalServer();
SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"== scene {scene.buildIndex}: {scene.name}");

Engine.SceneContents["Bootstrap"] = _ => new GameObject("Bootstrap").AddComponent<BootstrapManager>().goToScene = "Splash";
Engine.SceneContents["Splash"] = _ => new GameObject("Splash").AddComponent<SplashScreenManager>();
Action<Scene> updateScene = _ =>
{
    var updater = new GameObject("Update Operator").AddComponent<UpdateOperator>();
    updater.updateStatusText = new GameObject("Status").AddComponent<TextMeshProUGUI>();
    updater.checkForUpdates = false;
    updater.nextSceneAfterUpdate = "LoginScreen";
};
Engine.SceneContents["UpdateScene"] = updateScene;
Engine.SceneContents["Update_Desktop"] = updateScene;

Engine.RunInitializeHooks(typeof(BootstrapManager).Assembly, RuntimeInitializeLoadType.BeforeSceneLoad);
SceneManager.LoadScene(0);
bool reached = Engine.RunUntil(() => SceneManager.GetActiveScene().name == "LoginScreen", 60f);
Engine.RunFrames(3);
Engine.Quit();
Console.WriteLine(reached ? "Start chain done: sign-in scene reached." : "Start chain stopped before the sign-in scene.");
return reached ? 0 : 1;
