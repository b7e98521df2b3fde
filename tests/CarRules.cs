// The rules the showroom's jobs rest on: joystick, touch gestures, doors and colours.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test calls Start, then drives the scene by touches and frames or by calling the car's
/// components directly. It reads back transforms and materials found by name.
/// </summary>
public class CarRules : Scene
{
    /// <summary>
    /// Found again on every access, so each read sees the current car object.
    /// </summary>
    static Transform Car => Find("car").transform;

    // The car's travel along x in one frame.
    static float Step()
    {
        // The step is signed, so backward travel gives a negative step, which the braking test
        // checks for.
        float x = Car.position.x;
        Frames(1);
        return Car.position.x - x;
    }

    [Fact]
    public void KnobFollowsTheFingerUpToTheRimAndReturnsOnRelease()
    {
        Start();
        Transform knob = Find("Knob").transform;
        Touch(200, 200);
        // The first touch is the stick's centre. (30, 40) lies inside the rim, so the knob follows
        // the finger exactly.
        Touch(230, 240);
        Near(new Vector3(30, 40, 0), knob.localPosition);
        Touch(500, 600);
        // (300, 400) is past the rim. The expected (58.5, 78) keeps that direction at length 97.5,
        // the rim's radius.
        Near(new Vector3(58.5f, 78, 0), knob.localPosition);
        Release();
        Near(Vector3.zero, knob.localPosition);
    }

    [Fact]
    public void SpeedIsClampedAt36AndBrakingStopsAtZeroWithoutReversing()
    {
        Start();
        Touch(200, 200);
        Touch(100, 200);
        Frames(120);
        // After 120 frames at full stick, one frame covers 36 times the frame time.
        Near(36 * Time.deltaTime, Step());
        Release();
        // Steps 36 and 40 after release must be zero and none may be negative, so braking halts
        // the car within 36 frames without reversing.
        float[] steps = Enumerable.Range(0, 40).Select(i => Step()).ToArray();
        Assert.All(steps, s => Assert.True(s >= 0));
        Assert.Equal(0, steps[^1]);
        Assert.Equal(0, steps[^5]);
    }

    [Fact]
    public void WheelsRollAboutTheirAxle()
    {
        Start();
        // The wheel's axle in world space; rolling about that axle leaves this vector unchanged
        // after 10 frames.
        Vector3 axle = Find("wheel_lb").transform.rotation * Vector3.forward;
        Touch(200, 200);
        Touch(100, 200);
        Frames(10);
        Near(axle, Find("wheel_lb").transform.rotation * Vector3.forward);
    }

    [Fact]
    public void SteeringAngleIsFoldedIntoPlusMinus90AndHalved()
    {
        // Knob offset on screen, then the front wheels' angle: ahead, reversing (folded), straight sideways.
        foreach (var (x, y, angle) in new[] { (-50f, 86.6f, 30f), (86.6f, 50f, 15f), (86.6f, -50f, -15f), (0f, 90f, 45f) })
        {
            // (-50, 86.6) lies at 120° from +x, folds to 60° and halves to 30°. (0, 90) lies at
            // 90° and halves to 45°.
            Start();
            Touch(200, 200);
            Touch(200 + x, 200 + y);
            // Taken relative to the back-left wheel, so the car's own orientation cancels and only
            // the front wheel's turn remains.
            Quaternion steer = Find("wheel_lf").transform.localRotation * Quaternion.Inverse(Find("wheel_lb").transform.localRotation);
            float yaw = steer.eulerAngles.y;
            // eulerAngles are 0 to 360, so a yaw of 345 is shifted to -15 before comparing.
            Near(angle, yaw > 180 ? yaw - 360 : yaw);
        }
    }

    [Fact]
    public void GestureBegunOverUIMovesNothing()
    {
        Start();
        // Over the joystick: the pad and the knob are two UI hits, past the one hit the rule tolerates.
        Touch(230, 200);
        Touch(130, 100);
        Release();
        Assert.Equal(0f, MathF.Round(Car.position.y, 3));
    }

