/*
 * Picks a moon-phase sprite for the current time from DateModel. It measures the days since a
 * fixed reference timestamp, keeps the fractional part of that span counted in 29.53-day cycles,
 * and maps that fraction onto the MoonSprites list.
 */
using System;
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;

public class DateModelMoonPhases : MonoBehaviour
{
    public List<Sprite> MoonSprites;
    private const double julianConstant = 2415018.5;
    private const double TotalLengthOfCycle = 29.53;
    // Use this for initialization
    void Start()
    {
        DateTime currenttime = DateModel.instance.getCurrentTime();
        // The same constant is added to both dates, so it cancels out in the difference.
        double calculatedDate = currenttime.ToOADate() + julianConstant;
        DateTime x = new DateTime(1920, 1, 21, 5, 25, 0, DateTimeKind.Utc);
        double calculatedDateKnownMoonPhaseDate = x.ToOADate() + julianConstant;
        double dateDifference = (calculatedDate - calculatedDateKnownMoonPhaseDate) / TotalLengthOfCycle;
        double decimalPositionOfCycle = (dateDifference - Math.Truncate(dateDifference));
        double numberOfDaysInCycle = decimalPositionOfCycle * TotalLengthOfCycle;
        // Multiplying by the cycle length and then dividing by it again returns the same fraction.
        double MoonPhaseArrayValue = numberOfDaysInCycle / TotalLengthOfCycle;
        // Example: with 8 sprites and a fraction of 0.95, rounding gives 8, which the check below
        // wraps to 0.
        int MoonPhaseFrame = Mathf.RoundToInt((float)MoonPhaseArrayValue * MoonSprites.Count);
        if (MoonPhaseFrame >= MoonSprites.Count)
            MoonPhaseFrame = 0;
        GetComponent<SpriteRenderer>().sprite = MoonSprites[MoonPhaseFrame];
    }
}
