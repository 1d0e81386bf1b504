/*
 * Contract for a pausable timer that reports elapsed time as a TimeSpan.
 */
using System;

public interface ITimer
{
	TimeSpan TimePassed();

	void StartTimer();
	void StopTimer();
	void Pause();
	void Resume();
}
