// One short test for each job of DESIGN.md, through the example's scene.
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using UnityEngine;
using Xunit;

public class Jobs : Scene
{
    [Fact]
    public void J01_JoystickDrivesTheCar()
    {
        Start();
        // The first touch puts a finger down at 200,200 and the second drags it 100 pixels left.
        // The ten frames before release let the joystick act before the car's x is checked against
        // 0.5.
        Touch(200, 200);
        Touch(100, 200);
        Frames(10);
        Release();
        Assert.True(Find("car").transform.position.x > 0.5f);
    }

    [Fact]
    public void J02_OneFingerTurnsAndRaisesTwoFingersPinch()
    {
        Start();
        Transform car = Find("car").transform;
        // One finger drags 60 pixels right and 20 down in a single frame. The test expects a yaw
        // of -18 degrees and a car height of 0.1 after release.
        Touch(900, 500);
        Touch(960, 520);
        Release();
        Near(-18, Yaw("car"));
        Near(0.1f, car.position.y);
        // Two fingers land 200 pixels apart, and the next frame spreads them to 300. The scale is
        // then checked at 1.01.
        Touch(500, 360, 700, 360);
        Touch(450, 360, 750, 360);
        Near(Vector3.one * 1.01f, car.localScale);
        // A spread held over frames adds each frame's own change: 20 pixels at 0.001 above scale 1.
        Touch(440, 360, 760, 360);
        Release();
        Near(Vector3.one * 1.03f, car.localScale);
    }

    [Fact]
    public void J03_ZoomOutAndMoveTheCarBackAfter02s()
    {
        Start();
        var touch = Get<ScreenTouchController>("TouchController");
        Transform car = Find("car").transform;
        // Six frames after zoomOut and fixModelCarDistance the car is still at the origin. It
        // reaches (0,-4,-4) and scale 2 only on the seventh frame.
        touch.zoomOut();
        touch.fixModelCarDistance();
        Frames(6);
        Near(Vector3.zero, car.position);
        Frames(1);
        Near(new Vector3(0, -4, -4), car.position);
        Near(Vector3.one * 2, car.localScale);
    }

    [Fact]
    public void J04_DoorButtonOpensAndClosesAllDoors()
    {
        Start();
        Tap(1180, 620);
        // Thirty-one frames cover the whole swing. Doors reads lf, rf, lb, rb, so the right-front
        // and left-back doors open to negative yaw.
        Frames(31);
        Assert.Equal(new[] { 90f, -90f, -90f, 90f }, Doors());
        Tap(1180, 620);
        Frames(14);
        // Half way: the doors open to -90 (read back as 270) turn back the short way.
        Assert.Equal(new[] { 45f, -45f, -45f, 45f }, Doors());
        // 14 + 17 = 31 frames, the same length as the opening, brings every door back to 0.
        Frames(17);
        Assert.Equal(new[] { 0f, 0f, 0f, 0f }, Doors());
    }

    [Fact]
    public void J05_DoorButtonIconFollowsItsToggle()
    {
        Start();
        var image = Get<UnityEngine.UI.Image>("DoorButton");
        Tap(1180, 620);
        // Once the doors are opening, the button shows the close icon, and the second tap swaps it
        // back.
        Assert.Equal("door_close@2x", image.sprite.texture.name);
        Tap(1180, 620);
        Assert.Equal("door_open@2x", image.sprite.texture.name);
    }

    [Fact]
    public void J06_TappingADoorOpensIt()
    {
        Start();
        // Each of the four screen points hits one door, in the order lf, rf, lb, rb, matching the
        // order Doors reads.
        Tap(672, 426);
        Tap(672, 294);
        Tap(608, 426);
        Tap(608, 294);
        Frames(31);
        Assert.Equal(new[] { 90f, -90f, -90f, 90f }, Doors());
        // Opened by the door button, a door closes on the first tap; reopened while closing, it turns
        // back the short way.
        Start();
        Tap(1180, 620);
        Frames(31);
        Tap(672, 426);
        Tap(672, 294);
        Frames(14);
        // The right-front door is tapped again 14 frames into closing. Fourteen frames later its
        // yaw lies between -90 and -45, and after 31 more it rests at -90 while the left-front
        // door stays shut.
        Tap(672, 294);
        Frames(14);
        Assert.InRange(Yaw("door_rf"), -90f, -45f);
        Frames(31);
        Assert.Equal(new[] { 0f, -90f, -90f, 90f }, Doors());
    }

