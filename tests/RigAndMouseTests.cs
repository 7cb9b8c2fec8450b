// Tests of the rig, its visual aids and the mouse, driven as the example drives them.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RenreLor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static RenreLor.JalroZa;

// The engine stand-in keeps static state (scene, input, cursor).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RigAndMouseTests
{
    /// <summary>
    /// Throws NullReferenceException when no object has that name.
    /// </summary>
    static T Find<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    static bool[] Enabled(JalroZa rig)
    {
        return rig.childCameras.Select(c => c.enabled).ToArray();
    }

    /// <summary>
    /// Captures everything written to the console while the action runs; the finally restores the
    /// console even when an assertion inside throws.
    /// </summary>
    static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    [Fact]
    public void RigStartShowsMonoAndBindsTheInterleaveMask()
    {
        JalroZa rig = Program.BuildScene();
        Program.Frame(0, 0, false);

        Texture2D mask = (Texture2D)rig.tabletMaterial.GetTexture("_mask");
        Assert.Same(Find<Canvas>("M3D UI Canvas"), rig.M3DUICanvas);
        Assert.Equal(M3DcameraTypes.Mono, rig.cameraType);
        // The centre camera, index 3, renders into the mono texture.
        Assert.Same(rig.monoTextures[0], rig.childCameras[3].targetTexture);
        Assert.Same(rig.monoMaterial, rig.outputImage.material);
        Assert.Same(rig.interleavedTextures[1], rig.tabletMaterial.GetTexture("_rightimage"));
        Assert.Equal((1920, 1080), (mask.width, mask.height));
        // Alpha along row 5 alternates 1, 0, 1, 0 from x 0 to 3: one opaque column, one clear.
        Assert.Equal(new float[] { 1, 0, 1, 0 }, Enumerable.Range(0, 4).Select(x => mask.GetPixel(x, 5).a));
    }

    [Fact]
    public void ClickOnNextCyclesTheTypeBehindTheRegistrationCheck()
    {
        JalroZa rig = Program.BuildScene();
        // Hover, press, then release at the centre of Next, inside its 200 by 80 rectangle in
        // landscape: one full click.
        Program.Frame(160, 100, false);
        Program.Frame(160, 100, true);
        Program.Frame(160, 100, false);

        // The click turns on the cameras the Interleaved type uses, 1 and 5, as in
        // DisplayTypeNumbersWrapAndEachTypeTogglesItsCameras, while cameraType still reads Mono.
        Assert.Equal(new[] { false, true, false, false, false, true, false }, Enabled(rig));
        Assert.Equal(M3DcameraTypes.Mono, rig.cameraType);
    }

    [Fact]
    public void PortraitSwapsTheUICanvasAndFollowsWithAspectAndTexture()
    {
        JalroZa rig = Program.BuildScene();
        Program.Frame(0, 0, false);
        rig.displayOrientation = M3DDisplayOrientations.Portrait;
        rig.gameObject.SendMessage("OnValidate");

        // Only the UI canvas turns to portrait; the output canvas and image stay landscape, and
        // the gizmo aspect becomes 9 / 16 = 0.5625.
        Assert.Equal(new Vector2(1080, 1920), Find<CanvasScaler>("M3D UI Canvas").referenceResolution);
        Assert.Equal(new Vector2(1920, 1080), Find<CanvasScaler>("Output Canvas").referenceResolution);
        Assert.Equal(new Vector2(1920, 1080), rig.outputImage.rectTransform.sizeDelta);
        Assert.Equal(9f / 16f, rig.gizmoAspect);
        Assert.Same(rig.M3DUIPortraitTexture, Find<Camera>("M3D UI Camera").targetTexture);
    }

    [Fact]
    public void FrameSpacesTheCamerasFromFocalLengthAndInterocularDistance()
    {
        JalroZa rig = Program.BuildScene();
        Program.Frame(0, 0, false);

        // Camera i sits at steps[i] times the separation 0.1, so camera 0 is at x 0.3 and camera 6
        // at -0.3; its lens shift is the film offset 0.0166595 times shifts[i], checked to five
        // decimals.
        float[] steps = { 3, 2, 1, 0, -1, -2, -3 };
        float[] shifts = { -1, -0.66f, -0.33f, 0, 0.33f, 0.66f, 1 };
        for (int i = 0; i < 7; i++)
        {
            Assert.Equal(0.1f * steps[i], rig.childCameras[i].transform.localPosition.x, 5);
            Assert.Equal(0.0166595f * shifts[i], rig.childCameras[i].lensShift.x, 5);
            Assert.Equal(50f, rig.childCameras[i].focalLength);
        }
        Assert.Equal(0.1f, rig.manualCameraSeparation);
        Assert.Equal(0.0166595f, rig.manualFilmOffset, 5);
    }

    [Fact]
    public void VisualAidsDrawTheDepthBudgetOnlyWhenShown()
    {
        JalroZa rig = Program.BuildScene();
        Program.Frame(0, 0, false);
        rig.showVisualAids = true;
        string[] drawn = Output(() => Program.Frame(0, 0, false)).Split('\n').Where(l => l.StartsWith("gizmo")).ToArray();

        (string colour, float distance)[] slabs =
        {
            ("RGBA(1, 0, 0, 1)", rig.gizmoThreshold), ("RGBA(1, 0.92, 0.016, 1)", rig.gizmoPop),
            ("RGBA(0, 0, 1, 1)", 25), ("RGBA(1, 0, 1, 1)", rig.gizmoDepth)
        };
        // Four slabs, red, yellow, blue and magenta, at threshold, pop, a fixed 25 and depth; each
        // is 0.5 deep, its near plane 0.5 in front of its far one, with the stub camera's default
        // field of view 60.
        Assert.Equal(slabs.Select(s => FormattableString.Invariant(
            $"gizmo frustum {s.colour} (0, 0, 0) fov 60 far {s.distance:0.####} near {s.distance - 0.5f:0.####} aspect 1.7777")),
            drawn.Where(l => l.StartsWith("gizmo frustum")));
        Assert.Equal("gizmo cube RGBA(1, 1, 1, 1) (0, 0, 0) size (0.007, 0.002, 0.004)", drawn.Single(l => l.StartsWith("gizmo cube")));
        Assert.Equal(8, drawn.Count(l => l.StartsWith("gizmo line")));

        rig.showVisualAids = false;
        // With the aids off, not one gizmo line is written.
        Assert.DoesNotContain("gizmo", Output(() => Program.Frame(0, 0, false)));
    }

    [Fact]
    public void MouseMapsIntoThePortraitCanvasHoversAndGivesTheCursorBackOnLoad()
    {
        JalroZa rig = Program.BuildScene();
        rig.displayOrientation = M3DDisplayOrientations.Portrait;
        rig.gameObject.SendMessage("OnValidate");
        Image cursor = Find<Image>("Mouse");
        Button next = Find<Button>("Next");

        // Screen 1920 by 1080 maps onto the portrait canvas 1080 by 1920: x times 0.5625 and y
        // times 1.7778, so (960, 540) puts the cursor at (540, 960).
        Program.Frame(960, 540, false);
        Assert.Equal(new Vector2(540, 960), cursor.rectTransform.anchoredPosition);
        Assert.False(next.isPointerInside);
        // (284, 56) maps to about (159.75, 99.56), inside Next's rectangle of x 60 to 260 and y 60
        // to 140.
        Program.Frame(284, 56, false);
        Assert.True(next.isPointerInside);
        Program.Frame(960, 540, false);
        Assert.False(next.isPointerInside);
        Assert.False(Cursor.visible);

        // Straight onto an adjacent button: hovering, pressing and releasing there each exit the last one.
        RectTransform rect = new GameObject("Other").AddComponent<RectTransform>();
        // The new object is in the scene, so the raycaster finds it, but it is not in Program's
        // list and gets no messages.
        rect.parent = GameObject.Find("M3D UI Canvas").transform;
        // Centre (360, 100) and size 200 by 80 span canvas x 260 to 460, edge to edge with Next;
        // (640, 56) maps to (360, 99.56).
        rect.anchoredPosition = new Vector2(360, 100);
        rect.sizeDelta = new Vector2(200, 80);
        rect.gameObject.AddComponent<Image>();
        Button other = rect.gameObject.AddComponent<Button>();
        Program.Frame(284, 56, false);
        Program.Frame(640, 56, false);
        Assert.False(next.isPointerInside);
        Program.Frame(284, 56, true);
        Assert.False(other.isPointerInside);
        Program.Frame(284, 56, false);
        Program.Frame(284, 56, false);
        Program.Frame(284, 56, true);
        Program.Frame(640, 56, false);
        Assert.False(next.isPointerInside);

        Program.BuildScene();
        // The rebuild, through its scene load, makes the system cursor visible again.
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void AttributesMarkTheRigsFields()
    {
        FoldoutAttribute foldout = typeof(JalroZa).GetField("cameraType").GetCustomAttribute<FoldoutAttribute>();
        FieldInfo registered = typeof(JalroZa).GetField("m_isRegistered", BindingFlags.Instance | BindingFlags.NonPublic);

        // cameraType opens a foldout named Main that folds everything; the private m_isRegistered
        // is marked read only.
        Assert.Equal(("Main", true), (foldout.name, foldout.foldEverything));
        Assert.NotNull(registered.GetCustomAttribute<ReadOnlyAttribute>());
    }

    [Fact]
    public void PopAndDepthFollowTheFittedCurveOfTheirBand()
    {
        JalroZa rig = Program.BuildScene();
        // Calls the rig's private parameterless curve method of that name, such as pop35 or
        // depth65.
        float Curve(string name) => (float)typeof(JalroZa).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(rig, null);

        foreach (string kind in new[] { "pop", "depth" })
        {
            Func<float> value = kind == "pop" ? () => rig.gizmoPop : () => rig.gizmoDepth;
            // Each value is read right after focalLength is set, with no frame or OnValidate in
            // between.
            rig.focalLength = 35;
            Assert.Equal(Curve(kind + "35"), value(), 4);
            rig.focalLength = 57.5f;
            // 57.5 lies halfway between the 50 and 65 bands, so the value is the mean of both
            // curves.
            Assert.Equal((Curve(kind + "50") + Curve(kind + "65")) / 2, value(), 3);
            // Below the lowest band, 24, and above the highest, 85, the nearest band's curve is
            // used exactly.
            rig.focalLength = 14;
            Assert.Equal(Curve(kind + "24"), value());
            rig.focalLength = 100;
            Assert.Equal(Curve(kind + "85"), value());
        }
    }

    [Fact]
    public void DisplayTypeNumbersWrapAndEachTypeTogglesItsCameras()
    {
        JalroZa rig = Program.BuildScene();
        rig.cameraType = M3DcameraTypes.Multiview;

        // No frame runs, so these calls act on a rig that has had no Awake or Start; from
        // Multiview, -1 wraps round to Interleaved.
        rig.CycleDisplayType(-1);
        Assert.Equal(M3DcameraTypes.Interleaved, rig.cameraType);
        Assert.Equal(new[] { false, true, false, false, false, true, false }, Enabled(rig));
        rig.CycleDisplayType(0);
        Assert.Equal(M3DcameraTypes.Multiview, rig.cameraType);
        Assert.All(Enabled(rig), Assert.True);
        // Number 6 gives Mono, with only the centre camera on.
        rig.SetDisplayType(6);
        Assert.Equal(M3DcameraTypes.Mono, rig.cameraType);
        Assert.Equal(new[] { false, false, false, true, false, false, false }, Enabled(rig));
    }

    [Fact]
    public void OverrideUsesTheManualValuesOnceEnabledOrEdited()
    {
        JalroZa rig = Program.BuildScene();
        Program.Frame(0, 0, false);
        rig.manualCameraSeparation = 0.2f;
        rig.manualFilmOffset = 0.05f;
        // With the override off, the manual separation is ignored and kept: camera 0 stays at 3
        // times 0.1 = 0.3.
        Program.Frame(0, 0, false);
        Assert.Equal(0.3f, rig.childCameras[0].transform.localPosition.x, 5);
        Assert.Equal(0.2f, rig.manualCameraSeparation);

        rig.overrideCalculatedValues = true;
        Program.Frame(0, 0, false);
        // With the override on, camera 0 is at 3 times 0.2 = 0.6, camera 5 at -2 times 0.2 = -0.4,
        // and camera 5's shift is 0.66 times 0.05 = 0.033.
        Assert.Equal(0.6f, rig.childCameras[0].transform.localPosition.x, 5);
        Assert.Equal(-0.4f, rig.childCameras[5].transform.localPosition.x, 5);
        Assert.Equal(0.033f, rig.childCameras[5].lensShift.x, 5);

        rig.manualCameraSeparation = 0.5f;
        Program.Frame(0, 0, false);
        // A plain field edit, with no OnValidate, shows on the next frame: 3 times 0.5 = 1.5.
        Assert.Equal(1.5f, rig.childCameras[0].transform.localPosition.x, 5);
    }

    [Fact]
    public void MouseClicksOnlyAfterAPressOnAButtonAndHidesWhenOff()
    {
        Program.BuildScene();
        int clicks = 0;
        Find<Button>("Next").onClick.AddListener(() => clicks++);
        // Three presses, none a click: down off Next and up on it, down on it and up off, then
        // down off and up on it again.
        Program.Frame(960, 540, true);
        Program.Frame(160, 100, true);
        Program.Frame(160, 100, false);
        Program.Frame(160, 100, true);
        Program.Frame(960, 540, false);
        Program.Frame(960, 540, true);
        Program.Frame(160, 100, false);
        Assert.Equal(0, clicks);

        Program.BuildScene();
        // Turned off before the first frame, so Awake and Start already see it off.
        Find<RenreLorMouse>("Mouse").enableMouse = false;
        Program.Frame(160, 100, false);
        Assert.False(Find<Image>("Mouse").enabled);
    }

    [Fact]
    public void MissingCanvasOrEventSystemIsLogged()
    {
        Program.BuildScene();
        // With the canvas renamed, lookups by name no longer find it, and both messages below are
        // logged.
        GameObject.Find("M3D UI Canvas").name = "Other Canvas";
        string output = Output(() => Program.Frame(0, 0, false));
        Assert.Contains("M3D UI Canvas not present", output);
        Assert.Contains("No M3D UI Canvas in the scene!", output);

        Program.BuildScene();
        GameObject.Find("EventSystem").name = "Other";
        Assert.Contains("No EventSystem in the scene!", Output(() => Program.Frame(0, 0, false)));
    }
}
