/*
 * Exercises the shared helpers and UI components one at a time, mostly on hand-built objects in an
 * empty world and sometimes on objects from the menu scene. Several tests build an object
 * inactive, set its fields and only then activate it, because Unity runs Awake and OnEnable of a
 * component on an inactive object only when the object is activated. Object.Destroy takes effect
 * at the end of a frame, so Player.Frames runs before destroyed objects are checked.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ToolkitTests
{
    [Fact]
    public void IxbeVelHelpers()
    {
        World.Empty();
        // parseString splits on '|' and removes the leading space of " b " but keeps its trailing
        // one.
        Assert.Equal(new[] { "a", "b ", "c" }, IxbeVel.parseString("a| b |c"));
        // A trailing separator adds no empty element, so "a|b|" gives two items and "" gives none.
        Assert.Equal(2, IxbeVel.parseString("a|b|").Count);
        Assert.Empty(IxbeVel.parseString(""));
        // 125.7 s is 2 minutes and 5 seconds, "02:05". With 2, a third field shows the fraction .7
        // as "70".
        Assert.Equal("02:05", IxbeVel.timeString(125.7f));
        Assert.Equal("02:05:70", IxbeVel.timeString(125.7f, 2));
        var list = Enumerable.Range(0, 20).ToList();
        // mixList shuffles in place, so sorting the result must give back the same twenty numbers.
        IxbeVel.mixList(list);
        Assert.Equal(Enumerable.Range(0, 20), list.OrderBy(x => x));
        // An empty list yields the element type's default, 0.
        Assert.Equal(0, IxbeVel.randomElement(new List<int>()));

        var root = new GameObject("root");
        var hidden = new GameObject("hidden");
        hidden.transform.SetParent(root.transform);
        hidden.SetActive(false);
        var keep = new GameObject("keep");
        keep.transform.SetParent(root.transform);
        // findChildObj finds a child even when that child is inactive.
        Assert.Same(hidden, IxbeVel.findChildObj(root.transform, "hidden"));
        var copy = IxbeVel.spawnObj(root, null, new Vector3(1, 2, 3), Vector3.one * 2);
        Assert.Equal(new Vector3(1, 2, 3), copy.transform.position);
        Assert.Equal(Vector3.one * 2, copy.transform.localScale);
        // spawnObj with a parent places the new object under it.
        Assert.Same(copy.transform, IxbeVel.spawnObj(root, copy.transform).transform.parent);
        // destroyAllChild spares the given child, so after the frame only "keep" is left under
        // root.
        IxbeVel.destroyAllChild(root.transform, keep);
        Player.Frames(1);
        Assert.Equal(new[] { keep.transform }, new[] { root.transform.GetChild(0) });
        Assert.Equal(1, root.transform.childCount);
    }

    [Fact]
    public void PlayerPrefsSerializerSavesAndLoads()
    {
        World.Empty();
        var ds = new DataSave { coin = 7, itemLockList = new List<bool> { false, true }, cars = new List<DataSave.CarSet> { new DataSave.CarSet(true, 3, 0.5f, new List<bool> { true }) } };
        // A DataSave is stored under one key and read back with its nested car list. An unknown
        // key gives null through both Load forms.
        PlayerPrefsSerializer.Save("data", ds);
        var loaded = (DataSave)PlayerPrefsSerializer.Load<DataSave>("data");
        Assert.Equal(7, loaded.coin);
        Assert.Equal(new[] { false, true }, loaded.itemLockList);
        Assert.Equal(0.5f, loaded.cars[0].fuel);
        Assert.Null(PlayerPrefsSerializer.Load<DataSave>("missing"));
        Assert.Null(PlayerPrefsSerializer.Load("missing"));
    }

    [Fact]
    public void PadShowsAndHidesAtOnceOrBySlidingAndASecondSlideInHides()
    {
        World.Menu();
        var pad = World.Find("Settings").GetComponent<VPad>();
        // With 0 the pad shows or hides at once, and when shown it sits at the local origin.
        pad.BtnShow(0);
        Assert.True(World.Active("SettingsPanel"));
        Assert.Equal(Vector3.zero, pad.padRect.localPosition);
        pad.BtnHide(0);
        Assert.False(World.Active("SettingsPanel"));
        // The button slides the pad in, so it has not yet reached the origin; after 0.5 s it is
        // open and in place.
        World.Run("click SettingsBtn");
        Assert.True(World.Active("SettingsPanel"));
        Assert.NotEqual(Vector3.zero, pad.padRect.localPosition);
        World.Run("wait 0.5");
        Assert.True(pad.isOpen.Value);
        Assert.Equal(Vector3.zero, pad.padRect.localPosition);
        // A second press while the pad is open slides it out to hideV3 and deactivates the panel.
        World.Run("click SettingsBtn", "wait 0.5");
        Assert.False(World.Active("SettingsPanel"));
        Assert.Equal(pad.hideV3, pad.padRect.localPosition);
    }

    [Fact]
    public void PoolReusesFreeItemsRemovesDestroyedOnesAndClearsUnusedOnes()
    {
        World.Empty();
        var holder = new GameObject("holder");
        // The holder keeps the prefab inactive, and the pool object stays inactive until its pool
        // list is filled.
        holder.SetActive(false);
        var prefab = new GameObject("item");
        prefab.transform.SetParent(holder.transform);
        prefab.AddComponent<VItem>().isTakeText = true;
        var label = new GameObject("label");
        label.transform.SetParent(prefab.transform);
        label.AddComponent<UnityEngine.UI.Text>();
        var poolObj = new GameObject("pool");
        poolObj.SetActive(false);
        var pool = poolObj.AddComponent<VPool>();
        // Inactive items are cleared after 15 s, which the 21-second wait below exceeds.
        pool.timeAutoClearPool = 15;
        pool.poolSetupList.Add(new VPool.Pool { name = "items", prefab = prefab, parent = poolObj.transform, items = new List<VItem>() });
        poolObj.SetActive(true);

        // Two requests made while the first item is still active give two different items.
        VItem a = VPool.GetItem("items"), b = VPool.GetItem("items");
        Assert.NotSame(a, b);
        // With isTakeText the item looks up its child Text components by name, and an unknown name
        // gives null.
        Assert.Same(a.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>(), a.GetText("label"));
        Assert.Null(a.GetText("nothing"));
        // A deactivated item counts as free and is handed out again.
        a.gameObject.SetActive(false);
        Assert.Same(a, VPool.GetItem("items"));
        // DestroyItem removes the item from the pool list, which shows after a frame.
        b.DestroyItem();
        Player.Frames(1);
        Assert.True(b == null);
        Assert.Equal(new[] { a }, VPool.poolList[0].items);
        a.gameObject.SetActive(false);
        // a was deactivated again, so after the clear time it is dropped from the list and
        // destroyed.
        World.Run("wait 21");
        Assert.Empty(VPool.poolList[0].items);
        Assert.True(a == null);

        // A pool that never clears replaces the destroyed one, whose timer must end with it.
        Object.Destroy(poolObj);
        Player.Frames(1);
        var again = new GameObject("pool");
        again.SetActive(false);
        again.AddComponent<VPool>().poolSetupList.Add(new VPool.Pool { name = "items", prefab = prefab, parent = again.transform, items = new List<VItem>() });
        again.SetActive(true);
        // Passing false returns an inactive item that the pool does not hand out again, and a pool
        // without a clear time still holds it after 21 s.
        var hidden = VPool.GetItem("items", false);
        Assert.False(hidden.gameObject.activeSelf);
        Assert.NotSame(hidden, VPool.GetItem("items"));
        World.Run("wait 21");
        Assert.Contains(hidden, VPool.poolList[0].items);
    }

    [Fact]
    public void AnimatorRunsItsFramesLoopsAndFadesOut()
    {
        World.Menu();
        var animator = World.Find("Animation").GetComponent<VAnimator>();
        // The frame changes within 0.25 s. After two more seconds three loops have run, the image
        // has faded to transparent and the object is off.
        Assert.Equal("frame1", animator.image.sprite.name);
        World.Run("wait 0.25");
        Assert.NotEqual("frame1", animator.image.sprite.name);
        World.Run("wait 2");
        Assert.Equal(3, animator.currentLoopCount);
        Assert.Equal(0, animator.image.color.a);
        Assert.False(World.Active("Animation"));
    }

    [Fact]
    public void LogShowsColouredLinesTrimsFontSizeShowHideAndClear()
    {
        World.Menu();
        // Each line is prefixed with a newline, and errors are wrapped in a colour tag.
        Debug.Log("hello");
        Debug.LogError("bad");
        Assert.Equal("\nhello\n<color=#FF3333>bad</color>", World.Text("LogText"));
        // The panel is hidden through its CanvasGroup alpha rather than by deactivation, and
        // LogBtn toggles it.
        Assert.Equal(0, World.Find("LogPanel").GetComponent<CanvasGroup>().alpha);
        World.Run("click LogBtn");
        Assert.Equal(1, World.Find("LogPanel").GetComponent<CanvasGroup>().alpha);
        // A slider value of 1 sets the font size to 45.
        World.Find("LogSlider").GetComponent<UnityEngine.UI.Slider>().value = 1;
        Assert.Equal(45, World.Find("LogText").GetComponent<UnityEngine.UI.Text>().fontSize);
        // Two 3000-character lines exceed the limit, so the text is cut to its last 4000
        // characters.
        Debug.Log(new string('a', 3000));
        Debug.Log(new string('b', 3000));
        Assert.Equal(4000, World.Text("LogText").Length);
        Assert.EndsWith("b", World.Text("LogText"));
        World.Run("click LogClean");
        Assert.Equal("", World.Text("LogText"));
        World.Run("click LogBtn");
        Assert.Equal(0, World.Find("LogPanel").GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void ButtonStateSpriteFollowsTheStateWhileEnabled()
    {
        World.Empty();
        var go = new GameObject("state");
        go.SetActive(false);
        go.AddComponent<UnityEngine.UI.Image>();
        var state = go.AddComponent<VButtonState>();
        state.sprites = Enumerable.Range(0, 3).Select(i => Sprite.Create(new Texture2D(1, 1) { name = "s" + i }, new Rect(0, 0, 1, 1), Vector2.zero)).ToList();
        go.SetActive(true);
        // While the object is enabled, setting the state shows sprite 2 at once.
        state.state.Value = 2;
        Assert.Equal("s2", go.GetComponent<UnityEngine.UI.Image>().sprite.name);
        go.SetActive(false);
        // A change made while the object is inactive is applied on the next enable.
        state.state.Value = 1;
        Assert.Equal("s2", go.GetComponent<UnityEngine.UI.Image>().sprite.name);
        go.SetActive(true);
        Assert.Equal("s1", go.GetComponent<UnityEngine.UI.Image>().sprite.name);
    }

    [Fact]
    public void ShapeButtonTakesOnlyOpaquePixels()
    {
        World.Menu();
        var shape = World.Find("ShapeBtn").GetComponent<CustomShapeButton>();
        // An opaque point passes the hit test, and a point 31 px lower and to the left, on a
        // transparent pixel, does not.
        Assert.True(shape.IsRaycastLocationValid(new Vector2(360, 540), null));
        Assert.False(shape.IsRaycastLocationValid(new Vector2(360 - 31, 540 - 31), null));
        // A click plays the "click" sound.
        World.Run("click ShapeBtn");
        Assert.True(World.Find("click").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void SlicedShapeMapsItsBordersAndAnUnreadableTextureDropsTheFilter()
    {
        World.Empty();
        // Columns 0–1 and 6–7 are opaque, and the middle four are transparent.
        var texture = new Texture2D(8, 8);
        for (int x = 0; x < 8; x++)
            for (int y = 0; y < 8; y++) texture.SetPixel(x, y, x < 2 || x > 5 ? Color.white : Color.clear);
        var go = new GameObject("sliced");
        ((RectTransform)go.transform).sizeDelta = new Vector2(64, 8);
        var image = go.AddComponent<UnityEngine.UI.Image>();
        image.type = UnityEngine.UI.Image.Type.Sliced;
        // With a centred pivot the 64-px-wide rect spans x −32 to 32, so each test point below is
        // written as its distance from the left edge minus 32.
        image.sprite = Sprite.Create(texture, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.FullRect, new Vector4(2, 0, 2, 0));
        var shape = go.AddComponent<CustomShapeButton>();
        Player.Frames(1);
        // 1 px lies in the left border on texture column 1, which is opaque. 5 px and 60 px lie in
        // the stretched middle, which is transparent. 63 px lies in the right border, which is
        // opaque.
        Assert.True(shape.IsRaycastLocationValid(new Vector2(1 - 32, 0), null));
        Assert.False(shape.IsRaycastLocationValid(new Vector2(5 - 32, 0), null));
        Assert.False(shape.IsRaycastLocationValid(new Vector2(60 - 32, 0), null));
        Assert.True(shape.IsRaycastLocationValid(new Vector2(63 - 32, 0), null));

        // Apply with makeNoLongerReadable true drops the readable copy, so the hit test returns
        // false and logs an error.
        texture.Apply(false, true);
        string error = null;
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error) error = text; };
        Application.logMessageReceived += log;
        Assert.False(shape.IsRaycastLocationValid(new Vector2(1 - 32, 0), null));
        Application.logMessageReceived -= log;
        Assert.StartsWith("Mask texture not readable", error);
        // After a frame the component has removed itself.
        Player.Frames(1);
        Assert.Null(go.GetComponent<CustomShapeButton>());
    }

    [Fact]
    public void SharedPreferencesReadTheDefaultAndANamedFile()
    {
        World.Empty();
        var dir = System.IO.Path.Combine(Application.persistentDataPath, "shared_prefs");
        System.IO.Directory.CreateDirectory(dir);
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "app_preferences.xml"), "<map><string name=\"user\">anna</string></map>");
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "game.xml"), "<map><int name=\"level\" value=\"4\" /></map>");
        // init reads the prefs files. Without a file name, getPreferences looks in
        // app_preferences.xml, and a key missing there gives "".
        var prefs = new GameObject("prefs").AddComponent<VSharedPreferences>();
        prefs.init();
        Assert.Equal("anna", prefs.getPreferences("user"));
        Assert.Equal("4", prefs.getPreferences("level", "game"));
        Assert.Equal("", prefs.getPreferences("level"));
    }

    [Fact]
    public void BannerIsRemovedAtStartAndDeletePrefsEmptiesTheSave()
    {
        // Start has removed the "Banner" object and already written the save under "data".
        var game = World.Menu();
        Assert.Null(World.Find("Banner"));
        Assert.True(PlayerPrefs.HasKey("data"));
        // Invokes the only non-public instance method marked [ContextMenu], which deletes the
        // saved data.
        typeof(Game).GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Single(m => m.IsDefined(typeof(ContextMenu), false)).Invoke(game, null);
        Assert.False(PlayerPrefs.HasKey("data"));
    }
}
