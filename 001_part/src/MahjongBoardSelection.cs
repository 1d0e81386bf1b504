/*
 * Stores the chosen board index in MahjongBoard.Selection, which GameManager.SetupBoard reads.
 */
using UnityEngine;

public class MahjongBoardSelection : MonoBehaviour
{
    public void SetBoard(int selection)
    {
        MahjongBoard.Selection = selection;
    }
}