    [Fact]
    public void J07_TapSendsDoorClickedHandlerToTheHitObject()
    {
        Start();
        Tap(640, 360);
        // The centre of the screen hits an object that has no doorClickedHandler method. The
        // single "has no receiver" error therefore shows that the tap sent the message exactly
        // once.
        Assert.Equal(1, Count("Error: SendMessage doorClickedHandler has no receiver!"));
    }

    [Fact]
    public void J08_RecolourTheCar()
    {
        Start();
        Find("car").SendMessage("changeColor", "3");
        Color c = Get<Renderer>("carbody").sharedMaterial.color;
        // The colour index is passed as a string. The expected colour is written as 0–255 channel
        // values divided by 255 and compared to three decimal places.
        Near(new Vector3(228f / 255, 219f / 255, 201f / 255), new Vector3(c.r, c.g, c.b));
    }

    [Fact]
    public void J09_ImageTargetFoundAndLost()
    {
        Start();
        Assert.Equal(1, Count("event FIND CarTarget"));
        Assert.True(Get<Renderer>("carbody").enabled);
        Near(new Vector3(0, 2, 0), Find("ARCamera").transform.position);
        float y = Mathf.Tan(0.4f) * 990;
        // The background's height is tan(0.4) times 990, flipped to negative, and its width is
        // that height times the 1280/720 screen ratio.
        Near(new Vector3(y * 1280 / 720, -y, 1), Find("BackGround").transform.localScale);
        View("");
        // An empty view takes the card out of sight, and a single frame is enough for the LOST
        // event and the hidden body.
        Frames(1);
        Assert.Equal(1, Count("event LOST CarTarget"));
        Assert.False(Get<Renderer>("carbody").enabled);
    }

    [Fact]
    public void J10_MarkerlessSession()
    {
        Start("card", RuntimePlatform.LinuxEditor, "markerType=Markerless", "appKey=k");
        var ar = Get<PrineVikBase>("ARCamera");
        Assert.Equal(1, Count("Error: APP Key error"));
        AR.startMarkerlessTracking();
        Assert.Equal(1, Count("PrineVik-Plugin:markerless tracking needs an accepted app key"));
        // The app key was refused, yet a tracking state of 1 passed straight to the camera
        // behaviour still shows the car. resetMarkerless hides it again.
        ar.UpdateTracking(1);
        Assert.True(Find("car").activeSelf);
        AR.resetMarkerless();
        Assert.False(Find("car").activeSelf);
        ar.Set3DPos(new Vector4(1, 2, 3, 1));
        Near(new Vector3(1, 2, 3), Find("CarTarget").transform.localPosition);
    }

    [Fact]
    public void J11_PauseAndResumeReleaseAndReopenTheCamera()
    {
        Start("card", RuntimePlatform.Android);
        // Pausing loses the target and hides the camera background. Resuming finds the target
        // again, so FIND has been logged twice: once at Start and once after resume.
        PlayerLoop.Pause(true);
        Frames(1);
        Assert.False(Get<Renderer>("BackGround").enabled);
        Assert.Equal(1, Count("event LOST CarTarget"));
        PlayerLoop.Pause(false);
        Frames(1);
        Assert.True(Get<Renderer>("BackGround").enabled);
        Assert.Equal(2, Count("event FIND CarTarget"));
        // Destroying the camera object alone is enough to unload the native resources.
        Object.DestroyImmediate(Find("ARCamera"));
        Assert.Equal(1, Count("[Native]: resources unloaded"));
    }

    [Fact]
    public void J12_CloudKeyFailureIsRaisedOnce()
    {
        Start("", RuntimePlatform.LinuxEditor, "is_use_cloud=true", "accessKey=a", "secretKey=b");
        Frames(5);
        Assert.Equal(1, Count("event ERROR CloudController KEY_FAIL"));
    }

