/*
 * Drives the example's camera controller end to end: each test builds the scene, runs the player
 * loop for some seconds, sends string messages as the Android side would, and checks camera pose,
 * view state, landscapes, lighting and the messages sent back. The constructor registers a
 * recorder under the wallpaper's Java class name, so each call the scene makes on that class lands
 * in the sent list. Start must run before Send, Cam or Landscape, since they all read ctrl. xUnit
 * builds a new instance for each test and disposes it afterwards, which tears the scene down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

/// <summary>One test a job, on the example's scene, through the player loop.</summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// Each entry is the Java method name, a space and its first argument, as in "OnUnityMessage
    /// LandFinish", in the order the calls were made.
    /// </summary>
    readonly List<string> sent = new List<string>();
    CameraCtrl ctrl;

    public JobTests()
    {
        // Registering again for each test replaces the previous instance's handler, so calls land
        // only in this test's list.
        AndroidJavaClass.Register(Wallpaper.JavaClass, (method, args) => sent.Add(method + " " + args[0]));
        // Seeding Unity's random generator makes any random choices in the scene repeat from run
        // to run.
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        // The engine's world is static and shared by all tests, so both the camera and its focus
        // object are destroyed here, or the next test would find them still in the scene.
        UnityEngine.Object.DestroyImmediate(ctrl.gameObject);
        UnityEngine.Object.DestroyImmediate(ctrl.focus.gameObject);
        // Speed_2 sets the time scale to 2; without this reset every later test would run at
        // double speed.
        Time.timeScale = 1;
    }

    void Start(bool noOnDemandRendering = true, bool bind = true)
    {
        // The tests show what the flag changes: with it set all three landscapes load at start,
        // and without it only one does and the render interval can change.
        ctrl = Wallpaper.BuildScene(noOnDemandRendering);
        Wallpaper.Run(3);
        // Until this message arrives nothing reaches the Android side, which
        // BindClassSendsToTheAndroidSideFromThenOn checks.
        if (bind)
            ctrl.Message("BindClass_" + Wallpaper.JavaClass);
    }

    void Send(string op, float seconds = 3)
    {
        ctrl.Message(op);
        // The default of three seconds is long enough for the transitions these tests wait on to
        // finish.
        Wallpaper.Run(seconds);
    }

    Transform Cam { get { return ctrl.transform; } }

    Transform Landscape(int n) { return Cam.GetChild(n); }

    /// <summary>
    /// WorldToScreenPoint counts y up from the bottom, so subtracting it from the height gives the
    /// row of the world origin counted down from the top: on a screen H pixels high, a y of H -
    /// 1200 gives row 1200.
    /// </summary>
    int PlanetRow() { return Screen.height - (int)ctrl.GetComponent<Camera>().WorldToScreenPoint(Vector3.zero).y; }

    static void AtPose(CameraCtrl.CameraPosRotDayNight pose, Transform cam, float tolerance = 0.1f)
    {
        Assert.True((cam.position - pose.posDay).magnitude < tolerance, cam.position + " is not at " + pose.posDay);
        // Forward vectors are compared, not Euler angles, so equal rotations written with
        // different angles still match; 0.02 allows roughly 1.1 degrees of turn.
        Assert.True((cam.rotation * Vector3.forward - Quaternion.Euler(pose.rotDay) * Vector3.forward).magnitude < 0.02f, "camera turned " + cam.eulerAngles);
    }

    [Fact]
    public void StartShowsTheAODViewWithAllLandscapesLoaded()
    {
        Start();
        Assert.Equal(CameraCtrl.ViewState.AOD, ctrl.curState);
        AtPose(ctrl.AOD_prdn[0], Cam);
        Assert.Equal(120, Application.targetFrameRate);
        Assert.True(AudioListener.pause);
        Assert.Equal(new[] { "mars1(Clone)", "mars2(Clone)", "mars3(Clone)" }, Enumerable.Range(0, 3).Select(i => Landscape(i).gameObject.name));
        Assert.Equal(0f, RenderSettings.skybox.GetFloat("_Exposure"));
    }

    [Fact]
    public void BindClassSendsToTheAndroidSideFromThenOn()
    {
        Start(bind: false);
        Send("Desk");
        Assert.Empty(sent);
        Send("BindClass_" + Wallpaper.JavaClass);
        Send("AODIDX_0");
        Send("Desk");
        // Both replies arrive in order, and only the messages sent after binding produce any.
        Assert.Equal(new[] { "OnUnityMessage AODFinish_1200", "OnUnityMessage LandFinish" }, sent);
    }

    [Fact]
    public void AODFliesBackAndTellsThePlanetsRow()
    {
        Start();
        Send("Lock_1");
        Send("AODIDX_3");
        AtPose(ctrl.AOD_prdn[3], Cam);
        // The planet row reported to the Android side must match the row measured on screen.
        Assert.Equal("OnUnityMessage AODFinish_1200", sent.Last());
        Assert.Equal(1200, PlanetRow());

        // Each AOD request starts from the lock view, and the index decides where the planet
        // lands: above row 1100 for 0, below row 1300 for 2.
        Send("Lock_1");
        Send("AOD_0");
        Assert.Equal(CameraCtrl.ViewState.AOD, ctrl.curState);
        Assert.InRange(PlanetRow(), 0, 1100);
        Send("Lock_1");
        Send("AOD_2");
        Assert.InRange(PlanetRow(), 1300, 2400);
    }

    [Fact]
    public void LockFliesToTheNamedCameraAndLightsTheStars()
    {
        Start();
        Send("Lock_2");
        Assert.Equal(CameraCtrl.ViewState.Lock, ctrl.curState);
        // This tolerance is much wider than the default one for position.
        AtPose(ctrl.Lock_prdn[1], Cam, 0.02f * 350);
        Assert.Equal(ctrl.skyBoxExposure, RenderSettings.skybox.GetFloat("_Exposure"), 2);
    }

    [Fact]
    public void DeskLandsAndPlaysTheLandingEffect()
    {
        Start();
        Send("Lock_1");
        Send("Desk");
        Assert.Equal(CameraCtrl.ViewState.Land, ctrl.curState);
        AtPose(ctrl.Land_prdn[1], Cam);
        Assert.Equal("OnUnityMessage LandFinish", sent.Last());
        Assert.Equal(1f, ctrl.EffectLight.intensity);
        Assert.True(ctrl.Effect.GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void ForceReachesTheEndPoseInOneFrame()
    {
        Start();
        // A sixtieth of a second is a single frame, so each forced move has to reach its end pose
        // without any easing.
        Send("ForceLand", 1 / 60f);
        Assert.Contains(ctrl.Land_prdn, pose => (Cam.position - pose.posDay).magnitude < 0.1f);
        Send("ForceLock", 1 / 60f);
        Assert.Contains(ctrl.Lock_prdn, pose => (Cam.position - pose.posDay).magnitude < 0.02f * 350);
        Send("ForceAOD_1", 1 / 60f);
        Assert.Contains(ctrl.AOD_prdn, pose => (Cam.position - pose.posDay).magnitude < 0.1f);
        Assert.Equal(1f, ctrl.rt);
    }

    [Fact]
    public void ZoomOnTheDesktop()
    {
        Start();
        Send("Desk");
        Send("ZoomIn", 6);
        // The third argument is a precision in decimal digits, not a tolerance.
        Assert.Equal(30f, ctrl.GetComponent<Camera>().fieldOfView, 1);
        Send("ZoomOut", 6);
        Assert.Equal(40f, ctrl.GetComponent<Camera>().fieldOfView, 1);
    }

    [Fact]
    public void LandCrossFadesToTheNamedLandscape()
    {
        Start();
        Send("Desk");
        Send("Land_2");
        Assert.Equal(2, ctrl.tgtLandsPoint);
        Assert.True(Landscape(2).GetComponent<Renderer>().enabled);
        Assert.False(Landscape(0).GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void LoadAllLoadsTheOtherLandscapes()
    {
        Start(noOnDemandRendering: false);
        Assert.Equal(1, Cam.childCount);
        // The landscapes are added as children of the camera, with the third named mars3.
        Send("LoadAll");
        Assert.Equal(3, Cam.childCount);
        Assert.Equal("mars3(Clone)", Landscape(2).gameObject.name);
        Assert.Equal("OnUnityMessage LoadAllFinish", sent.Last());
    }

    [Fact]
    public void OffsetTurnsTheLandscapeOnTheDesktopOnly()
    {
        Start();
        Send("Offset_50");
        // Outside the desktop view the offset is ignored.
        Assert.Equal(0f, Landscape(0).localEulerAngles.y, 3);
        Send("Desk");
        Send("Offset_50");
        Assert.Equal(15f, Landscape(0).localEulerAngles.y, 3);
    }

    [Fact]
    public void AODOffsetPutsThePlanetOnTheRow()
    {
        Start();
        Send("AODOffset_0_1600");
        // Here the third argument is a tolerance, which allows one pixel of rounding.
        Assert.Equal(1600, PlanetRow(), 1f);
        Assert.Contains("1600", Console.consoleStr);
    }

    [Fact]
    public void SoundRefreshSpeedAndResolution()
    {
        Start();
        Send("Sound_On");
        Assert.False(AudioListener.pause);
        Send("Sound_Off");
        Assert.True(AudioListener.pause);
        Send("Refresh_60");
        // A rate of zero leaves the previous rate in place.
        Send("Refresh_0");
        Assert.Equal(60, Application.targetFrameRate);
        Send("Speed_2");
        Assert.Equal(2f, Time.timeScale);
        Send("ResScale_0.5");
        Assert.Equal((540, 1200), (Screen.width, Screen.height));
    }

    [Fact]
    public void TimeOfDayMovesTheSunAndBlendsTheLandscape()
    {
        Start();
        ctrl.TimeChange(0.5f);
        Wallpaper.Run(4);
        Vector3 noon = ctrl.sun.eulerAngles;
        float noonLight = ctrl.sunLight.intensity;
        // The material's _dayt value reads 1 at time 0.5 and 0 at time 0.
        Assert.Equal(1f, Landscape(0).GetComponent<Renderer>().material.GetFloat("_dayt"), 2);

        ctrl.TimeChange(0);
        Wallpaper.Run(4);
        Assert.NotEqual(noon, ctrl.sun.eulerAngles);
        Assert.True(ctrl.sunLight.intensity < noonLight);
        Assert.Equal(0f, Landscape(0).GetComponent<Renderer>().material.GetFloat("_dayt"), 2);
    }

    [Fact]
    public void RenderingSlowsDownOnceTheLockViewSettles()
    {
        Start(noOnDemandRendering: false);
        Send("Lock_1");
        Assert.Equal(3, OnDemandRendering.renderFrameInterval);
        // No player loop runs after this message, so the interval goes back to 1 as soon as the
        // message is handled.
        ctrl.Message("Desk");
        Assert.Equal(1, OnDemandRendering.renderFrameInterval);
    }

    [Fact]
    public void NightTurnsTheLockSunAndDarkensTheLandscapeUntilDay()
    {
        Start();
        ctrl.TimeChange(0.5f);
        Send("Lock_1");
        Vector3 daySun = ctrl.sun.rotation * Vector3.forward;
        Send("Night");
        // The checks use the sun's forward direction, so Day has to bring back the very same
        // direction within four seconds.
        Assert.True((ctrl.sun.rotation * Vector3.forward - daySun).magnitude > 0.05f);
        Assert.Equal(0f, Landscape(0).GetComponent<Renderer>().material.GetFloat("_dayt"), 2);
        Send("Day", 4);
        Assert.True((ctrl.sun.rotation * Vector3.forward - daySun).magnitude < 0.001f);
        Assert.Equal(1f, Landscape(0).GetComponent<Renderer>().material.GetFloat("_dayt"), 2);
    }

    [Fact]
    public void LandAskedOnTheLockScreenShowsOnceLanded()
    {
        Start();
        Send("Lock_1");
        Send("Land_2");
        // While the lock view is showing, the requested landscape waits, and it appears only after
        // the camera lands.
        Assert.Equal(0, ctrl.tgtLandsPoint);
        Send("Desk");
        Assert.Equal(2, ctrl.tgtLandsPoint);
        Assert.True(Landscape(2).GetComponent<Renderer>().enabled);
        Assert.False(Landscape(0).GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void ChangeLockMovesTheLockCameraOnly()
    {
        Start();
        Vector3 aod = Cam.position;
        Send("Lock_1");
        Vector3 settled = Cam.position;
        ctrl.ChangeLock();
        Wallpaper.Run(3);
        Assert.True((Cam.position - settled).magnitude > 0.5f, "the camera stayed at " + settled);
        Send("AODIDX_0");
        ctrl.ChangeLock();
        Wallpaper.Run(3);
        // In the AOD view ChangeLock leaves the camera exactly where it first settled.
        Assert.Equal(aod, Cam.position);
    }
}