    [Fact]
    public void PinchScaleIsClampedTo01And100()
    {
        Start();
        foreach (var (from, pinchIn, expected) in new[] { (0.15f, true, 0.1f), (99.95f, false, 100f) })
        {
            Car.localScale = Vector3.one * from;
            // Each array is two fingers as x, y pairs. The gap changes elevenfold, from 1100 to
            // 100 pixels or back. That is enough to carry 0.15 or 99.95 past the clamps if the
            // scale followed the gap.
            Touch(pinchIn ? new[] { 100f, 360, 1200, 360 } : new[] { 600f, 360, 700, 360 });
            Touch(pinchIn ? new[] { 600f, 360, 700, 360 } : new[] { 100f, 360, 1200, 360 });
            Release();
            Near(Vector3.one * expected, Car.localScale);
        }
    }

    [Fact]
    public void CarMovesBackOnlyWhileAboveZMinus4()
    {
        Start();
        var touch = Get<ScreenTouchController>("TouchController");
        // At z = -4 nothing moves. At -3.99 the car ends 4 lower and 4 further back, at (0, -4,
        // -7.99), after the same 7 frames.
        foreach (var (z, expected) in new[] { (-4f, new Vector3(0, 0, -4)), (-3.99f, new Vector3(0, -4, -7.99f)) })
        {
            Car.position = new Vector3(0, 0, z);
            touch.fixModelCarDistance();
            Frames(7);
            Near(expected, Car.position);
        }
    }

    [Fact]
    public void DoorTapIsOneFingerUnderASecondAndUnder5Pixels()
    {
        Start();
        foreach (var (door, x, y) in new[] { ("door_lf", 672f, 426f), ("door_rf", 672f, 294f), ("door_lb", 608f, 426f), ("door_rb", 608f, 294f) })
        {
            // Refused in turn: a second finger, a 30-frame hold, a 5-pixel move, and a finger that
            // leaves and returns.
            Action[] refused =
            {
                () => { Touch(x, y, 900, 600); Release(); },
                () => { Touch(x, y); Frames(30); Release(); },
                () => { Touch(x, y); Touch(x + 5, y); Release(); },
                () => { Touch(x, y); Touch(900, 600); Touch(x, y); Release(); },
            };
            foreach (Action gesture in refused)
            {
                gesture();
                Car.localPosition = Vector3.zero;
                Car.localRotation = Quaternion.identity;
            }
            Frames(31);
            Assert.Equal(0, MathF.Round(Yaw(door)));
            Touch(x, y);
            Touch(x + 4, y);
            Frames(27);
            Release();
            Frames(31);
            // A 4-pixel move held for 27 frames opens the door; Abs accepts either swing
            // direction.
            Assert.Equal(90, MathF.Abs(MathF.Round(Yaw(door))));
            Car.localRotation = Quaternion.identity;
        }
    }

    [Fact]
    public void AllDoorCommandAlternatesWhateverSingleDoorsDid()
    {
        Start();
        // A tapped-open door leaves the command's flag alone: the first press still opens all.
        Tap(672, 426);
        Frames(31);
        Tap(1180, 620);
        Frames(31);
        Assert.Equal(new[] { 90f, -90f, -90f, 90f }, Doors());
    }

    [Fact]
    public void ColourOutside1To6IsTheFirstAndEmptyTextThrows()
    {
        Start();
        var paint = Get<changeCarColor>("car");
        Material body = Get<Renderer>("carbody").sharedMaterial;
        foreach (string index in new[] { "0", "7", "-2" })
        {
            // Colour 6 is set first so that a fallback to the first colour shows as a change.
            paint.changeColor("6");
            paint.changeColor(index);
            Near(new Vector3(55f / 255, 0, 0), new Vector3(body.color.r, body.color.g, body.color.b));
        }
        Assert.Throws<FormatException>(() => paint.changeColor(""));
    }
}
