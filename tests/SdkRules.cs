// The rules the SDK layer's jobs rest on: targets, tracking, cloud, video, recording, native messages.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Exposes the protected OnSuccess, so tests can feed cloud answers directly without the key check.
/// </summary>
public class CloudProbe : CloudControllerBase
{
    // A cloud answer, as if it had passed the key check.
    public void Answer(string url, string name, string metadata) => OnSuccess(url, name, metadata);
}

public class SdkRules : Scene
{
    [Fact]
    public void TargetSendsFindAndLostOnlyOnAChangeAndSwitchesItsChildren()
    {
        Start("");
        // The wheel object is deactivated before any target is found, to show that finding the
        // target still reaches it.
        Find("wheel_rb").SetActive(false);
        View("card,poster");
        Frames(5);
        Assert.Equal(1, Count("event FIND CarTarget"));
        Assert.Equal(1, Count("event FIND VideoTarget"));
        // FIND switches on the renderers and colliders under the target, including the wheel whose
        // object was made inactive.
        Assert.True(Get<Renderer>("wheel_rb").enabled && Get<Collider>("carbody").enabled);
        Assert.True(Get<VideoPlayBase>("VideoPlane").GetActive());
        View("");
        Frames(5);
        // Two LOST events, one per target, and only one FIND each across five frames: events fire
        // on a change of state, not on every frame.
        Assert.Equal(2, Count("event LOST "));
        Assert.False(Get<Renderer>("wheel_rb").enabled || Get<Collider>("carbody").enabled);
        Assert.False(Get<VideoPlayBase>("VideoPlane").GetActive());
    }

    [Fact]
    public void BinBesideAMarkerWinsAndAMissingMarkerIsSkipped()
    {
        string bin = Path.Combine(Application.streamingAssetsPath, "Markers/card.png.bin");
        File.WriteAllText(bin, "PVDESC 1\ncard\n");
        // A target pointing at a missing marker is skipped. Only card and poster count toward the
        // "2 targets loaded" line.
        new GameObject("Ghost").AddComponent<ImageTargetBase>().SetPath("Markers/none.png");
        Start();
        // The descriptor can be deleted right after Start because Start's frames have already
        // loaded the targets.
        File.Delete(bin);
        Assert.Equal(1, Count("PrineVik-Plugin:descriptor file://" + bin + " describes 1 targets"));
        Assert.Equal(1, Count("PrineVik-Plugin:2 targets loaded"));
        Assert.Equal(1, Count("event FIND CarTarget"));
    }

    [Fact]
    public void EmptyCloudKeysAndARefusedAppKeyAreLoggedAsErrors()
    {
        foreach (var (error, args) in new[]
        {
            ("Error: Key error", new[] { "is_use_cloud=true", "accessKey=a" }),
            ("Error: Cloud Key error", new[] { "markerType=MarkerSlam", "is_use_cloud=true", "secretKey=b" }),
            ("Error: APP Key error", new[] { "markerType=MarkerSlam", "appKey=k" }),
            ("Error: APP Key error", new[] { "markerType=Markerless" }),
        })
        {
            // Every case starts a new scene and so a fresh log. Each count therefore sees only its
            // own run.
            Start("", RuntimePlatform.LinuxEditor, args);
            Assert.Equal(1, Count(error));
        }
    }

    [Fact]
    public void MarkerlessTrackingActsOncePerChange()
    {
        Start("card", RuntimePlatform.LinuxEditor, "markerType=Markerless", "appKey=k");
        Assert.Equal(1, Count("Markerless tracking active:False"));
        Assert.False(Find("car").activeSelf);
        var ar = Get<PrineVikBase>("ARCamera");
        // The second call repeats the same state, so the "active:True" line appears only once.
        ar.UpdateTracking(1);
        ar.UpdateTracking(1);
        Assert.Equal(1, Count("Markerless tracking active:True"));
        Assert.True(Find("car").activeSelf);
    }

    [Fact]
    public void CloudErrorsAreRaisedOncePerChange()
    {
        Start("");
        MethodInfo respond = typeof(CloudControllerBase).GetMethod("OnResponse", BindingFlags.Instance | BindingFlags.NonPublic);
        // Traced: the first 999 raises CONNECT_FAIL and the repeat is silent; the first 401 raises
        // KEY_FAIL and its repeat is silent. Code 1 changes the state, so the final 999 raises
        // CONNECT_FAIL again, giving two and one.
        foreach (int code in new[] { 999, 999, 401, 401, 1, 999 })
        {
            respond.Invoke(Get<CloudControllerBase>("CloudController"), new object[] { code });
        }
        Assert.Equal(2, Count("event ERROR CloudController CONNECT_FAIL"));
        Assert.Equal(1, Count("event ERROR CloudController KEY_FAIL"));
    }

    [Fact]
    public void CloudMetadataSizesTheVideoPlaneOncePerName()
    {
        Start("");
        CloudProbe probe = new GameObject("Probe").AddComponent<CloudProbe>();
        List<string> events = Listen(probe);
        // The metadata splits on '|' into url, width and height. For 320 by 640 the longer side
        // gets 0.1 and the other side 0.1 × 320 / 640 = 0.05.
        probe.Answer("", "tall", "movie.mp4|320|640");
        Near(new Vector3(0.05f, 0.1f, 0.1f), GameObject.Find("tall").transform.localScale);
        Assert.Equal("movie.mp4", GameObject.Find("tall").GetComponent<VoidVideoPlayerBase>().url);
        // A second answer for "tall" is ignored, so only one COMPLETE is recorded per name.
        probe.Answer("", "tall", "other.mp4|100|100");
        probe.Answer("", "short", "movie.mp4|320");
        Near(new Vector3(0.1f, 0.1f, 0.075f), GameObject.Find("short").transform.localScale);
        Assert.Equal(new[] { "COMPLETE tall", "COMPLETE short" }, events);
        Assert.True(AR.isMarkerExist("short"));
    }

