// Stand-in for the DTT bubble-shooter kit (vendor, customized by the app: its manager maps each
// bubble colour to the app's own SpriteInfo and draws grid bubbles through the app's renderer).
// Compiled with the app (Program.csproj), not in Stubs.csproj, because those members name own types.
// A plain hex grid, no physics: a shot is traced in steps from the manager's place (the turret's),
// off the side walls, into a cell; groups of three pop with what then hangs free. The input is
// raised when a test or the Player drives it.
using System;
using System.Collections.Generic;
using System.Linq;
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

    /// <summary>The colours are laid in rows of `columns` from the top; the grid is `rows` deep, and a bubble settling past it fails the round.</summary>
    public class BubbleShooterConfig : ScriptableObject
    {
        public Color[] colors = new Color[0];
        public int columns = 8;
        public int rows = 12;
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

        /// <summary>Filled in the inspector (here by the scene's builder): what draws the grid's bubbles, and their view.</summary>
        public AdventGridRenderer gridRenderer;
        public AdventBubbleController bubblePrefab;
        const float Size = 0.6f, RowHeight = Size * 0.866f;
        /// <summary>Seconds from a shot until it settles and the turret holds the next bubble.</summary>
        const float ReloadDelay = 0.5f;
        const int PointsPerBubble = 10;
        readonly Dictionary<Vector2Int, AdventBubbleController> grid = new Dictionary<Vector2Int, AdventBubbleController>();
        int score;
        bool ended;

        public void StartGame(BubbleShooterConfig config)
        {
            this.config = config;
            foreach (AdventBubbleController view in grid.Values) Destroy(view.gameObject);
            grid.Clear();
            score = 0;
            ended = false;
            for (int i = 0; i < config.colors.Length; i++) Place(new Vector2Int(i % config.columns, i / config.columns), new ColoredBubble(config.colors[i]), Instantiate(bubblePrefab));
            Turret = new Turret();
            Initialized?.Invoke();
            Started?.Invoke();
            Turret.Reload(NextBubble());
        }

        public void Restart() => StartGame(config);

        public void ShootTurret(Vector2 direction)
        {
            if (Turret?.Bubble == null) return;
            Turret turret = Turret;
            Bubble bubble = turret.Bubble;
            turret.Shoot(direction);
            StartCoroutine(Settle(turret, bubble, Trace(direction)));
        }

        System.Collections.IEnumerator Settle(Turret turret, Bubble bubble, Vector2Int? cell)
        {
            yield return new WaitForSeconds(ReloadDelay);
            if (turret != Turret) yield break;
            if (cell != null)
            {
                // The app's flying view of the shot becomes the grid's bubble.
                Place(cell.Value, bubble, FindObjectsOfType<AdventBubbleController>().FirstOrDefault(c => c.Bubble == bubble) ?? Instantiate(bubblePrefab));
                Pop(cell.Value);
            }
            if (!ended) turret.Reload(NextBubble());
        }

        Vector2 Centre(Vector2Int cell) => (Vector2)transform.position + new Vector2((cell.x + cell.y % 2 / 2f - (config.columns - 0.5f) / 2f) * Size, (config.rows - cell.y) * RowHeight);

        IEnumerable<Vector2Int> Beside(Vector2Int cell) => from dx in new[] { -1, 0, 1 } from dy in new[] { -1, 0, 1 }
            let n = new Vector2Int(cell.x + dx, cell.y + dy)
            where !n.Equals(cell) && n.x >= 0 && n.x < config.columns && n.y >= 0 && Vector2.Distance(Centre(n), Centre(cell)) < Size * 1.1f
            select n;

        /// <summary>Steps along the shot, bouncing off the side walls, to the free cell beside the first bubble it meets, or on the top row.</summary>
        Vector2Int? Trace(Vector2 direction)
        {
            Vector2 p = transform.position, d = direction.normalized;
            float wall = (config.columns - 0.5f) / 2f * Size, top = Centre(new Vector2Int(0, 0)).y;
            for (int step = 0; step < 2000; step++, p += d * Size / 4f)
            {
                if (Mathf.Abs(p.x - transform.position.x) > wall) d.x = Mathf.Sign(transform.position.x - p.x) * Mathf.Abs(d.x);
                Vector2 at = p;
                var met = grid.Keys.Where(c => Vector2.Distance(Centre(c), at) < Size).OrderBy(c => Vector2.Distance(Centre(c), at)).ToList();
                if (met.Count == 0 && p.y < top) continue;
                IEnumerable<Vector2Int> free = met.Count > 0 ? Beside(met[0]) : Enumerable.Range(0, config.columns).Select(x => new Vector2Int(x, 0));
                return free.Where(c => !grid.ContainsKey(c)).OrderBy(c => Vector2.Distance(Centre(c), at)).Cast<Vector2Int?>().FirstOrDefault();
            }
            return null;
        }

        void Place(Vector2Int cell, Bubble bubble, AdventBubbleController view)
        {
            view.Movement.enabled = false;
            view.transform.position = transform.position;
            view.Initialize(this, gridRenderer, bubble);
            gridRenderer.Render(bubble, view, Centre(cell) - (Vector2)transform.position);
            grid[cell] = view;
        }

        /// <summary>The cells reached from the starts through bubbles that match.</summary>
        HashSet<Vector2Int> Reach(IEnumerable<Vector2Int> starts, Func<Vector2Int, bool> match)
        {
            var reached = new HashSet<Vector2Int>(starts);
            var open = new Queue<Vector2Int>(reached);
            while (open.Count > 0)
                foreach (Vector2Int n in Beside(open.Dequeue()))
                    if (grid.ContainsKey(n) && match(n) && reached.Add(n)) open.Enqueue(n);
            return reached;
        }

        /// <summary>A group of three or more of the settled bubble's colour pops, then whatever hangs free drops.</summary>
        void Pop(Vector2Int cell)
        {
            Color? colour = (grid[cell].Bubble as ColoredBubble)?.Color;
            HashSet<Vector2Int> group = Reach(new[] { cell }, c => (grid[c].Bubble as ColoredBubble)?.Color == colour);
            int popped = 0;
            if (group.Count >= 3)
            {
                HashSet<Vector2Int> held = Reach(grid.Keys.Where(c => c.y == 0 && !group.Contains(c)), c => !group.Contains(c));
                foreach (Vector2Int gone in grid.Keys.Where(c => !held.Contains(c)).ToList())
                {
                    Destroy(grid[gone].gameObject);
                    grid.Remove(gone);
                    popped++;
                }
                score += popped * PointsPerBubble;
                Advent.Core.EventManager.instance.DispatchEvent(HexagonGrid.POPPED_BUBBLES_KEY, popped);
            }
            if (grid.Count == 0) End(true);
            else if (grid.ContainsKey(cell) && cell.y >= config.rows) End(false);
        }

        void End(bool hasWon)
        {
            ended = true;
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
