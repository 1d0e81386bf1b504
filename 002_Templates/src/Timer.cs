using System;
using System.Diagnostics;
using Templates.Whimsy.Games.Puzzle;
using UnityEngine;

public class Timer : MonoBehaviour, ITimer
{
    public TimeSpan TimePassed => _stopwatch.Elapsed;

    private readonly Stopwatch _stopwatch = new Stopwatch();

    /// <summary>
    /// Restart zeroes the elapsed time and starts counting.
    /// </summary>
    public void Begin()
    {
        _stopwatch.Restart();
    }

    public void Stop()
    {
        _stopwatch.Stop();
    }

    public void Pause()
    {
        _stopwatch.Stop();
    }

    /// <summary>
    /// Continues from the time reached when Pause or Stop was called.
    /// </summary>
    public void Resume()
    {
        _stopwatch.Start();
    }
}
