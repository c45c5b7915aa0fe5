// The host's part, which the Unity player inside the Android live-wallpaper service does on a phone:
// the scene (placeholders, no art), the player loop, and the Android side that hears SendMsgToOS.
// Commands come from standard input, one a line: `<method> [arg]`, a public method of CameraCtrl,
// called as UnitySendMessage or a debug slider would, e.g. `Message Lock` or `TimeChange 0.25`.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Builds the scene once and lets it settle for three seconds. It then applies each input line as a
/// call on CameraCtrl and prints the state. Frames run only inside Run, never while a command
/// waits.
/// </summary>
public static class Wallpaper
{
    /// <summary>The Android wallpaper service's Java class; Message tests "Lock" and "Land" before "BindClass", so its name has neither.</summary>
    public const string JavaClass = "com.planet.wallpaper.UnityBridge";

    /// <summary>
    /// The camera sits distance units from the origin, on (0, 0, -distance) turned by rot; e.g. rot
    /// (10, 0, 0) and distance 500 give (0, 86.8, -492.4), above and behind. atom fills three
    /// components of atomStrength, and the other fields are fixed here.
    /// </summary>
    static CameraCtrl.CameraPosRotDayNight Pose(Vector3 rot, float distance, Vector3 sunDay, Vector3 sunNight, float atom)
    {
        return new CameraCtrl.CameraPosRotDayNight
        {
            posDay = Quaternion.Euler(rot) * new Vector3(0, 0, -distance),
            rotDay = rot,
            sunStart = sunDay,
            sunEnd = sunNight,
            sunPStart = new Vector3(0, 0, 0),
            sunPEnd = new Vector3(0, 40, 0),
            intensityStart = 1.2f,
            intensityEnd = 0.2f,
            atomStrength = new Vector4(atom, atom, atom, 1)
        };
    }

