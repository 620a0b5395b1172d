/*
 * Drives the day-night cycle frame by frame and checks the clock text, the evening and night
 * flags, the light and sky values taken from the cycle's curves, and the hour-bound events: the
 * lighthouse task, the night message and the 03:00 forced sleep. SetHour only moves the clock
 * forward, so the order of the hours set within a test matters.
 */
using UnityEngine;
using Xunit;

public class ClockTests : SceneTest
{
    static string Clock => DayNightCycle.Instance.clockText.text;

    [Fact]
    public void Clock_RunsADayPerDayDuration_FromStartHour()
    {
        LoadRoom();
        // 76 frames of 0.05 s are 3.8 s, half an hour of a 180 s day and a little more.
        Frames(75);
        Assert.Equal("07:30", Clock);
    }

    [Fact]
    public void Clock_TruncatesMinutes_WrapsAtMidnight_Freezes_AndKeepsAcrossLoads()
    {
        LoadRoom();
        // 12.2496 h is 12 h 14.976 min, so the expected 12:14 shows that minutes are cut off, not
        // rounded to 12:15.
        SetHour(12.2496f);
        DayNightCycle.TimeFrozen = true;
        // Freezing first lets this frame redraw the text without moving the clock past the checked
        // minute.
        Frames(1);
        Assert.Equal("12:14", Clock);

        // 32 frames from 23:54 run 12.8 game minutes, past midnight.
        DayNightCycle.TimeFrozen = false;
        SetHour(23.9f);
        Frames(32);
        Assert.Equal("00:06", Clock);

        DayNightCycle.TimeFrozen = false;
        SetHour(19.99f);
        // Evening runs from 20:00 across midnight to 06:00, and night starts later, by 21:00 at
        // the latest, and ends with it.
        Assert.False(DayNightCycle.IsEvening);
        SetHour(20.01f);
        Assert.True(DayNightCycle.IsEvening && !DayNightCycle.IsNight);
        SetHour(21.01f);
        Assert.True(DayNightCycle.IsNight);
        // SetHour wraps forward through midnight: from 21:01 it ticks (5.99 − 21.01 + 24) % 24 =
        // 8.98 h.
        SetHour(5.99f);
        Assert.True(DayNightCycle.IsNight && DayNightCycle.IsEvening);
        SetHour(6.01f);
        Assert.False(DayNightCycle.IsNight || DayNightCycle.IsEvening);

        SetHour(10f);
        LoadRoom();
        // The time is held in static state, so it survives the reload, and one decimal place
        // allows for the frame that LoadRoom runs.
        Assert.Equal(10f, DayNightCycle.CurrentTime * 24f, 1);
    }

    [Fact]
    public void LightAndSky_FollowTheTimeOfDay()
    {
        LoadRoom();
        SetHour(12f);
        Frames(1);
        var cycle = DayNightCycle.Instance;
        float t = DayNightCycle.CurrentTime;
        Assert.Equal(cycle.sunIntensity.Evaluate(t), cycle.sun.intensity);
        Assert.Equal(cycle.sunColor.Evaluate(t), cycle.sun.color);
        Assert.Equal(cycle.ambientColor.Evaluate(t), RenderSettings.ambientLight);
        Assert.Equal(cycle.fogColor.Evaluate(t), RenderSettings.fogColor);
        Assert.Equal(cycle.fogDensity.Evaluate(t), RenderSettings.fogDensity);
        Assert.True(RenderSettings.fog);
        Assert.Equal(FogMode.ExponentialSquared, RenderSettings.fogMode);
        // At noon the sun points straight down.
        Assert.True((cycle.sun.transform.rotation * new Vector3(0f, 0f, 1f)).y < -0.99f);
        // The skybox takes the time of day on a 0 to 100 scale, so t near 0.5 at noon gives about
        // 50.
        Assert.Equal(t * 100f, Borodar.FarlandSkies.LowPoly.SkyboxDayNightCycle.Instance.TimeOfDay, 3);
    }

    [Fact]
    public void Evening_ShowsTheNightMessageAndTheTask_UntilTheLeverLightsTheBeam()
    {
        LoadRoom();
        LighthouseBeam.IsActive = true;
        SetHour(18.01f);
        Frames(1);
        // With the beam already lit, the task stays hidden even at 18:01.
        Assert.False(DayNightCycle.Instance.lighthouseTask.activeSelf);

        LighthouseBeam.IsActive = false;
        LoadRoom();
        var cycle = DayNightCycle.Instance;
        // After a reload at 18:01 with the beam off, the task shows without another frame.
        Assert.True(cycle.lighthouseTask.activeSelf);

        WalkTo("Lever");
        Assert.True(LighthouseBeam.IsActive);
        Assert.False(cycle.lighthouseTask.activeSelf);

        SetHour(20.01f);
        Frames(1);
        Assert.True(cycle.nightMessage.activeSelf);
        // Run(3f) is 61 frames, or 3.05 s, and the night message is gone by then.
        Run(3f);
        Assert.False(cycle.nightMessage.activeSelf);
    }

    [Fact]
    public void At3_TheKeeperSleepsThroughAFade_IntoTheNextDay()
    {
        LoadRoom();
        SetHour(2.99f);
        // Two frames are 0.1 s, which is 0.0133 game hours on a 180 s day, enough to carry 02:59.4
        // past 03:00.
        Frames(2);
        var fade = SceneTransitionManager.Instance.fadePanel;
        Assert.True(fade.activeSelf);
        Run(1.2f);
        Assert.False(fade.activeSelf);
        Assert.Equal(2, Game.day);
        // Run(1.2f) is 25 frames, and the upper bound leaves room for the time that runs after
        // waking at 07:00.
        Assert.InRange(DayNightCycle.CurrentTime * 24f, 7f, 7.2f);
    }

    [Fact]
    public void ForcedSleep_OnTheEveOfTheFlood_EndsInBed_AndFiresOnceANight()
    {
        LoadRoom();
        Game.day = WaterRise.FloodDay - 1;
        SetHour(2.99f);
        Frames(2);
        Run(1.2f);
        Assert.Equal("LighthouseInterior", Scene);
        var player = SampleScene.Find<PlayerController>("Player");
        Assert.Equal(new Vector3(-4f, 0f, 5f), player.transform.position);
        Assert.Equal("", SceneTransitionManager.TargetSpawnId);
        // The new scene loads at 03:00 and must not put the keeper to sleep a second time.
        Assert.Equal(WaterRise.FloodDay, Game.day);
        // The finale acts on the new scene after its Start, so its hint stays shown.
        Assert.True(EndingManager.Active && EndingManager.Instance.lightHint.activeSelf);
    }
}
