using System;

/// <summary>
/// Timer contract with pause and resume, reporting elapsed time as a TimeSpan.
/// </summary>
public interface ITimer
{
	TimeSpan TimePassed { get; }

	void Begin();
	void Stop();
	void Pause();
	void Resume();
}
