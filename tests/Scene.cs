// Shared by the tests: builds the example's scene on the engine stand-in and drives its frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test class derives from this one. xUnit builds a fresh instance for every test and calls
/// Dispose afterwards, which quits any built scene and restores the console and platform. Tests run
/// one at a time because the view, console and loop are shared by the whole process.
/// </summary>
public abstract class Scene : IDisposable
{
    /// <summary>
    /// setenv changes the process environment, and an overwrite of 1 replaces any earlier
    /// PRINEVIK_VIEW.
    /// </summary>
    [DllImport("libc")]
    static extern int setenv(string name, string value, int overwrite);

    /// <summary>
    /// The real console is captured when the instance is created, so Dispose can put it back.
    /// </summary>
    readonly TextWriter console = Console.Out;
    /// <summary>
    /// Holds everything written to the console since the last Start. Count and Last search only
    /// this text.
    /// </summary>
    protected StringWriter log = new StringWriter();
    /// <summary>
    /// Set by Start, so Stop quits the loop only when a scene exists.
    /// </summary>
    bool built;

    /// <summary>
    /// The marker names in view are given comma-separated, as in "card,poster". An empty string
    /// leaves nothing in view.
    /// </summary>
    protected static void View(string view) => setenv("PRINEVIK_VIEW", view, 1);

    // The example's scene, with what the camera sees, then the frames that load the targets.
    protected void Start(string view = "card", RuntimePlatform platform = RuntimePlatform.LinuxEditor, params string[] args)
    {
        Stop();
        built = true;
        View(view);
        Application.platform = platform;
        // A new writer for each Start means counts never include lines from an earlier scene in
        // the same test.
        Console.SetOut(log = new StringWriter());
        Program.BuildScene(args);
        Frames(8);
    }

    void Stop()
    {
        if (built)
        {
            PlayerLoop.Quit();
        }
    }

    protected static GameObject Find(string name) => Program.Find(name);
    protected static T Get<T>(string name) => Find(name).GetComponent<T>();
    protected static PrineVik AR => PrineVik.GetInstance();
    protected static string Url(string marker) => "file://" + Application.streamingAssetsPath + "/Markers/" + marker;

    protected static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            PlayerLoop.Frame();
        }
    }

    // Fingers down or moved at x0,y0[,x1,y1], one frame.
    protected static void Touch(params float[] xy)
    {
        // Values are paired as x,y; with integer division an odd trailing value is dropped.
        PlayerLoop.SetTouches(Enumerable.Range(0, xy.Length / 2).Select(i => new Vector2(xy[2 * i], xy[2 * i + 1])).ToArray());
        PlayerLoop.Frame();
    }

    protected static void Release()
    {
        PlayerLoop.Release();
        PlayerLoop.Frame();
    }

    protected static void Tap(float x, float y)
    {
        Touch(x, y);
        Release();
    }

    protected static float Yaw(string name)
    {
        float y = Find(name).transform.localEulerAngles.y;
        // Maps Unity's 0–360 range onto -180–180, so a door at 270 reads as -90.
        return y > 180 ? y - 360 : y;
    }

    // The four doors' yaw, rounded: lf, rf, lb, rb.
    protected static float[] Doors() => new[] { "door_lf", "door_rf", "door_lb", "door_rb" }.Select(d => MathF.Round(Yaw(d))).ToArray();

    /// <summary>
    /// Counts every log line that contains the text anywhere, not only lines equal to it.
    /// </summary>
    protected int Count(string text) => log.ToString().Split('\n').Count(l => l.Contains(text));

    /// <summary>
    /// Takes the last line starting with the prefix and returns the rest, trimmed. Linq's Last
    /// throws if no line matches.
    /// </summary>
    protected string Last(string prefix) => log.ToString().Split('\n').Last(l => l.StartsWith(prefix)).Substring(prefix.Length).Trim();

    // The events a behaviour sends, as "TYPE data" (a sent object by its marker path).
    protected static List<string> Listen(PrineVikEventBehaviour b)
    {
        var got = new List<string>();
        foreach (string type in new[] { PrineVikEvent.COMPLETE, PrineVikEvent.PROGRESS, PrineVikEvent.ERROR })
        {
            // When an event carries a GameObject, its marker path is recorded instead, so results
            // compare as plain strings.
            b.AddEventListener(type, e => got.Add(e.type + " " + (e.data is GameObject g ? g.GetComponent<IMarker>().GetPath() : e.data)));
        }
        return got;
    }

    /// <summary>
    /// Compares to three decimal places.
    /// </summary>
    protected static void Near(float expected, float actual) => Assert.Equal(expected, actual, 3);

    protected static void Near(Vector3 expected, Vector3 actual)
    {
        Near(expected.x, actual.x);
        Near(expected.y, actual.y);
        Near(expected.z, actual.z);
    }

    public void Dispose()
    {
        Stop();
        Console.SetOut(console);
        Application.platform = RuntimePlatform.LinuxEditor;
    }
}
