// Stand-in for the DTT bubble-shooter kit (vendor, customized by the app: its manager maps each
// bubble colour to the app's own SpriteInfo). Compiled with the app (Program.csproj), not in
// Stubs.csproj, because that customized member names an own type. Plain: no grid, no physics;
// the game's events are raised when a test or the Player drives the manager and the input.
using System;
using System.Collections.Generic;
using Advent.Games.BubbleShooter;
using UnityEngine;

namespace DTT.BubbleShooter
{
    public class Bubble { }

    public class ColoredBubble : Bubble
    {
        public Color Color { get; }
        public ColoredBubble(Color color) { Color = color; }
    }

    public class BubbleShooterConfig : ScriptableObject
    {
        public Color[] colors = new Color[0];
    }

    public class BubbleShooterResult
    {
        public bool hasWon;
        public int score;
    }

    public static class HexagonGrid
    {
        public static string POPPED_BUBBLES_KEY = "BubbleShooter_PoppedBubbles";
    }

    /// <summary>Holds the loaded bubble; a shot hands it on and loads the next.</summary>
    public class Turret
    {
        public event Action<Bubble> Reloaded;
        public event Action<Bubble, Vector2> Shot;
        public Bubble Bubble { get; private set; }
        internal void Reload(Bubble next) { Bubble = next; Reloaded?.Invoke(next); }
        internal void Shoot(Vector2 direction) { Bubble shot = Bubble; Bubble = null; Shot?.Invoke(shot, direction); }
    }

    public class BubbleShooterManager : MonoBehaviour
    {
        public event Action Initialized;
        public event Action Started;
        public event Action<BubbleShooterResult> Finish;
        public event Action<BubbleShooterResult> Fail;
        public Turret Turret { get; private set; }
        /// <summary>Filled in the inspector (here by the scene's builder).</summary>
        public Dictionary<Color, SpriteInfo> SpriteDictionary = new Dictionary<Color, SpriteInfo>();
        BubbleShooterConfig config;

        public void StartGame(BubbleShooterConfig config)
        {
            this.config = config;
            Turret = new Turret();
            Initialized?.Invoke();
            Started?.Invoke();
            Turret.Reload(NextBubble());
        }

        public void Restart() => StartGame(config);

        /// <summary>Seconds from a shot until the turret holds the next bubble (the kit reloads once the shot settles).</summary>
        public float reloadDelay = 0.5f;

        public void ShootTurret(Vector2 direction)
        {
            if (Turret?.Bubble == null) return;
            Turret turret = Turret;
            turret.Shoot(direction);
            StartCoroutine(ReloadLater(turret));
        }

        System.Collections.IEnumerator ReloadLater(Turret turret)
        {
            yield return new WaitForSeconds(reloadDelay);
            if (turret == Turret) turret.Reload(NextBubble());
        }

        /// <summary>Stand-in call: shot bubbles popped in the grid; the customized kit tells the app
        /// through its event manager under POPPED_BUBBLES_KEY, with the count.</summary>
        public void PopBubbles(int count) => Advent.Core.EventManager.instance.DispatchEvent(HexagonGrid.POPPED_BUBBLES_KEY, count);

        /// <summary>Stand-in call: the round ends (the kit decides this from the grid).</summary>
        public void EndRound(bool hasWon, int score)
        {
            var result = new BubbleShooterResult { hasWon = hasWon, score = score };
            if (hasWon) Finish?.Invoke(result); else Fail?.Invoke(result);
        }

        Bubble NextBubble() => config == null || config.colors.Length == 0
            ? new Bubble() : new ColoredBubble(config.colors[UnityEngine.Random.Range(0, config.colors.Length)]);
    }
}

namespace DTT.BubbleShooter.Demo
{
    /// <summary>Aims with the mouse position (Hover) and shoots on a click (Perform).</summary>
    public class Controller
    {
        public event Action Perform;
        public event Action<Vector2> Hover;
        internal void Read()
        {
            Hover?.Invoke(Input.mousePosition);
            if (Input.GetMouseButtonUp(0)) Perform?.Invoke();
        }
    }

    public class InputManager : MonoBehaviour
    {
        public event Action ControllerInitialized;
        public Controller Controller { get; private set; }
        void Start() { Controller = new Controller(); ControllerInitialized?.Invoke(); }
        void Update() => Controller?.Read();
    }
}
