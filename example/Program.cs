// The example: builds the scene as the editor would hold it, then does the engine's part for each
// line of standard input (inspector edits, UI calls, frames and scene loads).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using RenreLor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Appended to every error message printed by Main, after the failing step's own message.
    /// </summary>
    const string Usage = "takes: set FIELD VALUE | call METHOD [N] | frame X Y [down] | load";

    /// <summary>
    /// Every object made through Make, in creation order. Frame sends messages only to these, so an
    /// object built with new GameObject elsewhere is still in the scene for GameObject.Find and the
    /// raycaster but never gets Awake, Update or any other message.
    /// </summary>
    static readonly List<GameObject> objects = new List<GameObject>();
    /// <summary>
    /// False after each build, so the next Frame also delivers Awake and Start; Frame sets it true
    /// once it has sent them.
    /// </summary>
    static bool playing;

    public static JalroZa BuildScene()
    {
        // Loading first empties the scene list and runs any sceneLoaded handler before the new
        // objects exist; clearing objects afterwards also drops the previous build's objects from
        // Frame.
        SceneManager.LoadScene("Scene");
        objects.Clear();
        playing = false;

        JalroZa rig = Make("Rig").AddComponent<JalroZa>();
        rig.gameObject.AddComponent<RenreLorVisualAids>();
        // Seven child cameras at indexes 0 to 6, each with its own landscape and portrait
        // multiview texture.
        for (int i = 0; i < 7; i++)
        {
            GameObject child = Make("Camera " + i);
            child.transform.parent = rig.transform;
            rig.childCameras[i] = child.AddComponent<Camera>();
            rig.multiviewTextures[i] = Texture("multiview" + i);
            rig.multiviewTexturesPortrait[i] = Texture("multiviewPortrait" + i);
        }
        rig.stereoTextures = new[] { Texture("stereo0"), Texture("stereo1") };
        rig.monoTextures[0] = Texture("mono");
        rig.interleavedTextures = new[] { Texture("interleaved0"), Texture("interleaved1") };
        rig.emptyTexture = Texture("empty");
        rig.M3DUITexture = Texture("ui");
        rig.M3DUIPortraitTexture = Texture("uiPortrait");
        rig.multiviewMaterial = new Material { name = "multiview" };
        rig.multiviewPortraitMaterial = new Material { name = "multiviewPortrait" };
        rig.stereoMaterial = new Material { name = "stereo" };
        rig.monoMaterial = new Material { name = "mono" };
        rig.tabletMaterial = new Material { name = "tablet" };
        rig.horizontalPixels = 1920;
        rig.verticalPixels = 1080;
        rig.focalLength = 50;

        // The output canvas gets no GraphicRaycaster, so only the M3D UI canvas can report pointer
        // hits.
        RectTransform outputCanvas = Ui("Output Canvas", null);
        rig.outputCanvas = outputCanvas.gameObject.AddComponent<Canvas>();
        outputCanvas.gameObject.AddComponent<CanvasScaler>();
        rig.outputImage = Ui("Output Image", outputCanvas).gameObject.AddComponent<Image>();

        RectTransform uiCanvas = Ui("M3D UI Canvas", null);
        uiCanvas.gameObject.AddComponent<Canvas>();
        uiCanvas.gameObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
        uiCanvas.gameObject.AddComponent<GraphicRaycaster>();
        RectTransform next = Ui("Next", uiCanvas);
        // With the stub raycaster the centre is (160, 100) and the half size (100, 40), so canvas
        // x 60 to 260 and y 60 to 140 hit the button; a landscape frame at 160 100 lands on it.
        next.anchoredPosition = new Vector2(160, 100);
        next.sizeDelta = new Vector2(200, 80);
        next.gameObject.AddComponent<Image>();
        next.gameObject.AddComponent<Button>().onClick.AddListener(() => rig.CycleDisplayType(1));
        RectTransform mouse = Ui("Mouse", uiCanvas);
        // Not a raycast target, so the cursor image never counts as a hit under itself.
        mouse.gameObject.AddComponent<Image>().raycastTarget = false;
        mouse.gameObject.AddComponent<RenreLorMouse>().enableMouse = true;

        Make("M3D UI Camera").AddComponent<Camera>();
        Make("EventSystem").AddComponent<EventSystem>();
        return rig;
    }

    // One frame: the first after a build delivers Awake, then Start, to every object first.
    public static void Frame(float x, float y, bool down)
    {
        // Input is set before any message goes out, so this frame's Update sees this position and
        // whether the button went down or up since the last frame.
        Input.SetMouse(new Vector3(x, y, 0), down);
        string[] messages = { "Awake", "Start", "Update", "LateUpdate", "OnDrawGizmos" };
        // Each message goes to all objects before the next one, so every Awake runs before any
        // Start; after the first frame Skip(2) leaves Update, LateUpdate and OnDrawGizmos.
        foreach (string message in messages.Skip(playing ? 2 : 0))
        {
            foreach (GameObject o in objects) o.SendMessage(message);
        }
        playing = true;
    }

    public static void Main()
    {
        JalroZa rig = BuildScene();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (words.Length == 3 && words[0] == "set") Set(rig, words[1], words[2]);
                else if (words.Length is 2 or 3 && words[0] == "call") Call(rig, words[1], words.Skip(2).Select(int.Parse).Cast<object>().ToArray());
                else if (words.Length is 3 or 4 && words[0] == "frame") Frame(Number(words[1]), Number(words[2]), words.Length == 4 && words[3] == "down");
                else if (words.Length == 1 && words[0] == "load") rig = BuildScene();
                else throw new FormatException("no such line");
            }
            catch (Exception e)
            {
                // Methods run through Invoke throw TargetInvocationException with the real
                // exception inside, so that message is shown; continue skips the state print for a
                // failed line.
                Console.WriteLine((e.InnerException ?? e).Message + "; " + Usage);
                continue;
            }
            PrintState(rig);
        }
    }

    // An inspector edit: a public field of the rig or the mouse, then OnValidate.
    static void Set(JalroZa rig, string name, string value)
    {
        // The rig is tried first, so a field name that both types have always goes to the rig; the
        // mouse is looked up by name on each call.
        Component[] targets = { rig, GameObject.Find("Mouse").GetComponent<RenreLorMouse>() };
        Component target = targets.FirstOrDefault(c => c.GetType().GetField(name) != null)
            ?? throw new ArgumentException("no public field " + name);
        FieldInfo field = target.GetType().GetField(name);
        // Enums are parsed by member name and other types through Convert with the invariant
        // culture, so a fraction must be written 0.5; a value that does not parse throws before
        // anything is set.
        field.SetValue(target, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value)
            : Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
        // OnValidate goes only to the edited component's own object, so a mouse field edit does
        // not validate the rig.
        target.gameObject.SendMessage("OnValidate");
    }

    static void Call(JalroZa rig, string name, object[] arguments)
    {
        // Only a public method whose parameters are exactly that many ints matches; with no
        // numbers the parameterless overload is looked up.
        MethodInfo method = typeof(JalroZa).GetMethod(name, arguments.Select(a => a.GetType()).ToArray())
            ?? throw new ArgumentException("no public method " + name + " with " + arguments.Length + " whole numbers");
        method.Invoke(rig, arguments);
    }

    static void PrintState(JalroZa rig)
    {
        Camera[] cameras = rig.childCameras;
        // Null until the rig has put a Texture2D under _mask; the mask line then prints none.
        Texture2D mask = rig.tabletMaterial.GetTexture("_mask") as Texture2D;
        Image cursor = GameObject.Find("Mouse").GetComponent<Image>();
        Button next = GameObject.Find("Next").GetComponent<Button>();
        Console.WriteLine("type " + rig.cameraType + ", orientation " + rig.displayOrientation);
        Console.WriteLine("  cameras: " + string.Join(" ", cameras.Select(c => c.enabled ? "on" : "off")));
        Console.WriteLine("  targets: " + string.Join(" ", cameras.Select(c => Name(c.targetTexture))));
        Console.WriteLine("  local x: " + string.Join(" ", cameras.Select(c => Text(c.transform.localPosition.x))));
        Console.WriteLine("  shift x: " + string.Join(" ", cameras.Select(c => Text(c.lensShift.x))));
        Console.WriteLine("output image " + Name(rig.outputImage.material) + " " + rig.outputImage.rectTransform.sizeDelta
            + ", output canvas " + rig.outputCanvas.GetComponent<CanvasScaler>().referenceResolution
            + ", UI canvas " + GameObject.Find("M3D UI Canvas").GetComponent<CanvasScaler>().referenceResolution
            + ", UI camera " + Name(GameObject.Find("M3D UI Camera").GetComponent<Camera>().targetTexture));
        Console.WriteLine("gizmo aspect " + Text(rig.gizmoAspect) + ", manual separation " + Text(rig.manualCameraSeparation)
            + ", manual film offset " + Text(rig.manualFilmOffset));
        // Only the first four pixels of row 0 are shown; an alpha above zero counts as opaque.
        Console.WriteLine("mask row 0: " + (mask == null ? "none" : string.Join(" ", Enumerable.Range(0, 4).Select(x => mask.GetPixel(x, 0).a > 0 ? "opaque" : "clear"))));
        Console.WriteLine("cursor " + cursor.rectTransform.anchoredPosition + (cursor.enabled ? " shown" : " hidden")
            + ", system cursor " + (Cursor.visible ? "visible" : "hidden")
            + "; Next " + (next.isPointerInside ? "hovered" : "not hovered") + (next.isPointerDown ? ", pressed" : ", not pressed"));
    }

    static GameObject Make(string name)
    {
        GameObject o = new GameObject(name);
        objects.Add(o);
        return o;
    }

    static RectTransform Ui(string name, Transform parent)
    {
        // In the stub, adding a RectTransform replaces the object's Transform, so the parent is
        // set on the new one after it is added.
        RectTransform rect = Make(name).AddComponent<RectTransform>();
        rect.parent = parent;
        return rect;
    }

    static RenderTexture Texture(string name)
    {
        return new RenderTexture(1920, 1080, 24) { name = name };
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static string Text(float value)
    {
        // Up to four decimals with trailing zeros dropped: 0.0166595 prints as 0.0167 and 1 as 1.
        return value.ToString("0.####", CultureInfo.InvariantCulture);
    }

    static string Name(UnityEngine.Object o)
    {
        return o == null ? "none" : o.name;
    }
}