    [Fact]
    public void BundleGivesProgressThenCompleteAndAMissingOneWwwFail()
    {
        Start("");
        CloudProbe probe = new GameObject("Probe").AddComponent<CloudProbe>();
        List<string> events = Listen(probe);
        string bundle = Path.GetTempFileName();
        File.WriteAllText(bundle, "ImageTargetBase\n");
        probe.Answer("file://" + bundle, "model", "");
        // Three frames let the file load finish, so PROGRESS and its result arrive before the next
        // answer.
        Frames(3);
        probe.Answer("file://" + bundle + ".gone", "other", "");
        Frames(3);
        File.Delete(bundle);
        Assert.Equal(new[] { "PROGRESS 100", "COMPLETE model", "PROGRESS 100", "ERROR WWW_FAIL" }, events);
        Assert.True(AR.isMarkerExist("model"));
    }

    [Fact]
    public void FitModesScaleTheVideoToThePlane()
    {
        Start("", RuntimePlatform.Android);
        GameObject plane = Find("VideoPlane");
        Material m = plane.GetComponent<Renderer>().sharedMaterial;
        // Plane width (depth 0.1), mode, then _ScaleX and _ScaleY for the 640 x 480 video.
        foreach (var (width, mode, x, y) in new[]
        {
            (0.2f, VideoPlayBase.ScaleMode.FIT, 0.6667f, 1f),
            (0.1f, VideoPlayBase.ScaleMode.FIT, 1f, 0.75f),
            (0.2f, VideoPlayBase.ScaleMode.FIT_WIDTH, 1f, 1.5f),
            (0.1f, VideoPlayBase.ScaleMode.FIT_HEIGHT, 1.3333f, 1f),
        })
        {
            plane.transform.localScale = new Vector3(width, 0.1f, 0.1f);
            plane.GetComponent<VideoPlayBase>().scaleMode = mode;
            // READY is raised by hand so the material recomputes its fill mode and scale for the
            // plane's new width.
            plane.GetComponent<VoidVideoPlayerBase>().DispatchEvent(PrineVikEvent.READY);
            Assert.Equal((int)mode, m.GetInt("_FillMode"));
            Near(new Vector3(x, y, 0), new Vector3(m.GetFloat("_ScaleX"), m.GetFloat("_ScaleY"), 0));
        }
    }

    [Fact]
    public void ReadyWhileUntrackedKeepsThePlaneHidden()
    {
        Start("", RuntimePlatform.Android);
        Renderer plane = Get<Renderer>("VideoPlane");
        Assert.Equal(1, Count("event READY VideoPlane"));
        Assert.Same(Get<VoidVideoPlayerBase>("VideoPlane").texture, plane.sharedMaterial.mainTexture);
        // The player was ready and its texture assigned, but with nothing tracked the plane stays
        // hidden.
        Assert.False(plane.enabled);
    }

    [Fact]
    public void RecordingGoesToItsMediaPathAndPortraitSwapsTheSize()
    {
        Start("", RuntimePlatform.Android);
        var rec = Get<VideoRECBase>("ARCamera");
        foreach (var (path, dir, size) in new[]
        {
            (MediaPath.DCIM, Path.Combine(Application.persistentDataPath, "DCIM"), 1280),
            (MediaPath.persistentDataPath, Application.persistentDataPath, 1280),
            (MediaPath.temporaryCachePath, Application.temporaryCachePath, 720),
        })
        {
            rec.savePath = path;
            // A size of 1280 makes the screen 1280 × 720, and 720 makes it 720 × 1280 (portrait).
            // The recorded size follows in each case.
            Screen.SetResolution(size, 2000 - size, false);
            // The first call starts recording and the second stops it, which writes the file named
            // in the SUCCESS line.
            rec.REC();
            rec.REC();
            string file = Last("event SUCCESS ARCamera ");
            Assert.Equal(dir, Path.GetDirectoryName(file));
            Assert.Contains(size == 1280 ? "1280x720" : "720x1280", File.ReadAllText(file));
            File.Delete(file);
        }
    }

    [Fact]
    public void RemovingAnUnknownTargetThrowsBeforeAnythingIsRemoved()
    {
        Start();
        // Targets are registered under their full file URL, so the bare relative path is unknown.
        // The call throws before anything is removed, and no LOST follows.
        Assert.Throws<KeyNotFoundException>(() => AR.removeTarget("Markers/card.png"));
        Frames(2);
        Assert.Equal(0, Count("target removed"));
        Assert.Equal(0, Count("event LOST"));
        Assert.True(AR.isMarkerExist(Url("card.png")));
    }

    [Fact]
    public void NativeMessage100IsLoggedOthersAreDispatched()
    {
        Start("");
        var ar = Get<PrineVikBase>("ARCamera");
        var got = new List<object>();
        // A listener's event type is NATIVE_COMMAND plus the message code. Code 100 goes only to
        // the log, so only code 7 reaches a listener.
        ar.AddEventListener(PrineVikEvent.NATIVE_COMMAND + 100, e => got.Add(e.data));
        ar.AddEventListener(PrineVikEvent.NATIVE_COMMAND + 7, e => got.Add(e.data));
        ar.NativeMessage(100, "hello");
        ar.NativeMessage(7, "seven");
        Assert.Equal(1, Count("[Native]: hello"));
        Assert.Equal(new object[] { "seven" }, got);
    }
}
