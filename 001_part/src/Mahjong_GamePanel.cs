/*
 * Shows the live game stats: the match count is updated from GameManager's match event, and the
 * timer text is rebuilt every frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Mahjong_GamePanel : MonoBehaviour
{
    public TextMeshProUGUI Timer, Matches;
    


    private void Start()
    {
        GameManager.Instance.OnMatchEvent += AddMatch;
    }

    private void AddMatch(int count)
    {
        Matches.text = count.ToString();
    }


    private void Update()
    {
        // CurrentTime's Minutes and Seconds are shown as two digits each.
        Timer.text = GameManager.Instance.CurrentTime.Minutes.ToString("00") + ":" + GameManager.Instance.CurrentTime.Seconds.ToString("00");


    }
}
