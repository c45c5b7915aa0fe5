/*
 * Checks the easing, spring, angle wrapping and time-of-day rules of CameraCtrl directly on a bare
 * instance, with no scene or player loop.
 */
using System;
using Xunit;

// The stand-in engine keeps one world in static state, as a Unity player does: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The rules that CameraCtrl's transitions rest on, which need no scene.</summary>
public class RuleTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the time settings changed in one test never
    /// carry into the next.
    /// </summary>
    readonly CameraCtrl ctrl = new CameraCtrl();

    [Fact]
    public void EaseRatioOutInAndInOutRaiseToTheirPowers()
    {
        // At 0.5, quadOut gives 1 - (1 - 0.5)^2 = 0.75. quartInOut at 0.25 gives 8 × 0.25^4 =
        // 0.03125, and quintInOut at 0.75 mirrors that shape: 1 - 0.5^5 / 2.
        Assert.Equal(0.75f, ctrl.quadOut(0.5f), 5);
        Assert.Equal(0.125f, ctrl.cubicIn(0.5f), 5);
        Assert.Equal(0.0625f, ctrl.quartIn(0.5f), 5);
        Assert.Equal(0.03125f, ctrl.quartInOut(0.25f), 5);
        Assert.Equal(1 - 0.03125f / 2, ctrl.quintInOut(0.75f), 5);
        Assert.Equal(0.5f, ctrl.cubicInOut(0.5f), 5);
        foreach (float p in new[] { 0f, 1f })
        {
            Assert.Equal(p, ctrl.quadOut(p), 5);
            Assert.Equal(p, ctrl.quintIn(p), 5);
            Assert.Equal(p, ctrl.quadInOut(p), 5);
        }
    }

    [Fact]
    public void SpringStartsAtZeroAndSettlesAtOne()
    {
        Assert.Equal(0f, ctrl.spring(0, 0.9f, 0.85f), 4);
        // After one time unit the spring has nearly settled, so only two digits of precision are
        // checked there.
        Assert.Equal(1f, ctrl.spring(1, 0.9f, 0.85f), 2);
        Assert.Equal(1f, ctrl.spring(3, 0.9f, 0.85f), 4);
    }

    [Fact]
    public void PeriodWrapsIntoZeroTo360()
    {
        Assert.Equal(10f, ctrl.period(370), 3);
        Assert.Equal(330f, ctrl.period(-30), 3);
        Assert.Equal(0f, ctrl.period(720), 3);
    }

    [Fact]
    public void TimeScaleFollowsTheClockUntilSetAndForceDayHoldsNoon()
    {
        DateTime now = DateTime.Now;
        // The check is the fraction of the day that has passed: at 18:00 it is 64800 / 86400 =
        // 0.75.
        float clock = (now.Hour * 3600 + now.Minute * 60 + now.Second) / 86400f;
        Assert.Equal(clock, ctrl.getTimeScale(), 3);

        ctrl.TimeChange(0.25f);
        Assert.Equal(0.25f, ctrl.getTimeScale());

        // forceDay overrides even a time set by TimeChange.
        ctrl.forceDay = true;
        Assert.Equal(0.5f, ctrl.getTimeScale());
    }
}
