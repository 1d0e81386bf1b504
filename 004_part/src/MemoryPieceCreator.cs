/*
 * Each call destroys the cards from the previous deal and then builds the new set. It lists every
 * face index twice, shuffles that list and creates one card per entry in shuffled order. Each card
 * gets its index, sprite and grid position, and the returned list replaces the old one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Deals the memory board: two cards for each face, shuffled, under the grid.
/// </summary>
public class MemoryPieceCreator : MonoBehaviour
{
    public MemoryPiece memoryPiecePrefab;
    public Transform memoryPieceGrid;
    [Tooltip("One face per pair.")]
    public List<Sprite> memoryPieceSprites;
    public int gridWidth = 6;

    private List<MemoryPiece> memoryPieces = new List<MemoryPiece>();

    public int MemoryPiecePairAmount => memoryPieceSprites.Count;

    /// <summary>
    /// Replaces the old board with new cards, so each card's flip rig takes its faces anew.
    /// </summary>
    public List<MemoryPiece> PopulateMemoryPiecesOnScreen()
    {
        foreach (MemoryPiece piece in memoryPieces)
        {
            piece.DestroyPiece();
        }

        List<int> faces = new List<int>();
        for (int i = 0; i < MemoryPiecePairAmount; i++)
        {
            faces.Add(i);
            faces.Add(i);
        }
        // Fisher-Yates shuffle: Random.Range excludes its int maximum, so k runs from 0 to n
        // inclusive, which keeps every order equally likely.
        for (int n = faces.Count - 1; n > 0; n--)
        {
            int k = Random.Range(0, n + 1);
            (faces[k], faces[n]) = (faces[n], faces[k]);
        }

        memoryPieces = new List<MemoryPiece>();
        for (int i = 0; i < faces.Count; i++)
        {
            MemoryPiece piece = Instantiate(memoryPiecePrefab, memoryPieceGrid);
            // Both cards of a pair get the same index.
            piece.MemoryPieceIndex = faces[i];
            piece.pieceImage.sprite = memoryPieceSprites[faces[i]];
            // gridHeight rounds up: 14 cards in a 6-wide grid give (14 + 5) / 6 = 3 rows.
            piece.gridPosition = new MemoryPiece.GridPosition
            {
                gridWidth = gridWidth,
                gridHeight = (faces.Count + gridWidth - 1) / gridWidth,
                position = i
            };
            piece.ResetPiece();
            memoryPieces.Add(piece);
        }
        return memoryPieces;
    }
}
