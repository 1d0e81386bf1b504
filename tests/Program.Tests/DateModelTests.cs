/*
 * Checks DateModel's calendar arithmetic and its PlayerPrefs bookkeeping through the shared
 * instance, with Hooks called in the constructor. Date overrides drive the calendar day and
 * whether it is day or night. Visited activities and opened presents are stored as strings of 0s
 * and 1s. Visit streaks and advent-year changes are checked both on the model and in the stored
 * keys.
 */
using System;
using Advent.Core;
using StandIn;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class DateModelTests : AppTest
    {
        public DateModelTests() => Hooks();

        [Fact]
        public void CalendarDayDayNightVisitsAndPresentsFollowTheConfigAndAreSaved()
        {
            var model = DateModel.instance;
            // The override puts the model on calendar day 10 at hour 10, which counts as day;
            // moving the hour to 20 makes it night.
            model.setOverrides(2026, 12, 10, 10, 0, 0);
            Assert.Equal(10, model.CurrentCalendarDay);
            Assert.True(model.isDay());
            model.OverrideChangeTime(20);
            Assert.True(model.isNight());

            model.visitedActivity(3);
            model.openedPresent(1);
            model.openedPresent(-2);
            // Activity 3 sets index 2 of the 25-character string; the present string has 31
            // characters, with flags at indexes 1 and 6 from presents 1 and -2.
            Assert.Equal("0010000000000000000000000", PlayerPrefs.GetString("visited_activities"));
            Assert.Equal("0100001000000000000000000000000", PlayerPrefs.GetString("opened_presents"));
            Assert.True(model.HasPresentBeenOpened(1));
        }

        [Fact]
        public void CalendarIsClosedBeforeTheStartAndStaysOnTheLastDayAfterTheEnd()
        {
            var model = DateModel.instance;
            model.setOverrides(2026, 11, 30, 12, 0, 0);
            Assert.Equal(0, model.CurrentCalendarDay);
            model.setOverrides(2027, 1, 3, 12, 0, 0);
            Assert.Equal(25, model.CurrentCalendarDay);
            Assert.True(model.isPastChristmas());
        }

        [Theory]
        [InlineData(1, 4)]
        [InlineData(2, 0)]
        public void AVisitTheNextDayExtendsTheStreakAndALaterOneResetsIt(int daysAgo, int streak)
        {
            // The seeded streak of 3 becomes 4 when the last visit was yesterday and 0 when it was
            // two days ago. The stored count is rewritten to match, and the stored visited string
            // is loaded as well.
            DateTime last = DateTime.Now.Date.AddDays(-daysAgo);
            PlayerPrefs.SetString("last_visit", last.ToShortDateString());
            PlayerPrefs.SetString("start_date", last.ToShortDateString());
            PlayerPrefs.SetInt("consecutive_days", 3);
            PlayerPrefs.SetString("visited_activities", "1");

            Assert.Equal(streak, DateModel.instance.ConsecutiveDays);
            Assert.Equal(streak, PlayerPrefs.GetInt("consecutive_days"));
            Assert.True(DateModel.instance.VisitedActivities[0]);
        }

        [Fact]
        public void NewAdventYearSwitchesAtOnceBeforeOnboardingAndOnlyPromptsAfterIt()
        {
            // Before onboarding is done, a new year applies at once, moves the start date and
            // raises the reset prompt. Once onboarding is flagged, the current year stays, the
            // prompt is cleared and only the saved maximum year moves on.
            DateModel.instance.UpdateCurrentAdventYear(2027);
            Assert.Equal(2027, PlayerPrefs.GetInt("current_advent_year"));
            Assert.Equal(new DateTime(2027, 12, 1), DateModelConfig.APP_START_DATE);
            Assert.Equal(1, PlayerPrefs.GetInt("SHOW_RESET_FLOW_PROMPT"));

            PlayerPrefs.SetInt("GENERAL_ONBOARDING", 1);
            DateModel.instance.UpdateCurrentAdventYear(2028);
            Assert.Equal(2027, PlayerPrefs.GetInt("current_advent_year"));
            Assert.Equal(0, PlayerPrefs.GetInt("SHOW_RESET_FLOW_PROMPT"));
            Assert.Equal(2028, PlayerPrefs.GetInt("saved_max_advent_year"));
            Assert.Equal(2028, DateModel.instance.MaxAdventYear);
        }
    }
}
