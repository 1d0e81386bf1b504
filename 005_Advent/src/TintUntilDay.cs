/*
 * On Start, resets the sprite to white and sets dayReached once the calendar day is past
 * tintUntilDay or that day's activity was visited. DayNightCycle reads dayReached.
 */
using UnityEngine;

public class TintUntilDay : MonoBehaviour
{
	public int tintUntilDay;
	Color myColor = new Color(20f, 41f, 63f, 178f);
	Color normalColor = new Color(1f, 1f, 1f, 1f);
	private SpriteRenderer mySpriteRenderer;
	public bool dayReached;

	void Awake()
    {
		mySpriteRenderer = GetComponent<SpriteRenderer>();
    }

	private void Start() {
		// VisitedActivities is indexed from zero, so day N checks entry N-1.
		if (Advent.Core.DateModel.instance.CurrentCalendarDay > tintUntilDay || Advent.Core.DateModel.instance.VisitedActivities[tintUntilDay - 1]) {
			mySpriteRenderer.color = normalColor;
			dayReached = true;
		} else {
			dayReached = false;
		}
	}
}
