using UnityEngine;
using Advent.Core;

/// <summary>
/// This manages the Calendar lines that are hidden on the Rentals Homebase
/// </summary>
public class HomebaseCalendar : MonoBehaviour
{
    public GameObject[] Tallymarks;   // One tally for each date

    // Use this for initialization
    void Start()
    {
        // Cycle through the tallymarks and turn them all off
        foreach (GameObject tallymark in Tallymarks)
        {
            tallymark.SetActive(false);
        }

        // Reveals Calendar Tally Marks for Rental Homebase, according to current calendar day
        int currentday = DateModel.instance.CurrentCalendarDay;
        Debug.Log("Current Day " + currentday);
        // Day N lights tallies 0 to N-1, so the array needs at least CurrentCalendarDay entries or
        // it throws.
        for (int d = 0; d < currentday; d++)
        {
            Tallymarks[d].SetActive(true);
        }
    }
}
