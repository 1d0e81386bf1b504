using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tile slider core: builds the numberOfRows x numberOfRows board from the chosen picture, one
/// BoardPiece per cell and one Tile per cell but the last, which starts empty; shuffles it by
/// legal slides; passes a click on a cell to its BoardPiece; counts moves, detects the win and,
/// on request, solves the board. It reports to UIScript (move count, timer, win).
/// </summary>
public class Controller : MonoBehaviour
{
    public static int numberOfRows { get; set; } = 3;
    public static int numberOfMoves;
    /// <summary>Tiles still sliding; clicks wait until it is 0 again.</summary>
    public static int canMoveCounter;
    /// <summary>The width of one cell in world units.</summary>
    public static float scaledBoardSize;
    public static float pieceMoveTime;
    /// <summary>The cell that holds no tile.</summary>
    public static BoardPiece emptyPiece;

    public UIScript uiScript;
    /// <summary>Prefabs of a tile (Tile and SpriteRenderer) and of a cell (BoardPiece, with its sounds).</summary>
    public GameObject tilePrefab;
    public GameObject boardPiecePrefab;
    /// <summary>The width of the whole board in world units.</summary>
    public float boardSize = 4f;
    public float moveTime = 0.15f;
    /// <summary>Random slides made from the solved board when a game starts.</summary>
    public int shuffleMoves = 150;

    public bool firstMoveMade;
    public Texture2D texture;

    private List<BoardPiece> pieces = new List<BoardPiece>();
    private List<Tile> tiles = new List<Tile>();
    private bool playing;
    private bool checkWin;
    private Coroutine solver;

    public void StartGame()
    {
        CancelAISolver();
        foreach (BoardPiece piece in pieces)
            if (piece != null) Destroy(piece.gameObject);
        foreach (Tile tile in tiles)
            if (tile != null) Destroy(tile.gameObject);
        pieces.Clear();
        tiles.Clear();

        int rows = numberOfRows;
        scaledBoardSize = boardSize / rows;
        pieceMoveTime = moveTime;
        canMoveCounter = 0;
        int side = texture.width / rows;

        for (int i = 0; i < rows * rows; i++)
        {
            int row = i / rows, col = i % rows;
            GameObject cell = Instantiate(boardPiecePrefab, transform);
            cell.name = "Piece " + i;
            cell.transform.position = CellPosition(row, col);
            BoxCollider2D box = cell.GetComponent<BoxCollider2D>();
            if (box == null) box = cell.AddComponent<BoxCollider2D>();
            box.size = new Vector2(scaledBoardSize, scaledBoardSize) / cell.transform.lossyScale.x;
            BoardPiece piece = cell.GetComponent<BoardPiece>();
            piece.pieceNumber = i;
            pieces.Add(piece);

            if (i == rows * rows - 1)
            {
                piece.currentTile = null;
                emptyPiece = piece;
                continue;
            }
            GameObject tileObject = Instantiate(tilePrefab, transform);
            tileObject.name = "Tile " + i;
            tileObject.transform.position = cell.transform.position;
            // Texture rows count from the bottom, board rows from the top.
            Rect rect = new Rect(col * side, (rows - 1 - row) * side, side, side);
            tileObject.GetComponent<SpriteRenderer>().sprite = Sprite.Create(texture, rect, Vector2.one / 2, side / scaledBoardSize);
            Tile tile = tileObject.GetComponent<Tile>();
            tile.tileNumber = i;
            piece.currentTile = tile;
            tiles.Add(tile);
        }

        Shuffle();
        numberOfMoves = 0;
        firstMoveMade = false;
        checkWin = false;
        playing = true;
        uiScript.UpdateMoveCount(0);
    }

    private Vector3 CellPosition(int row, int col)
    {
        float half = (numberOfRows - 1) / 2f;
        return transform.position + new Vector3((col - half) * scaledBoardSize, (half - row) * scaledBoardSize, 0);
    }

    /// <summary>
    /// Slides the empty cell around at random (never straight back), so the board stays solvable,
    /// then sends every tile to its new cell.
    /// </summary>
    private void Shuffle()
    {
        int rows = numberOfRows;
        int empty = pieces.IndexOf(emptyPiece);
        int previous = -1;
        for (int n = 0; n < shuffleMoves || IsSolved(); n++)
        {
            List<int> next = new List<int>();
            int row = empty / rows, col = empty % rows;
            if (row > 0) next.Add(empty - rows);
            if (row < rows - 1) next.Add(empty + rows);
            if (col > 0) next.Add(empty - 1);
            if (col < rows - 1) next.Add(empty + 1);
            next.Remove(previous);
            int from = next[Random.Range(0, next.Count)];
            pieces[empty].currentTile = pieces[from].currentTile;
            pieces[from].currentTile = null;
            previous = empty;
            empty = from;
        }
        emptyPiece = pieces[empty];
        foreach (BoardPiece piece in pieces)
            if (piece.currentTile != null)
                piece.currentTile.Move(piece.transform.position);
    }

    private bool IsSolved()
    {
        foreach (BoardPiece piece in pieces)
            if (piece.currentTile != null && piece.currentTile.tileNumber != piece.pieceNumber)
                return false;
        return emptyPiece == pieces[pieces.Count - 1] || pieces[pieces.Count - 1].currentTile == null;
    }

    void Update()
    {
        if (!playing || canMoveCounter != 0)
            return;

        if (checkWin)
        {
            checkWin = false;
            if (IsSolved())
            {
                playing = false;
                uiScript.StopTimer();
                uiScript.GameWon();
                return;
            }
        }

        if (!Input.GetMouseButtonDown(0))
            return;
        Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        BoardPiece clicked = hit != null ? hit.GetComponent<BoardPiece>() : null;
        if (clicked == null)
            return;

        int movesBefore = numberOfMoves;
        clicked.PieceSelected();
        if (numberOfMoves == movesBefore)
            return;
        if (!firstMoveMade)
        {
            firstMoveMade = true;
            uiScript.StartTimer();
        }
        uiScript.UpdateMoveCount(numberOfMoves);
        checkWin = true;
    }

    public int CheckPieceCount()
    {
        return tiles.Count;
    }

    /// <summary>
    /// Solves the board: every tile flies to its own cell (Tile.MagicSolve), then the game ends as
    /// solved by the computer.
    /// </summary>
    public void StartAISolver()
    {
        if (!playing || solver != null)
            return;
        playing = false;
        uiScript.StopTimer();
        solver = StartCoroutine(Solve());
    }

    private IEnumerator Solve()
    {
        foreach (Tile tile in tiles)
            tile.MagicSolve(pieces[tile.tileNumber].transform);
        yield return new WaitForSeconds(0.1f);
        while (!tiles.TrueForAll(t => t.transform.position == pieces[t.tileNumber].transform.position))
            yield return null;

        foreach (BoardPiece piece in pieces)
            piece.currentTile = null;
        foreach (Tile tile in tiles)
            pieces[tile.tileNumber].currentTile = tile;
        emptyPiece = pieces[pieces.Count - 1];
        solver = null;
        uiScript.GameWon_AutoSolved();
    }

    public void CancelAISolver()
    {
        if (solver == null)
            return;
        StopCoroutine(solver);
        solver = null;
        foreach (Tile tile in tiles)
            tile.StopAllCoroutines();
    }
}
