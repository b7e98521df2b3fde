// The start: does the host's part of Unity for the car showroom scene. It builds the scene from the project's classes,
// then runs frames on the engine stand-in, driven by input lines (see README.md).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The scene root; Find searches under it first, inactive objects included.
    /// </summary>
    static GameObject root;

    /// <summary>
    /// Reuses go when given, so primitives and UI objects get the same naming and parenting;
    /// SetParent with false keeps local values rather than the world pose, and the local position
    /// is then set outright.
    /// </summary>
    static GameObject Make(string name, Transform parent, Vector3 localPosition, GameObject go = null)
    {
        go = go ?? new GameObject(name);
        go.name = name;
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static GameObject Part(string name, PrimitiveType type, Transform parent, Vector3 position, Vector3 scale)
    {
        // Scale is set after parenting, so it is relative to the parent.
        GameObject go = Make(name, parent, position, GameObject.CreatePrimitive(type));
        go.transform.localScale = scale;
        return go;
    }

    static GameObject UI(string name, Transform parent, Vector2 position, Vector2 size)
    {
        GameObject go = Make(name, parent, Vector3.zero, new GameObject(name, typeof(RectTransform)));
        // Sets the world position, not the local one, so UI positions are absolute screen pixels
        // even for a child: the Knob sits at the same (200, 200) as the Joystick. Show reads this
        // same value as the screen point.
        go.transform.position = position;
        ((RectTransform)go.transform).sizeDelta = size;
        go.AddComponent<Image>();
        return go;
    }

    // Also used by the tests: the scene, with PrineVikBase fields set from field=value arguments.
    public static void BuildScene(params string[] args)
    {
        root = new GameObject("Scene");
        // Kept inactive while building so no component's Awake or OnEnable runs until every field
        // below is set, the field=value arguments are applied and the listeners are added.
        root.SetActive(false);
        Transform r = root.transform;

        GameObject arCamera = Make("ARCamera", r, Vector3.zero);
        arCamera.AddComponent<Camera>();
        Part("BackGround", PrimitiveType.Quad, arCamera.transform, Vector3.zero, Vector3.one);
        // GetChild(0) is the BackGround quad just made; its collider is destroyed at once, so it
        // never exists once the scene activates.
        UnityEngine.Object.DestroyImmediate(arCamera.transform.GetChild(0).GetComponent<Collider>());
        PrineVikBase ar = arCamera.AddComponent<PrineVikBase>();
        ar.markerType = PrineVikBase.EMarkerType.Image;
        arCamera.AddComponent<VideoRECBase>();
        arCamera.AddComponent<ScreenCaptureBase>();

        // The car faces local +x; its left side is +z.
        GameObject carTarget = Make("CarTarget", r, Vector3.zero);
        GameObject car = Make("car", carTarget.transform, Vector3.zero);
        GameObject body = Part("carbody", PrimitiveType.Cube, car.transform, new Vector3(0, 0.1f, 0), new Vector3(0.5f, 0.12f, 0.25f));
        GameObject[] wheels = new GameObject[4];
        string[] wheelNames = { "wheel_lf", "wheel_rf", "wheel_lb", "wheel_rb" };
        for (int i = 0; i < 4; i++)
        {
            // A wheel rolls about its local z, its axle.
            wheels[i] = Part(wheelNames[i], PrimitiveType.Cube, car.transform, new Vector3(i < 2 ? 0.17f : -0.17f, 0.05f, i % 2 == 0 ? 0.13f : -0.13f), new Vector3(0.1f, 0.1f, 0.025f));
        }
        // Doors follow the same layout: front at x 0.07, back at -0.07, left at z 0.145, right at
        // -0.145.
        GameObject doorLF = Part("door_lf", PrimitiveType.Cube, car.transform, new Vector3(0.07f, 0.12f, 0.145f), new Vector3(0.12f, 0.08f, 0.04f));
        GameObject doorRF = Part("door_rf", PrimitiveType.Cube, car.transform, new Vector3(0.07f, 0.12f, -0.145f), new Vector3(0.12f, 0.08f, 0.04f));
        GameObject doorLB = Part("door_lb", PrimitiveType.Cube, car.transform, new Vector3(-0.07f, 0.12f, 0.145f), new Vector3(0.12f, 0.08f, 0.04f));
        GameObject doorRB = Part("door_rb", PrimitiveType.Cube, car.transform, new Vector3(-0.07f, 0.12f, -0.145f), new Vector3(0.12f, 0.08f, 0.04f));
        doorLF.AddComponent<LeftDoorTouchEnevt>();
        doorRF.AddComponent<RightDoorTouchEvent>();
        doorLB.AddComponent<LeftBackDoorTouchEvent>();
        doorRB.AddComponent<RightBackDoorTouchEvent>();
        CardCarHandler carHandler = car.AddComponent<CardCarHandler>();
        carHandler.leftFrontDoor = doorLF;
        carHandler.rightFrontDoor = doorRF;
        carHandler.leftBackDoor = doorLB;
        carHandler.rightBackDoor = doorRB;
        car.AddComponent<changeCarColor>().carbody = body;
        carTarget.AddComponent<ImageTargetBase>().SetPath("Markers/card.png");
        ar.markerlessParent = carTarget;

        // The player's components go first, so they start before the target hides them.
        GameObject videoTarget = Make("VideoTarget", r, Vector3.zero);
        GameObject plane = Part("VideoPlane", PrimitiveType.Plane, videoTarget.transform, Vector3.zero, new Vector3(0.1f, 0.1f, 0.075f));
        plane.GetComponent<Renderer>().sharedMaterial = (Material)Resources.Load("videoplay_material", typeof(Material));
        plane.AddComponent<VoidVideoPlayerBase>().url = "poster.mp4";
        plane.AddComponent<VideoPlayBase>();
        videoTarget.AddComponent<ImageTargetBase>().SetPath("Markers/poster.png");

        Make("CloudController", r, Vector3.zero).AddComponent<CloudControllerBase>();
        Make("EventSystem", r, Vector3.zero).AddComponent<EventSystem>();
        GameObject touch = Make("TouchController", r, Vector3.zero);
        touch.AddComponent<ScreenTouchController>().car = car;
        touch.AddComponent<ScreenTouchEvent>();

        GameObject canvas = Make("Canvas", r, Vector3.zero);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<GraphicRaycaster>();
        GameObject pad = UI("Joystick", canvas.transform, new Vector2(200, 200), new Vector2(200, 200));
        CarMoveController move = UI("Knob", pad.transform, new Vector2(200, 200), new Vector2(80, 80)).AddComponent<CarMoveController>();
        move.car = car;
        move.wheels = wheels;
        // lefWheel is wheels[0], wheel_lf.
        move.lefWheel = wheels[0];
        GameObject button = UI("DoorButton", canvas.transform, new Vector2(1180, 620), new Vector2(100, 100));
        Toggle toggle = button.AddComponent<Toggle>();
        toggle.targetGraphic = button.GetComponent<Image>();
        CarDoorTouchedHandler doorHandler = button.AddComponent<CarDoorTouchedHandler>();
        doorHandler.targetCar = car;
        doorHandler.toggleBtn = toggle;
        // The toggle's new value is dropped; onValueChange takes no argument.
        toggle.onValueChanged.AddListener(isOn => doorHandler.onValueChange());

        foreach (string arg in args)
        {
            // Splits at the first '=' only, so a value may itself contain '='. GetField finds only
            // public fields, so an unknown name gives null and the next line throws, as does an
            // argument with no '=' at kv[1]; an enum field goes through Enum.Parse, any other
            // through Convert.ChangeType.
            string[] kv = arg.Split('=', 2);
            var field = typeof(PrineVikBase).GetField(kv[0]);
            field.SetValue(ar, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, kv[1]) : Convert.ChangeType(kv[1], field.FieldType));
        }

        string[] events = { PrineVikEvent.FIND, PrineVikEvent.LOST, PrineVikEvent.ERROR, PrineVikEvent.COMPLETE, PrineVikEvent.PROGRESS, PrineVikEvent.READY, PrineVikEvent.SUCCESS, PrineVikEvent.NATIVE_COMMAND + 310 };
        // The root is still inactive here, so without true nothing would be found; every event
        // component gets the listed types, and any other type it sends prints nothing.
        foreach (PrineVikEventBehaviour b in root.GetComponentsInChildren<PrineVikEventBehaviour>(true))
        {
            foreach (string type in events)
            {
                // Each pass of foreach has its own b, so each line names that component's own
                // object; null data leaves the line ending in a space.
                b.AddEventListener(type, e => Console.WriteLine("event " + e.type + " " + b.name + " " + e.data));
            }
        }
        root.SetActive(true);
    }

    public static GameObject Find(string name)
    {
        // Takes the first match of a duplicated name under the root; otherwise falls back to
        // GameObject.Find, which reaches top-level objects such as the [DOTween] runner but only
        // active ones, and a miss gives null, so the caller then throws.
        Transform t = root.GetComponentsInChildren<Transform>(true).FirstOrDefault(c => c.name == name);
        return t != null ? t.gameObject : GameObject.Find(name);
    }

    static void Show(GameObject go)
    {
        Transform t = go.transform;
        Renderer renderer = go.GetComponent<Renderer>();
        Image image = go.GetComponent<Image>();
        // UI objects already hold screen pixels; others are projected through Camera.main.
        Vector3 screen = t is RectTransform ? t.position : Camera.main.WorldToScreenPoint(t.position);
        Console.WriteLine("show " + go.name + " active=" + go.activeInHierarchy + " position=" + t.position + " euler=" + t.localEulerAngles + " scale=" + t.localScale
            + (renderer != null ? " renderer=" + renderer.enabled + " color=" + renderer.sharedMaterial.color : "")
            + (image != null ? " sprite=" + (image.sprite != null ? image.sprite.texture.name : "none") : "")
            + " screen=" + (Vector2)screen);
    }

    static void Main(string[] args)
    {
        BuildScene(args);
        string line;
        // Reading stops at end of input or at a line that is just quit; PlayerLoop.Quit runs after
        // either.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and # comments are skipped before the echo, so they leave no trace in
            // the output.
            if (w.Length == 0 || w[0].StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            // The words after the command as numbers; a word that does not parse becomes 0, so
            // send lines yield zeros that no case reads.
            float[] n = w.Skip(1).Select(s => float.TryParse(s, out float v) ? v : 0).ToArray();
            switch (w[0])
            {
                case "touch":
                    // Pairs of numbers become touch points: touch 100 200 300 400 gives two
                    // touches, and an odd last number is dropped; one frame then runs with them.
                    PlayerLoop.SetTouches(Enumerable.Range(0, n.Length / 2).Select(i => new Vector2(n[2 * i], n[2 * i + 1])).ToArray());
                    PlayerLoop.Frame();
                    break;
                case "release":
                    PlayerLoop.Release();
                    PlayerLoop.Frame();
                    break;
                case "frames":
                    // frames 30 runs 30 frames; a fractional count is truncated, and frames with
                    // no number throws at n[0].
                    for (int i = 0; i < (int)n[0]; i++)
                    {
                        PlayerLoop.Frame();
                    }
                    break;
                case "send":
                    // Only the fourth word is passed, as a string; any further words are ignored.
                    if (w.Length > 3)
                    {
                        Find(w[1]).SendMessage(w[2], w[3]);
                    }
                    else
                    {
                        Find(w[1]).SendMessage(w[2]);
                    }
                    break;
                case "show":
                    Show(Find(w[1]));
                    break;
                case "pause":
                case "resume":
                    // No frame runs here; the next touch, release or frames line runs one.
                    PlayerLoop.Pause(w[0] == "pause");
                    break;
                default:
                    Console.WriteLine("unknown input: " + line);
                    break;
            }
        }
        PlayerLoop.Quit();
    }
}