    /// <summary>
    /// The local position is set after SetParent so it stays relative to the parent, even where
    /// SetParent keeps world positions.
    /// </summary>
    static GameObject Child(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>
    /// A fresh material on each renderer gives writes through sharedMaterial, as in PlanetRot, an
    /// object to land in.
    /// </summary>
    static Renderer Rendered(GameObject go)
    {
        Renderer r = go.AddComponent<Renderer>();
        r.sharedMaterial = new Material();
        return r;
    }

    /// <summary>The wallpaper's scene, as its Unity scene holds it; the player loop starts it on its first frame.</summary>
    public static CameraCtrl BuildScene(bool noOnDemandRendering = true)
    {
        // Set first, because the stub camera's screen conversions scale with Screen.height, which
        // is 0 until this call.
        Screen.SetResolution(1080, 2400, true);
        RenderSettings.skybox = new Material();

        // Resources.Put marks these three prefabs as assets, so the loop never runs their
        // LandscapeRotate; only copies made with Instantiate start.
        for (int i = 1; i <= 3; i++)
        {
            GameObject land = new GameObject("mars" + i);
            land.transform.localPosition = new Vector3(0, -8, 30);
            Rendered(land);
            land.AddComponent<LandscapeRotate>();
            land.AddComponent<AudioSource>();
            Rendered(Child("cover", land.transform, Vector3.zero));
            Resources.Put("Prefab/mars" + i, land);
        }

        // The nesting makes a turn of Axis or of BaseRot carry the sphere and its land points.
        GameObject focus = new GameObject("Planet");
        GameObject axis = Child("Axis", focus.transform, Vector3.zero);
        GameObject baseRot = Child("BaseRot", axis.transform, Vector3.zero);
        GameObject sphere = Child("Sphere", baseRot.transform, Vector3.zero);
        // The scale also applies to the land points, so LandsPoint0 at local (-0.5, 0.1, 0) lies
        // at world (-100, 20, 0) while nothing is rotated.
        sphere.transform.localScale = new Vector3(200, 200, 200);
        Renderer planet = Rendered(sphere);

        GameObject sunPos = new GameObject("SunPos");
        GameObject sun = Child("Sun", sunPos.transform, Vector3.zero);
        GameObject effect = new GameObject("Effect");
        effect.AddComponent<ParticleSystem>();
        Child("Sparks", effect.transform, Vector3.zero).AddComponent<ParticleSystem>();

        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        CameraCtrl ctrl = camera.AddComponent<CameraCtrl>();
        ctrl.noOnDemandRendering = noOnDemandRendering;
        ctrl.sun = sun.transform;
        ctrl.sunLight = sun.AddComponent<Light>();
        ctrl.sunDirect = new GameObject("SunDirect").transform;
        ctrl.focus = focus.transform;
        ctrl.planet = planet;
        ctrl.planetRot = sphere.AddComponent<PlanetRot>();
        ctrl.shadow = focus.AddComponent<PlanetFakeShadow>();
        ctrl.axis = axis.transform;
        ctrl.baseRot = baseRot.AddComponent<PlanetAxisRot>();
        ctrl.landsPoint = new[]
        {
            Child("LandsPoint0", sphere.transform, new Vector3(-0.5f, 0.1f, 0)).transform,
            Child("LandsPoint1", sphere.transform, new Vector3(0, 0.2f, 0.45f)).transform,
            Child("LandsPoint2", sphere.transform, new Vector3(0.35f, -0.1f, -0.35f)).transform
        };
        ctrl.Effect = effect;
        ctrl.EffectLight = new GameObject("EffectLight").AddComponent<Light>();
        ctrl.EffectLoc = new[] { new GameObject("EffectLoc0").transform, new GameObject("EffectLoc1").transform };
        ctrl.EffectLoc[0].localPosition = new Vector3(0, 110, -20);
        ctrl.EffectLoc[1].localPosition = new Vector3(20, 110, 0);

        Vector3 day = new Vector3(30, 60, 0), night = new Vector3(-20, 240, 0);
        ctrl.AOD_prdn = new[] { 0, 90, 180, 270 }.Select(y => Pose(new Vector3(10, y, 0), 500, day, night, 1)).ToArray();
        // Negative pitch puts Lock poses below the centre: yaw 0 at distance 350 gives (0, -90.6,
        // -338.1).
        ctrl.Lock_prdn = new[] { 0, 60, 120, 180, 240, 300 }.Select(y => Pose(new Vector3(-15, y, 0), 350, day, night, 0.6f)).ToArray();
        ctrl.Land_prdn = new[] { 0, 120 }.Select(y => Pose(new Vector3(20, y, 0), 115, day, night, 0.3f)).ToArray();
        return ctrl;
    }

    /// <summary>Runs the player loop for the given seconds at 60 frames a second.</summary>
    public static void Run(float seconds)
    {
        // Run(3) is 180 frames. The stub scales each frame by Time.timeScale, so at 0.5 game time
        // moves only 1.5 s.
        for (int i = 0; i < Math.Round(seconds * 60); i++)
            PlayerLoop.RunFrame(1 / 60f);
    }

    /// <summary>One line of what the wallpaper shows.</summary>
    public static string Shows(CameraCtrl ctrl)
    {
        Transform cam = ctrl.transform;
        string shown = string.Join(",", Enumerable.Range(0, cam.childCount).Select(cam.GetChild)
            .Where(t => t.GetComponent<Renderer>().enabled).Select(t => t.gameObject.name));
        // A negative tgtLandsPoint prints yaw 0. A too large one is cut to the last child, e.g. 2
        // with two children reads child 1.
        Transform land = ctrl.tgtLandsPoint >= 0 ? cam.GetChild(Math.Min(ctrl.tgtLandsPoint, cam.childCount - 1)) : null;
        return string.Format(CultureInfo.InvariantCulture,
            "state={0} rt={1:F2} cam={2} rot={3} fov={4:F1} sun={5} light={6:F2} sky={7:F2} land={8} shown={9} yaw={10:F1} effect={11:F2} fps={12} speed={13} pause={14} screen={15}x{16} interval={17}",
            ctrl.curState, ctrl.rt, cam.position, cam.eulerAngles, ctrl.GetComponent<Camera>().fieldOfView, ctrl.sun.eulerAngles,
            ctrl.sunLight.intensity, RenderSettings.skybox.GetFloat("_Exposure"), ctrl.tgtLandsPoint, shown,
            land != null ? land.localEulerAngles.y : 0, ctrl.EffectLight.intensity, Application.targetFrameRate, Time.timeScale,
            AudioListener.pause, Screen.width, Screen.height, OnDemandRendering.renderFrameInterval);
    }

    static void Main()
    {
        // Vectors print through their ToString, which uses the current culture, so this keeps a
        // dot as the decimal separator.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Registered before any frame runs, since the stub's AndroidJavaClass constructor throws
        // for unknown names; each call prints its first argument.
        AndroidJavaClass.Register(JavaClass, (method, args) => System.Console.WriteLine("os: " + args[0]));
        CameraCtrl ctrl = BuildScene();
        Run(3);
        System.Console.WriteLine(Shows(ctrl));
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            // Splits at the first space only; a blank line leaves one empty word and is skipped.
            string[] words = line.Trim().Split(' ', 2);
            if (words[0] == "")
                continue;
            // Snapshot, so the debug text is printed only when the command or its frames change
            // it.
            string console = global::Console.consoleStr;
            MethodInfo method = typeof(CameraCtrl).GetMethod(words[0], BindingFlags.Instance | BindingFlags.Public);
            if (method == null)
            {
                System.Console.WriteLine("unknown method: " + words[0]);
                continue;
            }
            try
            {
                ParameterInfo[] ps = method.GetParameters();
                // The text converts to the first parameter's type, e.g. '0.25' to 0.25f. A missing
                // argument becomes an empty string, whose conversion to a number fails into the
                // catch.
                object[] args = ps.Length == 0 ? null : new[] { Convert.ChangeType(words.Length > 1 ? words[1] : "", ps[0].ParameterType, CultureInfo.InvariantCulture) };
                method.Invoke(ctrl, args);
            }
            catch (Exception e)
            {
                // Errors raised inside the method come wrapped by Invoke, so the inner exception
                // carries the real message.
                System.Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            // Three more seconds let timed easing, such as PlanetAxisRot's turn of rotTime
            // seconds, finish before printing.
            Run(3);
            System.Console.WriteLine(Shows(ctrl));
            // Line breaks become ' / ' to keep the debug text on one output line.
            if (global::Console.consoleStr != console)
                System.Console.WriteLine("console: " + global::Console.consoleStr.Trim().Replace("\r\n", " / "));
        }
    }
}
