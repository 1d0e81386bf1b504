/*
 * Runs a Mahjong solitaire game: it lays out grid cells for the chosen board, deals tile types
 * onto them in same-type pairs, and then handles clicks, matching, undo and redo, hints, shuffling
 * and guide highlighting. The game rules read the tiles array, indexed by column x, layer y and
 * row z, where a null cell means empty; a matched tile's cell is nulled at once, but its
 * GameObject stays for a second. Start, or ResetBoard after ClearBoard, must run SetupBoard before
 * SpawnTiles, since spawning draws from the cells SetupBoard collects. A match updates the move
 * history, TilesToGo and OnMatchEvent listeners, and can end the game through Win or Lose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Advent.Core;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach the live manager; a later Awake overwrites it.
    /// </summary>
    public static GameManager Instance;

    /// <summary>
    /// Grid indexed [x, layer, row]; each board build allocates 15 by 6 by 9. A cell holds the tile
    /// now on the board there or null, and CanRemove, FindMatch and the guides read only this
    /// array.
    /// </summary>
    public MahjongTile[,,] tiles;
    public GameObject tilePrefab;
    public Transform tileParent;
    /// <summary>
    /// Cells a board build marks to be filled; it is a set, so a cell listed twice is filled once.
    /// </summary>
    private HashSet<Vector3Int> turtlePositions;
    /// <summary>
    /// Deck of tile types, four per enum value, built once in Start and copied before each deal so
    /// the deck keeps its order.
    /// </summary>
    private List<MahjongTileType> tileIDs;

    /// <summary>
    /// First tile of a pending pair; null when nothing is selected.
    /// </summary>
    private MahjongTile selectedTile;

    [SerializeField]
    private Mahjong_EndPanel panelWin;

    [SerializeField]
    private Mahjong_EndPanel panelLose;

    [SerializeField]
    private List<Sprite> mahjongSprites;

    /// <summary>
    /// Most recent elapsed time read through CurrentTime; it keeps its value after the timer stops.
    /// </summary>
    public TimeSpan LastTime = TimeSpan.Zero;
    public TimeSpan EndTime = TimeSpan.Zero;

    [SerializeField]
    private Color colourSelected = Color.yellow;

    [SerializeField]
    private Color colourHint = Color.blue;

    /// <summary>
    /// Tiles on the board: SpawnTileAtPosition adds one per tile, a match subtracts two and
    /// ClearBoard zeroes it.
    /// </summary>
    public int TilesToGo = 0;

    private bool TimerStarted = false;
    private DateTime startTime = DateTime.MinValue;

    public bool BlockInput = false;

    /// <summary>
    /// Prefix of the PlayerPrefs key; the board index is appended, so board 0 uses MAHJONGBEST_0
    /// and each board keeps its own best time.
    /// </summary>
    string BestTimePlayerPrefKey = "MAHJONGBEST_";
    /// <summary>
    /// Best time in seconds; -1 means no saved record.
    /// </summary>
    float BestTime = -1;

    /// <summary>
    /// Match history. Entries before CurrentMoveIndex are applied; entries from it onward were
    /// undone and can be redone until a new match replaces them.
    /// </summary>
    public List<MahjongMove> Moves = new List<MahjongMove>();

    /// <summary>
    /// While set, matches and resets reapply the guide highlighting.
    /// </summary>
    bool GuideOn = false;

    // Returns the lastest state of the timer.
    public TimeSpan CurrentTime
    {
        get
        {
            // While running, each read recomputes elapsed time from startTime and caches it in
            // LastTime, so a stopped timer reports the last value read.
            if (TimerStarted)
            {
                LastTime = DateTime.Now - startTime;
                return LastTime;
            }
            else
            {
                return LastTime;
            }
        }
    }

    public TimeSpan finalTime;

    private void Awake()
    {
        Instance = this;
    }

    void StartTimer()
    {
        TimerStarted = true;
        startTime = DateTime.Now;
    }

    void ResetTimer()
    {
        // Stops the timer; the next click's StartTimer sets startTime again.
        TimerStarted = false;
        startTime = DateTime.Now;
    }

    void StopTimer()
    {
        // TimerStarted is cleared first, so CurrentTime returns the cached LastTime rather than a
        // fresh reading; Win and Lose read CurrentTime just before calling this, so that cached
        // value equals their final time.
        TimerStarted = false;
        EndTime = CurrentTime;
    }
    
    private void OnApplicationQuit()
    {
        // Drops all listeners when the application quits.
        OnMatchEvent = null;
    }

    private void Start()
    {
        tileIDs = new List<MahjongTileType>();
        foreach (MahjongTileType tileType in Enum.GetValues(typeof(MahjongTileType)))
        {
            for (int i = 0; i < 4; i++) // to have four of each tiled
            {
                tileIDs.Add(tileType);
            }
        }

        // Order matters: SetupBoard allocates tiles and fills turtlePositions, which SpawnTiles
        // needs, and FindScore reads the best time for the same board index.
        SetupBoard();
        SpawnTiles();
        FindScore();

    }

    /// <summary>
    /// Receives the new match count after each match, undo and ClearBoard; it is invoked directly,
    /// so a listener must be attached before any of these run.
    /// </summary>
    public Action<int> OnMatchEvent;

    public int CurrentMatches = 0;

    public OnboardingManager onboarding;

    /// <summary>
    /// Number of entries in Moves that are currently applied.
    /// </summary>
    private int CurrentMoveIndex;

    public void ResetBoard()
    {
        // ClearBoard destroys the tile objects, empties the history and nulls tiles before the new
        // board is allocated.
        ClearBoard();

        SetupBoard();
        SpawnTiles();

        FindScore();

        if (GuideOn)
        {
            RefreshGuides();
        }
        // Zeroes the cached time so the display starts from zero until the first click starts the
        // timer.
        LastTime = new TimeSpan();
        BlockInput = false;
    }

    void FindScore()
    {

        // Reset first so a board with no saved key does not keep the previous board's best.
        BestTime = -1;
        if (PlayerPrefs.HasKey(BestTimePlayerPrefKey + MahjongBoard.Selection.ToString()))
        {
            BestTime = PlayerPrefs.GetFloat(BestTimePlayerPrefKey + MahjongBoard.Selection.ToString());
        }
    }
    
    void SaveScore(float score)
    {
        PlayerPrefs.SetFloat(BestTimePlayerPrefKey + MahjongBoard.Selection.ToString(), score);
    }

    private void SetupBoard()
    {
        turtlePositions = new HashSet<Vector3Int>();
        // Only selections 0, 1 and 2 build a board; each allocates tiles and fills
        // turtlePositions.
        switch (MahjongBoard.Selection)
        {
            case 0:
                BuildFirstBoard();
                break;
            case 1:
                BuildSecondBoard();
                break;
            case 2:
                BuildThirdBoard();
                break;
        }
    }

    void BuildTestBoard()
    {
        // Lays out 13 cells: two rows of six on layer 2 and one cell above on layer 3, in a 15 by
        // 5 by 6 grid.
        tiles = new MahjongTile[15, 5, 6];

        AddLineOfTiles(3, 6, 2);
        AddLineOfTiles(4, 6, 2);
        AddLineOfTiles(4, 1, 3);

    }

    void BuildFirstBoard()
    {
        // Layer 0 holds eight rows, layer 1 six, layer 2 four, layer 3 two rows of two, and layer
        // 4 one cell at (7, 4, 4), the tile that CanRemove and OnTileClicked treat as locking the
        // four beneath it.
        tiles = new MahjongTile[15, 6, 9];
        //set out the way the "blocks" are laid out in the Level.
        AddLineOfTiles(1, 12, 0);

        AddLineOfTiles(2, 8, 0);

        AddLineOfTiles(3, 10, 0);

        AddLineOfTiles(4, 12, 0);

        AddLineOfTiles(5, 12, 0);

        AddLineOfTiles(6, 10, 0);

        AddLineOfTiles(7, 10, 0);

        AddLineOfTiles(8, 12, 0);

        AddLineOfTiles(2, 6, 1);

        AddLineOfTiles(3, 6, 1);

        AddLineOfTiles(4, 6, 1);

        AddLineOfTiles(5, 7, 1);

        AddLineOfTiles(6, 6, 1);

        AddLineOfTiles(7, 6, 1);

        AddLineOfTiles(3, 4, 2);

        AddLineOfTiles(4, 4, 2);

        AddLineOfTiles(5, 4, 2);

        AddLineOfTiles(6, 4, 2);

        AddLineOfTiles(4, 2, 3);

        AddLineOfTiles(5, 2, 3);

        AddLineOfTiles(5, 1, 4);
    }

    void BuildSecondBoard()
    {
        tiles = new MahjongTile[15, 6, 9];
        
        AddLineOfTiles(1, 14, 0);

        AddLineOfTiles(2, 12, 0);

        AddLineOfTiles(3, 10, 0);

        AddLineOfTiles(4, 6, 0);

        AddLineOfTiles(5, 6, 0);

        AddLineOfTiles(6, 10, 0);

        // A row of 13 starts at x = 7 - 6 = 1 and fills x 1 to 13, ending in the same column as
        // the rows of 14.
        AddLineOfTiles(7, 13, 0);

        AddLineOfTiles(8, 14, 0);

        AddLineOfTiles(2, 8, 1);

        AddLineOfTiles(3, 6, 1);

        AddLineOfTiles(4, 4, 1);

        AddLineOfTiles(5, 6, 1);

        AddLineOfTiles(6, 6, 1);

        AddLineOfTiles(7, 8, 1);

        AddLineOfTiles(3, 4, 2);

        AddLineOfTiles(4, 2, 2);

        AddLineOfTiles(5, 2, 2);

        AddLineOfTiles(6, 4, 2);

        AddLineOfTiles(4, 2, 3);

        AddLineOfTiles(5, 2, 3);

        AddLineOfTiles(5, 1, 4);
    }

    void BuildThirdBoard()
    {
        tiles = new MahjongTile[15, 6, 9];

        AddLineOfTiles(1, 6, 0);

        AddLineOfTiles(2, 8, 0);

        AddLineOfTiles(3, 12, 0);

        AddLineOfTiles(4, 14, 0);

        AddLineOfTiles(5, 14, 0);

        AddLineOfTiles(6, 12, 0);

        AddLineOfTiles(7, 8, 0);

        AddLineOfTiles(8, 6, 0);

        AddLineOfTiles(2, 8, 1);

        AddLineOfTiles(3, 12, 1);

        AddLineOfTiles(4, 12, 1);

        AddLineOfTiles(5, 12, 1);

        AddLineOfTiles(6, 10, 1);

        AddLineOfTiles(7, 8, 1);

        AddLineOfTiles(3, 4, 2);

        AddLineOfTiles(4, 6, 2);

        AddLineOfTiles(5, 6, 2);

        // An odd row of 5 starts at x = 7 - 2 = 5 and fills x 5 to 9, one column off from the rows
        // of 6, which fill x 4 to 9.
        AddLineOfTiles(6, 5, 2);

        AddLineOfTiles(4, 2, 3);

        AddLineOfTiles(5, 2, 3);

        AddLineOfTiles(5, 1, 4);
    }

    void Update()
    {
        // H and S are read before the onboarding and BlockInput checks, so hints and shuffles
        // still work while clicks are blocked.
        if (Input.GetKeyDown(KeyCode.H))
        {
            Hint();
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            Shuffle();
        }

        // During an onboarding first run, board clicks are ignored.
        if (onboarding != null)
        {
            if (onboarding.IsFirstRun)
            {
                return;
            }
        }

        if (!BlockInput)
        {
            if (Input.GetMouseButtonDown(0))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit))
                {
                    // A hit counts only if the object is still in the grid; matched tiles stay in
                    // the scene for a second after their cell is nulled, and clicks on them are
                    // dropped here.
                    if (DoubleArrayContains(hit.transform))
                    {
                        OnTileClicked(hit.transform.GetComponent<MahjongTile>());
                    }
                }
            }
        }
    }
    /// <summary>
    /// Scans every cell, 15 * 6 * 9 = 810 of them for the boards built here, comparing transforms.
    /// </summary>
    bool DoubleArrayContains(Transform transform)
    {
        for (int x = 0; x < tiles.GetLength(0); x++)
        {
            for (int y = 0; y < tiles.GetLength(1); y++)
            {
                for (int z = 0; z < tiles.GetLength(2); z++)
                {
                    var t = tiles[x, y, z];
                    if (t != null)
                    {
                        if (t.transform == transform)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// z = the depth location of the line of tiles; numTiles = the length of the line of tiles; y = the layer of the line
    /// </summary>
    void AddLineOfTiles(int z, int numTiles, int y)
    {
        // Example with width 15: numTiles 12 gives startX = 7 - 6 = 1, filling x 1 to 12; numTiles
        // 7 gives startX = 7 - 3 = 4, filling x 4 to 10.
        int startX = tiles.GetLength(0) / 2 - numTiles / 2; //to start the tiles exactly in the center

        // A line wider than the grid logs an error and adds no cells.
        if (startX < 0 || startX + numTiles > tiles.GetLength(0))
        {
            Debug.LogError("Invalid line of tiles. StartX: " + startX + ", numTiles: " + numTiles);
            return;
        }

        for (int i = startX; i < startX + numTiles; i++)
        {
            // z is stored one lower, so rows passed as 1 to 8 fill grid rows 0 to 7.
            turtlePositions.Add(new Vector3Int(i, y, z - 1));
        }
    }

    void SpawnTiles()
    {

        // The deck copy and the cells are both shuffled, then used two at a time: the type at each
        // even deck index goes onto two consecutive cells, so tiles are dealt in same-type pairs.
        List<MahjongTileType> shuffledTiles = new List<MahjongTileType>(tileIDs);
        ShuffleList(shuffledTiles);

        List<Vector3Int> shuffledPositions = new List<Vector3Int>(turtlePositions);
        ShuffleList(shuffledPositions);
        // Place tiles at random positions from the shuffled list
        for (int i = 0; i < shuffledTiles.Count; i += 2) // increment by 2 to pair tiles
        {
            Vector3Int randomPosition = shuffledPositions[i];
            MahjongTileType type = shuffledTiles[i];
            SpawnTileAtPosition(type, randomPosition);

            // After a pair, the loop breaks once no cell remains. With an odd cell count the last
            // cell gets a lone tile, and TryMatch counts one remaining tile as a win.
            if (i + 1 < shuffledPositions.Count)
            {
                Vector3Int randomPosition2 = shuffledPositions[i + 1];
                SpawnTileAtPosition(type, randomPosition2);
                if (i + 2 >= shuffledPositions.Count)
                {
                    break;
                }
            }
            else
            {
                i += 2;
                if (i >= shuffledPositions.Count)
                {
                    break;
                }
            }
        }

    }

    void SpawnTileAtPosition(MahjongTileType type, Vector3Int position)
    {
        // Grid-to-world spacing is 1.14 per column, 0.01 per layer and 1.52 per row; cell (7, 4,
        // 4) maps to (7.98, 0.04, 6.08), then the layer-4 offset moves it to (7.13, 0.04, 5.58).
        Vector3 gridSize = new Vector3(1.14f, 0.01f, 1.52f);
        Vector3 spawnPosition = new Vector3(position.x * gridSize.x, position.y * gridSize.y, position.z * gridSize.z);
     
        // Layers 1 to 4 are nudged in x and z by fixed per-layer offsets, and layer 0 gets none;
        // Shuffle repeats this table, so the two must change together.
        switch (position.y)
        {
            case 4:
                spawnPosition += new Vector3(-0.85f, 0f, -0.5f);
                break;
            case 3:
                spawnPosition += new Vector3(-0.26f, 0, 0.27f);
                break;
            case 2:
                spawnPosition += new Vector3(-0.17f, 0, 0.18f);
                break;
            case 1:
               spawnPosition += new Vector3(-0.1f, 0, 0.09f);
                break;
        }

        MahjongTile newTile = Instantiate(tilePrefab, spawnPosition, Quaternion.identity, tileParent).GetComponent<MahjongTile>();
        newTile.id = type;
        newTile.position = position;
        newTile.gameObject.name = $"{position.x} {position.y} {position.z}";
        // The sprite is chosen by comparing its name with the enum value's name; with no match,
        // SetPicture is not called.
        foreach (var item in mahjongSprites)
        {
            if (item.name == type.ToString())
            {
                newTile.SetPicture(item);
                break;
            }
        }
        // Writing the cell is what makes the tile clickable and visible to the rules; UndoMove
        // relies on this to restore removed tiles as new objects.
        tiles[position.x, position.y, position.z] = newTile;
        TilesToGo++;
    }

    /// <summary>
    /// Fisher–Yates shuffle: each step swaps index n with a random index from 0 to n, since
    /// Random.Range excludes its int upper bound.
    /// </summary>
    void ShuffleList<T>(List<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = UnityEngine.Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    /// <summary>
    /// A tile is free when the cell above it is empty and it is in column 0 or has an empty
    /// neighbour at x - 1 or x + 1 in the same layer and row. Example: a layer-0 tile at x 5, with
    /// tiles at x 4 and x 6, stays blocked until one of them is matched. Column 0 is tested first,
    /// so x - 1 is never read below zero.
    /// </summary>
    public bool CanRemove(MahjongTile tile)
    {
        // Check if solid on top of tile or if it is shuttered behind another tile.
        if (tiles[tile.position.x, tile.position.y + 1, tile.position.z] != null)
        {
            return false;
        }

        // Board 1 special cases
        if (tile.position.x == 6 || tile.position.x == 7)
        {
            if (tile.position.y == 3)
            {

                if (tiles[7, 4, 4] != null && tile != tiles[7, 4, 4])
                {
                    return false;
                }
            }
        }

        if (tile.position.x == 0 || tiles[tile.position.x - 1, tile.position.y, tile.position.z] == null || tiles[tile.position.x + 1, tile.position.y, tile.position.z] == null)
        {
            return true;
        }
        return false;
    }

    void ShowIncorrectTile(MahjongTile tile)
    {
        var oldState = tile.GetCurrentState;

        tile.SetHighlight(TileHighlightState.Incorrect);
        MahjongAudioManager.Instance.PlayClipMismatch();
        // After 0.3 s the Incorrect highlight is undone: with guides on, a tile not marked free
        // goes back to Hidden.
        StartCoroutine(HandleAfterDelay(0.3f, () =>
        {
            if (GuideOn)
            {
                tile.SetHighlight(tile.GuideOn ? TileHighlightState.Normal :  TileHighlightState.Hidden) ;
            }
            else
            {
                tile.SetHighlight(TileHighlightState.Normal);
            }
        }
        ));
    }

    public void OnTileClicked(MahjongTile tile)
    {
        // The first click on a board starts the timer. With nothing selected, a free tile becomes
        // the selection; with a selection, clicking it again deselects it, and clicking another
        // tile tries to match the pair.
        if (!TimerStarted)
        {
            StartTimer();
        }

        if (selectedTile == null)
        {
            //disable input for locked tiles
            if (tile.position.x == 6 || tile.position.x == 7)
            {
                if (tile.position.y == 3)
                {
                    if (tiles[7, 4, 4] != null && tile != tiles[7, 4, 4])
                    {
                        ShowIncorrectTile(tile);
                        return;
                    }
                }
            }

            if (CanRemove(tile))
            {
                selectedTile = tile;

                tile.SetHighlight(TileHighlightState.Selected);
                MahjongAudioManager.Instance.PlayTileSelect();
            }
            else if (tile != null)
            {
                ShowIncorrectTile(tile);
            }
        }
        else
        {
            // Clicking the selected tile again clears the selection without a match attempt.
            if (selectedTile == tile)
            {
                tile.SetHighlight(TileHighlightState.Normal);
                MahjongAudioManager.Instance.PlayTileDeselect();
                selectedTile = null;
                return;
            }

            //disable input for locked tiles
            if (tile.position.x == 6 || tile.position.x == 7)
            {
                if (tile.position.y == 3)
                {
                    if (tiles[7, 4, 4] != null && tile != tiles[7, 4, 4])
                    {
                        ShowIncorrectTile(tile);
                        return;
                    }
                }
            }

            // On a mismatch the selection stays and only the second tile flashes; on a match
            // TryMatch clears selectedTile.
            TryMatch(selectedTile, tile);
        }
    }

    public void UndoMove()
    {
        // Undo respawns both tiles of the last applied move as new GameObjects at their recorded
        // cells, because the originals were destroyed; SpawnTileAtPosition also adds them back to
        // TilesToGo. The entry stays in Moves so RedoMove can replay it.
        if (CurrentMoveIndex > 0)
        {

            // Restore the tiles of the last move, then decrement the move index
            MahjongMove move = Moves[CurrentMoveIndex - 1];
            SpawnTileAtPosition(move.tileType, move.firstLocation);
            SpawnTileAtPosition(move.tileType, move.secondLocation);

            CurrentMoveIndex--;
            CurrentMatches--;
            OnMatchEvent.Invoke(CurrentMatches);
        }
    }

    public void RedoMove()
    {
        // Redo replays Moves[CurrentMoveIndex] through TryMatch with newMove false, so nothing is
        // appended and only the index advances. Both recorded cells must still hold tiles, as they
        // do right after an undo.
        if (Moves.Count > CurrentMoveIndex)
        {
            MahjongMove move = Moves[CurrentMoveIndex];
            TryMatch(tiles[move.firstLocation.x, move.firstLocation.y, move.firstLocation.z], tiles[move.secondLocation.x, move.secondLocation.y, move.secondLocation.z], false);
        }
    }

    public void TryMatch(MahjongTile tile1, MahjongTile tile2, bool newMove = true)
    {
        // A pair is removed only when the ids match and both tiles are free.
        if (tile1.id == tile2.id && CanRemove(tile1) && CanRemove(tile2))
        {
            tile1.isMatched = true;
            tile2.isMatched = true;

            // Cells are nulled at once, so later rule checks treat the tiles as gone while the
            // objects stay visible until the delayed Destroy.
            tiles[tile1.position.x, tile1.position.y, tile1.position.z] = null;
            tiles[tile2.position.x, tile2.position.y, tile2.position.z] = null;

            tile1.SetHighlight(TileHighlightState.Correct);
            tile2.SetHighlight(TileHighlightState.Correct);

            if (newMove)
            {
                // If current move index is < than total Move, it means that a previous move was undo and it should be overwritten.
                if (CurrentMoveIndex != Moves.Count)
                {
                    // Example: with 5 moves and CurrentMoveIndex 3 after two undos, this keeps
                    // moves 0 to 2, and the new match becomes entry 3.
                    Moves = Moves.GetRange(0, CurrentMoveIndex);
                }
                Moves.Add(new MahjongMove(tile1.id, tile1.position, tile2.position));
            }
            CurrentMoveIndex++;
            CurrentMatches++;

            OnMatchEvent.Invoke(CurrentMatches);

            // Win fires at one or zero tiles left, so a lone tile from an odd deal counts. Lose is
            // checked only when exactly two remain and FindMatch finds no free matching pair.
            TilesToGo -= 2;
            if (TilesToGo <= 1)
            {
                Win();
            }
            else if (TilesToGo == 2 && FindMatch()[0] == null)
            {
                Lose();
            }

            // Destroy waits 1 s so the Correct highlight can be seen.
            StartCoroutine(HandleAfterDelay(1f, () =>
            {
                Destroy(tile1.gameObject);
                Destroy(tile2.gameObject);
            }));
            MahjongAudioManager.Instance.PlayClipMatch();
            guidedPieces.Remove(tile1);
            guidedPieces.Remove(tile2);

            if (GuideOn)
            {
                RefreshGuides();
            }

            selectedTile = null;
        }
        else if (selectedTile != null) //prevents animations playing for repeated tiles when the player hasnt selected 2 yet.
        {
            ShowIncorrectTile(tile2);
        }
    }

    public void DebugMakeNextMove()
    {
        // Plays any available match; when none exists it shuffles and calls itself again until a
        // shuffle yields a match.
        var match = FindMatch();
        if (match[0] != null)
        {
            var tile1 = match[0];
            var tile2 = match[1];
            TryMatch(tile1, tile2);
        }
        else
        {
            Shuffle();
            DebugMakeNextMove();
        }
    }

    /// <summary>
    /// Runs OnComplete once after delay seconds of scaled game time.
    /// </summary>
    IEnumerator HandleAfterDelay(float delay, Action OnComplete)
    {
        yield return new WaitForSeconds(delay);
        OnComplete();
    }
    void Win()
    {
        // finalTime is read while the timer still runs. It becomes the board's best when there was
        // no record or it is faster; a best of 120 s and a finish of 95.4 s stores 95.4. The win
        // panel then shows both times, the timer stops and input is blocked.
        finalTime = CurrentTime;
        if (BestTime == -1 || BestTime > finalTime.TotalSeconds)
        {
            SaveScore((float)finalTime.TotalSeconds);
            BestTime = (float)finalTime.TotalSeconds;
        }
        panelWin.SetPanel((float)finalTime.TotalSeconds, BestTime);
        StopTimer();
        BlockInput = true;
        MahjongAudioManager.Instance.PlayWinSound();
        EventManager.instance.DispatchEvent("VictoryAnimationTriggered", null);
    }

    void Lose()
    {
        // Same timing order as Win, but the best time is only shown, never saved.
        finalTime = CurrentTime;
        panelLose.SetPanel((float)finalTime.TotalSeconds, BestTime);
        StopTimer();
        BlockInput = true;

    }

    IEnumerator ExecuteAfterTime(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    public void SetBlockInput(bool b)
    {
        BlockInput = b;
    }

   public void ClearBoard()
    {
        //clear history
        Moves.Clear();
        // Resets history, counters and timer, sends 0 to OnMatchEvent listeners, destroys every
        // tile object still in the grid and nulls tiles; a board must be set up again before any
        // grid scan runs.
        CurrentMatches = 0;
        CurrentMoveIndex = 0;
        ResetTimer();

        selectedTile = null;
        OnMatchEvent.Invoke(CurrentMatches);
        //clear 3D array
        TilesToGo = 0;
        foreach (var tile in tiles)
        {
            if(tile != null)
            {
        Destroy(tile.gameObject);
            }
        }
        tiles = null;
    }


    MahjongTile[] FindMatch()
    {
        // Returns two distinct free tiles with the same id, or two nulls when no such pair exists.
        // The nested scans visit every cell for each free tile, up to 810 by 810 cell visits on a
        // 15 by 6 by 9 grid.
        MahjongTile[] tileArray = new MahjongTile[2];
        for (int x = 0; x < tiles.GetLength(0); x++)
        {
            for (int y = 0; y < tiles.GetLength(1); y++)
            {
                for (int z = 0; z < tiles.GetLength(2); z++)
                {
                    var tile1 = tiles[x, y, z];
                    if (tile1 != null)
                    {
                        if (CanRemove(tile1))
                        {
                            for (int newx = 0; newx < tiles.GetLength(0); newx++)
                            {
                                for (int newy = 0; newy < tiles.GetLength(1); newy++)
                                {
                                    for (int newz = 0; newz < tiles.GetLength(2); newz++)
                                    {
                                        var tile2 = tiles[newx, newy, newz];

                                        if (tile2 != null)
                                        {
                                            if (tile1 != tile2 && tile1.id == tile2.id && CanRemove(tile2))
                                            {
                                                tileArray[0] = tile1;
                                                tileArray[1] = tile2;

                                                break;
                                            }
                                        }//tile2 != null ends
                                    }
                                }
                            }
                        }//tile1 CanRemove ends
                    }
                }
            }
        }// for tiles ends

        return tileArray;
    }
    

    List<MahjongTile> FindAllMatch()
    {
        // Collects disjoint pairs of free same-id tiles, added two at a time, so entries 2k and
        // 2k+1 form a pair. A tile already listed is skipped on either side, and found limits each
        // first tile to one partner.
        List<MahjongTile> foundMatches = new List<MahjongTile>();
        for (int x = 0; x < tiles.GetLength(0); x++)
        {
            for (int y = 0; y < tiles.GetLength(1); y++)
            {
                for (int z = 0; z < tiles.GetLength(2); z++)
                {
                    var tile1 = tiles[x, y, z];
                    if (!foundMatches.Contains(tile1))
                    {
                        if (tile1 != null)
                        {
                            if (CanRemove(tile1))
                            {
                                bool found = false;
                                for (int newx = 0; newx < tiles.GetLength(0); newx++)
                                {
                                    for (int newy = 0; newy < tiles.GetLength(1); newy++)
                                    {
                                        for (int newz = 0; newz < tiles.GetLength(2); newz++)
                                        {
                                            var tile2 = tiles[newx, newy, newz];
                                            if (!found)
                                            {
                                                if (!foundMatches.Contains(tile2))
                                                {
                                                    if (tile2 != null)
                                                    {
                                                        if (tile1 != tile2 && tile1.id == tile2.id && CanRemove(tile2))
                                                        {
                                                            found = true;

                                                            foundMatches.Add(tile1);
                                                            foundMatches.Add(tile2);
                                                        }
                                                    }//tile2 != null ends
                                                }
                                            }
                                        }
                                    }
                                }
                            }//tile1 CanRemove ends
                        }
                    }
                }
            }
        }// for tiles ends

        return foundMatches;
    }

    List<MahjongTile> FindAllSelectable()
    {
        // Every tile CanRemove accepts, in x, y, z scan order; the guide methods use this list.
        List<MahjongTile> foundSelectable = new List<MahjongTile>();
        for (int x = 0; x < tiles.GetLength(0); x++)
        {
            for (int y = 0; y < tiles.GetLength(1); y++)
            {
                for (int z = 0; z < tiles.GetLength(2); z++)
                {
                    var tile1 = tiles[x, y, z];
                    if (tile1 != null)
                    {
                        if (CanRemove(tile1))
                        {
                            foundSelectable.Add(tile1);
                        }
                    } //tile1 null check ends
                }
            }
        }// for tiles ends

        return foundSelectable;
    }

    public void Hint()
    {
        // Marks one available pair with the Hint highlight; nothing changes when FindMatch finds
        // none.
        var pieces = FindMatch();
        if (pieces[0] != null)
        {
            var tile1 = pieces[0];
            var tile2 = pieces[1];

            tile1.SetHighlight(TileHighlightState.Hint);
            tile2.SetHighlight(TileHighlightState.Hint);
        }
    }

    public void Shuffle()
    {
        // Moves the tiles among the cells they already occupy, so the set of filled cells, and
        // with it which cells are free, stays the same; only which tile sits in which cell
        // changes. Guides are switched off for the move and back on if they were on, and any
        // selection is dropped.
        bool oldGuide = false;
        oldGuide = GuideOn;
        TurnOffGuides();
        List<MahjongTile> all = new List<MahjongTile>();
        // positions is filled in the same scan order as all, so positions[i] starts as all[i]'s
        // own cell; after the shuffle, all[i] moves there.
        List<Vector3Int> positions = new List<Vector3Int>();
        selectedTile = null;

        for (int x = 0; x < tiles.GetLength(0); x++)
        {
            for (int y = 0; y < tiles.GetLength(1); y++)
            {
                for (int z = 0; z < tiles.GetLength(2); z++)
                {
                    var tile1 = tiles[x, y, z];
                    if (tile1 != null)
                    {
                        all.Add(tile1);
                        positions.Add(new Vector3Int(x, y, z));
                    }
                }
            }
        }// for tiles ends

        // Same Fisher–Yates swap as ShuffleList, but it uses System.Random instead of Unity's
        // generator.
        System.Random rng = new System.Random();
        int n = all.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            var value = all[k];
            all[k] = all[n];
            all[n] = value;
        }


        for (int i = 0; i < all.Count; i++)
        {
            var pos = positions[i];
            var tile = all[i];
            tiles[pos.x, pos.y, pos.z] = tile;
            tile.position = pos;
            // Same grid-to-world mapping and layer offsets as SpawnTileAtPosition.
            Vector3 gridSize = new Vector3(1.14f, 0.01f, 1.52f);
            Vector3 spawnPosition = new Vector3(pos.x * gridSize.x, pos.y * gridSize.y, pos.z * gridSize.z);
            switch (pos.y)
            {
                case 4:
                    spawnPosition += new Vector3(-0.85f, 0f, -0.5f);
                    break;
                case 3:
                    spawnPosition += new Vector3(-0.26f, 0, 0.27f);
                    break;
                case 2:
                    spawnPosition += new Vector3(-0.17f, 0, 0.18f);
                    break;
                case 1:
                    spawnPosition += new Vector3(-0.1f, 0, 0.09f);
                    
                    break;
            }
            tile.transform.position = spawnPosition;
            
            tile.SetSortingOrder();
            tile.SetHighlight(TileHighlightState.Normal);
            if (oldGuide)
            {
                GuideOn = true;
                RefreshGuides();
            }
        }
    }

    List<MahjongTile> guidedPieces = new List<MahjongTile>();

    public void ToggleGuide()
    {
        if (GuideOn)
        {
            TurnOffGuides();
        }
        else
        {
            ShowGuide();
        }
    }

    public void ShowGuide()
    {
        // Hides every tile that is not free and sets GuideOn on free tiles without changing their
        // highlight; RefreshGuides differs by also setting free tiles back to Normal.
        GuideOn = true;

        var selectablePieces = FindAllSelectable();

        for (int x = 0; x < tiles.GetLength(0); x++)
        {
            for (int y = 0; y < tiles.GetLength(1); y++)
            {
                for (int z = 0; z < tiles.GetLength(2); z++)
                {
                    var tile = tiles[x, y, z];
                    if (tile != null)
                    {
                        if (!selectablePieces.Contains(tile))
                        {
                            tile.SetHighlight(TileHighlightState.Hidden);
                            tile.GuideOn = false;
                        }
                        else //if can be selected
                        {
                            tile.GuideOn = true;
                        }
                    }
                }
            }
        }
    }

    public void TurnOffGuides()
    {
        // Sets every tile on the board back to Normal, which also clears Hint highlights.
        GuideOn = false;

        for (int x = 0; x < tiles.GetLength(0); x++)
        {
            for (int y = 0; y < tiles.GetLength(1); y++)
            {
                for (int z = 0; z < tiles.GetLength(2); z++)
                {
                    var tile = tiles[x, y, z];
                    if (tile != null)
                    {
                        tile.SetHighlight(TileHighlightState.Normal);
                        tile.GuideOn = false; 
                    }
                }
            }
        }
    }

    void RefreshGuides()
    {
        // Recomputes the free tiles after a match, reset or shuffle and reapplies Hidden or
        // Normal; tile.GuideOn keeps the result so ShowIncorrectTile can restore the right state.
        var selectablePieces = FindAllSelectable();

        for (int x = 0; x < tiles.GetLength(0); x++)
        {
            for (int y = 0; y < tiles.GetLength(1); y++)
            {
                for (int z = 0; z < tiles.GetLength(2); z++)
                {
                    var tile = tiles[x, y, z];
                    if (tile != null)
                    {
                        if (!selectablePieces.Contains(tile))
                        {
                            tile.SetHighlight(TileHighlightState.Hidden);
                            tile.GuideOn = false;
                        }
                        else //if can be selected
                        {
                            tile.SetHighlight(TileHighlightState.Normal);
                            tile.GuideOn = true;
                        } 
                    }
                }
            }
        }
    }
}

/// <summary>
/// One applied match, with the shared tile type and the two cells it cleared; that is enough for
/// UndoMove to respawn both tiles and for RedoMove to find them again.
/// </summary>
public class MahjongMove
{
    public MahjongTileType tileType;
    public Vector3Int firstLocation;
    public Vector3Int secondLocation;

    public MahjongMove(MahjongTileType _type, Vector3Int first, Vector3Int second)
    {
        tileType = _type;
        firstLocation = first;
        secondLocation = second;
    }
}
