/*
 * String keys used to dispatch and listen for hockey game events through EventManager, each
 * prefixed with the class name.
 */
using UnityEngine;

public static class HockeyShootoutEvents
{
    public static string GoalScored = "HockeyShootoutEvents.GoalScored";
    public static string ShotBlocked = "HockeyShootoutEvents.ShotBlocked";
    public static string PuckShoot = "HockeyShootoutEvents.PuckShoot";
    public static string GameFinishedDefault = "HockeyShootoutEvents.GameFinishedDefault";
    public static string GameFinishedHighscore = "HockeyShootoutEvents.GameFinishedHighscore";
}