    [Fact]
    public void J13_VideoPlaysWhenFoundAndPausesWhenLost()
    {
        Start("poster", RuntimePlatform.Android);
        Renderer plane = Get<Renderer>("VideoPlane");
        Assert.True(plane.enabled);
        Assert.Same(Get<VoidVideoPlayerBase>("VideoPlane").texture, plane.sharedMaterial.mainTexture);
        // The status reads 2 while the poster is found and 1 once it is lost.
        Assert.Equal(2, AR.helper.GetVideoPlayStatus());
        View("");
        Frames(1);
        Assert.False(plane.enabled);
        Assert.Equal(1, AR.helper.GetVideoPlayStatus());
    }

    [Fact]
    public void J14_RecordTheARView()
    {
        Start("card", RuntimePlatform.Android);
        // The button at 48,46 starts recording on the first tap and stops it on the second. Last
        // then reads the saved file's path from the final SUCCESS line, with the prefix cut off.
        Tap(48, 46);
        Frames(5);
        Tap(48, 46);
        string file = Last("event SUCCESS ARCamera ");
        Assert.Equal(Path.Combine(Application.persistentDataPath, "DCIM"), Path.GetDirectoryName(file));
        Assert.StartsWith("recording: 7 frames, 1280x720 at 30 fps", File.ReadAllText(file));
        File.Delete(file);
        // Quitting while recording finishes the file.
        Tap(48, 46);
        // Quitting the loop while recording still raises a second SUCCESS, and its file holds a
        // single frame.
        PlayerLoop.Quit();
        Assert.Equal(2, Count("event SUCCESS ARCamera "));
        file = Last("event SUCCESS ARCamera ");
        Assert.StartsWith("recording: 1 frames", File.ReadAllText(file));
        File.Delete(file);
    }

    [Fact]
    public void J15_Screenshot()
    {
        Start();
        Find("ARCamera").SendMessage("TakeScreenshot");
        string file = Path.Combine(Application.persistentDataPath, "PrineVik_Screenshot.png");
        // LoadImage replaces the 2×2 placeholder's size with the PNG's own, so the width check
        // reads the saved image.
        var png = new Texture2D(2, 2);
        png.LoadImage(File.ReadAllBytes(file));
        Assert.Equal(1280, png.width);
        Assert.Equal(1, Count("PrineVik-Plugin:screenshot saved to the album: " + file));
    }

    [Fact]
    public void J16_NativeMessagesReachTheLog()
    {
        Start();
        Assert.Equal(1, Count("PrineVik-Plugin:match"));
        // The debug-log callback outlives a garbage collection.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        AR.reset();
        Assert.Equal(1, Count("PrineVik-Plugin:reset"));
        Start("card", RuntimePlatform.Android);
        Assert.Equal(1, Count("[Native]: camera 0 opened at 800x480"));
    }

    [Fact]
    public void J17_SdkCalls()
    {
        Start();
        Assert.Equal(1, AR.getTrackStatus());
        string desc = Path.GetTempFileName();
        AR.saveImageTargetDescriptor(desc);
        Assert.Equal(new[] { "PVDESC 1", Url("card.png"), Url("poster.png") }, File.ReadAllLines(desc));
        File.Delete(desc);
        int added = 0;
        AR.addCurrentShapeImageTarget(ref added, new byte[] { 65, 0 }, 1);
        Assert.Equal(1, added);
        PrineVik.CameraImage image = AR.GetCameraImage();
        // The stride is 3200 bytes, which is 800 pixels times 4 bytes, so the buffer holds 800 ×
        // 480 × 4 bytes.
        Assert.Equal((800, 480, 3200), (image.width, image.height, image.stride));
        Assert.Equal(800 * 480 * 4, image.pixel.Length);
        Assert.NotEqual(0, image.pixel[0]);
        AR.reset();
        AR.startProfile();
        AR.stopProfile();
        // The shared prefix "profile st" lets one count cover both the start and the stop line.
        // Together with the reset line the sum is 3.
        Assert.Equal(3, Count("PrineVik-Plugin:reset") + Count("PrineVik-Plugin:profile st"));
        Assert.Equal(NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback), AR.checkNet());
        AR.removeTarget(Url("card.png"));
        // After removeTarget the target object no longer exists. Find then gives no object, which
        // converts to false.
        Assert.False(Find("CarTarget"));
        Assert.Equal(1, Count("PrineVik-Plugin:target removed: " + Url("card.png")));
    }
}
