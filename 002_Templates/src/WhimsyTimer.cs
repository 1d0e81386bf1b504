using System;
using System.Diagnostics;
using Templates.Whimsy.Games.Puzzle;
using UnityEngine;

public class WhimsyTimer : MonoBehaviour, ITimer
{
    public TimeSpan TimePassed() => _stopwatch.Elapsed;

    private readonly Stopwatch _stopwatch = new Stopwatch();

    /// <summary>
    /// Restart zeroes the elapsed time and starts counting.
    /// </summary>
    public void StartTimer()
    {
        _stopwatch.Restart();
    }

    public void StopTimer()
    {
        _stopwatch.Stop();
    }

    public void Pause()
    {
        _stopwatch.Stop();
    }

    /// <summary>
    /// Continues from the time reached when Pause or StopTimer was called.
    /// </summary>
    public void Resume()
    {
        _stopwatch.Start();
    }
}
