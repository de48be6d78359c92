/*
 * Builds small object trees in the engine host and checks the scene and editor tools on them. The
 * window controller's closing order comes first, followed by mesh replacement, collider layout and
 * ground snapping. Further tests cover per-frame helpers, screenshots, UI layout helpers, a
 * tutorial highlight, a dropdown, random navigation and timers. Each test starts from FreshPrefs.
 * Some trees are built inside EngineHost.Build, others are added directly with Scenes.Add and the
 * Child helper, and frames are then run with Step or RunSeconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>WindowController over its Windows, and the scene and editor tools run as the engine runs them on small object trees.</summary>
public class ToolsTests
{
    static void Near(Vector3 expected, Vector3 actual)
    {
        // Two vectors count as equal when their difference is shorter than 0.01, so float rounding
        // from rotations and raycasts does not fail a check; the message shows both values.
        Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
    }

    /// <summary>
    /// The parent is set before the position, so the given position is in world space even when the
    /// parent has been moved.
    /// </summary>
    static GameObject Child(string name, Transform parent, Vector3 position = default(Vector3))
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    [Fact]
    public void WindowControllerClosesByOrderAndPriority()
    {
        TestGame.FreshPrefs();
        var controller = Scenes.Add<WindowController>("Windows");
        // Five windows with priorities 5, 3, 7, 200 and 5. The open helper returns each window's
        // Active flag as 1 or 0, in array order.
        int[] priorities = { 5, 3, 7, 200, 5 };
        controller.windows = priorities.Select((p, i) =>
        {
            var window = Scenes.Add<Window>("Window" + i, controller.transform);
            window.Priority = p;
            return window;
        }).ToArray();
        controller.Init();
        Func<string> open = () => string.Concat(controller.windows.Select(w => w.Active ? "1" : "0"));

        // Init leaves all five windows open, as the 11110 after one close shows.
        Assert.True(controller.HasActive());
        // CloseLast closes the last window in the array, index 4.
        Assert.True(controller.CloseLast());
        Assert.Equal("11110", open());
        // CloseLastPriority closes the open window with the lowest priority: first index 1 with
        // priority 3, then index 0 with priority 5.
        Assert.True(controller.CloseLastPriority());
        Assert.Equal("10110", open());
        Assert.True(controller.CloseLastPriority());
        Assert.Equal("00110", open());
        // ClosePriority(7) closes every window of priority 7 or above, here index 2 with 7 and
        // index 3 with 200.
        controller.ClosePriority(7);
        Assert.Equal("00000", open());

        controller.windows[1].gameObject.SetActive(true);
        controller.windows[3].gameObject.SetActive(true);
        // With priority 4 as the bound, the window of priority 200 closes and the one of priority
        // 3 stays open.
        controller.ClosePriority(4);
        Assert.Equal("01000", open());
        controller.windows[3].gameObject.SetActive(true);
        // CloseAll also closes the priority-200 window, after which CloseLast finds nothing to
        // close and returns false.
        controller.CloseAll();
        Assert.False(controller.HasActive());
        Assert.False(controller.CloseLast());

        controller.windows[3].gameObject.SetActive(true);
        // With only the priority-200 window open, CloseLastPriority closes nothing, returns false
        // and leaves that window active.
        Assert.False(controller.CloseLastPriority());
        Assert.True(controller.windows[3].Active);
    }

    [Fact]
    public void EditorToolsReplaceMeshesLayOutCollidersAndGroundWaypoints()
    {
        TestGame.FreshPrefs();
        var prefab = new GameObject("PinePrefab");
        prefab.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Pine" };
        var replacer = Scenes.Add<MeshReplacer>("Trees");
        replacer.Prefabs = new[] { prefab };
        var tree = Child("Tree", replacer.transform, new Vector3(5, 0, 5));
        tree.transform.eulerAngles = new Vector3(0, 45, 0);
        tree.transform.localScale = new Vector3(2, 2, 2);
        // Of the three children, only the tree, whose mesh is named Pine 1, gets a copy: the child
        // count goes from 3 to 4, and Rock and the child with no mesh get none.
        tree.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Pine 1" };
        Child("Rock", replacer.transform).AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Rock" };
        Child("Empty", replacer.transform);
        replacer.Replace();
        Assert.Equal(4, replacer.transform.childCount);
        // The copy is added as the last child and takes the tree's world position, rotation and
        // scale.
        Transform copy = replacer.transform.GetChild(3);
        Assert.Equal("Pine", copy.GetComponent<MeshFilter>().sharedMesh.name);
        Near(new Vector3(5, 0, 5), copy.position);
        Near(new Vector3(0, 45, 0), copy.eulerAngles);
        Near(new Vector3(2, 2, 2), copy.localScale);

        var sphere = Scenes.Add<VoidSphere>("VoidSphere");
        sphere.DeltaAngle = 60;
        for (int i = 0; i < 26; i++)
            Child("Box" + i, sphere.transform).AddComponent<BoxCollider>();
        // With a DeltaAngle of 60, 24 of the 26 boxes stay active, and the eighth box ends at
        // local angles of 60, 0, 60.
        sphere.BuildCollider();
        var boxes = sphere.GetComponentsInChildren<BoxCollider>(true);
        Assert.Equal(24, boxes.Count(b => b.gameObject.activeSelf));
        Near(new Vector3(60, 0, 60), boxes[7].transform.localEulerAngles);

        // A box of 100 by 1 by 100 centred at y -0.5 has its top face at y 0 and serves as the
        // ground.
        var ground = Child("Ground", null, new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>();
        ground.size = new Vector3(100, 1, 100);
        var resp = Scenes.Add<EnemyRespPoint>("Resp");
        resp.Points = new List<Vector3> { new Vector3(10, 30, 10), new Vector3(500, 7, 0) };
        // The point above the ground drops to y 0. The point at x 500 lies outside the box's
        // 50-unit half width, so it is left unchanged.
        resp.GroundWayPoints();
        Near(new Vector3(10, 0, 10), resp.Points[0]);
        Near(new Vector3(500, 7, 0), resp.Points[1]);
    }

    [Fact]
    public void FrameToolsMeasureFollowAndHide()
    {
        TestGame.FreshPrefs();
        var debug = Scenes.Add<FPSDebug>("FPSDebug");
        var checker = Scenes.Add<FPSChecker>("FPSChecker");
        var camera = Scenes.Add<Camera>("Camera");
        camera.transform.eulerAngles = new Vector3(0, 90, 0);
        var billboard = Scenes.Add<Billboard>("Billboard");
        var target = Child("Target", null, new Vector3(1, 2, 3));
        var note = Scenes.Add<NotePoint>("Note");
        note.Target = target.transform;
        note.Offset = new Vector3(0, 5, 0);
        // Eleven frames run at the host's frame time. An average near 50 fits a frame time of 0.02
        // seconds, the value TutorialDuelTests restores.
        EngineHost.Step(11);
        // FPSDebug switches its own object off within those frames.
        Assert.False(debug.gameObject.activeSelf);
        Assert.InRange(checker.AvgFPS, 49f, 51f);
        // The billboard must face the camera's forward, and the note must sit at the target's (1,
        // 2, 3) plus its offset of (0, 5, 0), which is (1, 7, 3).
        Near(camera.transform.forward, billboard.transform.forward);
        Near(new Vector3(1, 7, 3), note.transform.position);

        TextWriter error = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        try
        {
            // The component must still exist at 4.9 seconds and be gone by 5.3 seconds; Unity's ==
            // operator reports a destroyed object as null.
            var analitics = Scenes.Add<FPSAnalitics>("FPSAnalitics");
            EngineHost.RunSeconds(4.9f);
            Assert.True(analitics != null);
            EngineHost.RunSeconds(0.4f);
            Assert.True(analitics == null);
        }
        finally
        {
            Console.SetError(error);
        }
        // Its log line must contain a GameFPS entry whose first value starts with 5, which fits
        // the frame rate of about 50.
        Assert.Matches(@"GameFPS {\w+: 5\d", log.ToString());
    }

    [Fact]
    public void ScreenShotDillerHidesItsObjectsForOneShot()
    {
        TestGame.FreshPrefs();
        var diller = Scenes.Add<ScreenShotDiller>("Screens");
        diller.gameObject.AddComponent<BackTracker>();
        var hud = Child("Hud", null);
        diller.OffOnScreenshot = new[] { hud };
        EngineHost.Step();
        // Releasing Escape hides the listed objects in the same frame. The next frame takes shot 1
        // with the objects still hidden, and the frame after that shows them again.
        EngineHost.ReleaseKey(KeyCode.Escape);
        Assert.False(hud.activeSelf);
        EngineHost.Step();
        Assert.Equal(1, diller.ScreenShotNum);
        Assert.False(hud.activeSelf);
        EngineHost.Step();
        Assert.True(hud.activeSelf);
    }

    [Fact]
    public void FollowTextPlacesTheIconBesideItsText()
    {
        TestGame.FreshPrefs();
        FollowText follow = null;
        RectTransform icon = null;
        Text text = null;
        EngineHost.Build(() =>
        {
            var label = new GameObject("Label");
            var labelRect = label.AddComponent<RectTransform>();
            // The label is 200 wide at anchored x 10, with 20-point text aligned middle-left.
            labelRect.sizeDelta = new Vector2(200, 30);
            labelRect.anchoredPosition = new Vector2(10, 0);
            text = label.AddComponent<Text>();
            text.text = "Hello";
            text.fontSize = 20;
            text.alignment = TextAnchor.MiddleLeft;
            var go = new GameObject("Icon");
            icon = go.AddComponent<RectTransform>();
            follow = go.AddComponent<FollowText>();
            // The icon's text field is set by name through EngineHost.SetField.
            EngineHost.SetField(follow, "text", text);
        });
        EngineHost.Step();
        // A pivot x of 0 puts the icon's left edge at its anchored x. With Hello that x is 65, and
        // with Hello world it is 125, 60 further for the six added characters.
        Assert.Equal(0, icon.pivot.x);
        Assert.Equal(65, icon.anchoredPosition.x, 3);
        text.text = "Hello world";
        // Two frames run after the text change before the new position is checked.
        EngineHost.Step(2);
        Assert.Equal(125, icon.anchoredPosition.x, 3);
    }

    [Fact]
    public void TutorialHighlightLiftsAnObjectAndPutsItBack()
    {
        TestGame.FreshPrefs();
        TutorialHighlight highlight = null;
        EngineHost.Build(() => highlight = Scenes.Add<TutorialHighlight>("Highlight"));
        var panel = new GameObject("Panel");
        Child("A", panel.transform);
        var shown = Child("Shown", panel.transform);
        Child("C", panel.transform);
        int closed = 0;
        // Show moves the middle of three children under the highlight's ShowedObjectsParent and
        // turns on the light and the tap-to-close text; the dialog text is then read after a
        // second of frames.
        highlight.Show(true, shown, new Vector2(2, 2), "Tap here", new Vector2(), true, () => closed++);
        Assert.Equal(highlight.ShowedObjectsParent, shown.transform.parent);
        Assert.True(highlight.Light.gameObject.activeSelf);
        Assert.True(highlight.TapToCloseText.gameObject.activeSelf);
        EngineHost.RunSeconds(1);
        Assert.Equal("Tap here", highlight.DialogText.text);

        // Invoking BackFull's click runs the close callback once and hides the highlight. It also
        // puts Shown back under Panel at sibling index 1, its old place between A and C.
        highlight.BackFull.onClick.Invoke();
        Assert.Equal(1, closed);
        Assert.False(highlight.gameObject.activeSelf);
        Assert.Equal(panel.transform, shown.transform.parent);
        Assert.Equal(1, shown.transform.GetSiblingIndex());
    }

    [Fact]
    public void DropDownListsItemsAndSelectsOne()
    {
        TestGame.FreshPrefs();
        DropDown drop = null;
        var toggles = new List<Toggle>();
        EngineHost.Build(() =>
        {
            var canvas = new GameObject("Canvas");
            // The dropdown sits under a Panel inside a Canvas, and its Scroll holds three toggles
            // in one ToggleGroup.
            drop = Scenes.Add<DropDown>("DropDown", Child("Panel", canvas.transform).transform);
            drop.Scroll = Child("Scroll", drop.transform);
            drop.Scroll.AddComponent<ToggleGroup>();
            for (int i = 0; i < 3; i++)
            {
                var toggle = Child("Toggle" + i, drop.Scroll.transform);
                toggles.Add(toggle.AddComponent<Toggle>());
                Child("Label", toggle.transform).AddComponent<Text>();
            }
        });
        // Two items for three toggles: the third toggle is hidden, item 1 (High) is ticked and
        // shown on the main text, and the list starts closed.
        drop.SetItems(new List<string> { "Low", "High" }, 1);
        Assert.Equal("High", drop.MainText.text);
        Assert.True(toggles[1].isOn);
        Assert.False(toggles[2].gameObject.activeSelf);
        Assert.False(drop.Scroll.activeSelf);

        var selected = new List<int>();
        drop.OnItemSelect.AddListener(selected.Add);
        // Show opens the list and moves Scroll under the Canvas. Ticking toggle 0 then reports
        // index 0 and sets the text to Low. Through the group it also unticks toggle 1, and it
        // closes the list, moving Scroll back under the dropdown.
        drop.Show();
        Assert.True(drop.Scroll.activeSelf);
        Assert.Equal("Canvas", drop.Scroll.transform.parent.name);
        toggles[0].isOn = true;
        Assert.Equal(new[] { 0 }, selected);
        Assert.Equal("Low", drop.MainText.text);
        Assert.False(toggles[1].isOn);
        Assert.False(drop.Scroll.activeSelf);
        Assert.Equal(drop.transform, drop.Scroll.transform.parent);
    }

    [Fact]
    public void RandomNavigationAndTimers()
    {
        TestGame.FreshPrefs();
        RandomNavigation navigation = null;
        EngineHost.Build(() =>
        {
            navigation = Scenes.Add<RandomNavigation>("Navigation");
            navigation.LeftTop = Child("LeftTop", null, new Vector3(-10, 0, 10)).transform;
            navigation.RightTop = Child("RightTop", null, new Vector3(10, 0, 10)).transform;
            navigation.LeftBot = Child("LeftBot", null, new Vector3(-10, 0, -10)).transform;
            navigation.RightBot = Child("RightBot", null, new Vector3(10, 0, -10)).transform;
        });
        // Moving Center is read back through the static center.
        navigation.Center.position = new Vector3(3, 0, 4);
        Assert.Equal(new Vector3(3, 0, 4), RandomNavigation.center);
        // inside the four corners on the ground plane, whatever the height
        Assert.True(RandomNavigation.CheckBorder(new Vector3(5, 3, -5)));
        // Each of these three points lies past one edge of the 20 by 20 square.
        Assert.False(RandomNavigation.CheckBorder(new Vector3(0, 0, 20)));
        Assert.False(RandomNavigation.CheckBorder(new Vector3(0, 0, -20)));
        Assert.False(RandomNavigation.CheckBorder(new Vector3(20, 0, 0)));
        Vector3 from = Vector3.zero, to = new Vector3(0, 0, 50);
        bool varied = false;
        for (int i = 0; i < 10; i++)
        {
            // Over ten calls, each point stays within 10 of the target along the path and 5 across
            // it. At least one call must move along the path, so the result is not simply the
            // target.
            Vector3 side = RandomNavigation.GetPoint(from, to, 10, 5) - to;
            Assert.True(Math.Abs(side.z) <= 10 && Math.Abs(side.x) <= 5);
            varied |= Math.Abs(side.z) > 0.001f;
        }
        Assert.True(varied);

        var ended = new List<string>();
        // Timers of 1 and 2 seconds; after 1.1 seconds only a has run.
        Timer.StartTimer(1, () => ended.Add("a"));
        Timer.StartTimer(2, () => ended.Add("b"));
        EngineHost.RunSeconds(1.1f);
        Assert.Equal(new[] { "a" }, ended);
        // A 0.5-second timer started at 1.1 seconds ends at 1.6, before b ends at 2.0, so the
        // order is a, c, b. Only two Timer objects remain, so a's object is gone once it has
        // finished.
        Timer.StartTimer(0.5f, () => ended.Add("c"));
        Assert.Equal(2, EngineHost.Objects.Count(o => o.GetComponent<Timer>() != null));
        EngineHost.RunSeconds(1);
        Assert.Equal(new[] { "a", "c", "b" }, ended);
    }
}
