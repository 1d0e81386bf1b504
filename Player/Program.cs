// The start: does the engine's part of running the app. It runs the BeforeSceneLoad hooks, starts
// the local server stand-in, loads build scene 0 and ticks frames; each scene of the start chain
// holds what SceneContents.cs builds (scenes are not written). It prints the scene loads and the
// app's own log lines, and stops on the sign-in page, ready for input.
using System;
using Advent.Core;
using StandIn;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;

Engine.Reset();
Engine.EchoLog = true;
using var server = new LocalServer();
SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"== scene {scene.buildIndex}: {scene.name}");
Prefabs.Register();
Scenes.Register();

Engine.RunInitializeHooks(typeof(BootstrapManager).Assembly, RuntimeInitializeLoadType.BeforeSceneLoad);
SceneManager.LoadScene(0);
bool reached = Engine.RunUntil(() => SceneManager.GetActiveScene().name == "LoginScreen", 60f);
// The sign-in scene checks the app shields, then shows its landing page; its continue button opens the sign-in page.
var continueButton = GameObject.Find("Continue")?.GetComponent<UnityEngine.UI.Button>();
reached = reached && Engine.RunUntil(() => continueButton.interactable, 30f);
if (reached) continueButton.onClick.Invoke();
reached = reached && Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<SignInPage>().GetComponent<CanvasGroup>().interactable, 30f);
Engine.Quit();
Console.WriteLine(reached ? "Start chain done: the sign-in page is open, ready for input." : "Start chain stopped before the sign-in page.");
return reached ? 0 : 1;
