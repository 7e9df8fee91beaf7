/*
 * Builds both scenes in code: Register hands Host one builder per scene name, and each builder
 * creates objects, adds components, sets their fields and wires button listeners. Menu centres on
 * a Game component holding the three screens, a DataBase of prices, the garage with its cars,
 * pages, colour items and levels, a settings pad, a log panel and a popup. Game fills an inactive
 * Prefabs holder with a coin, three cities, three player cars and two bots, then adds the chase
 * and map cameras, the CarController with its buttons, and the HUD. Every object goes through
 * Make; Img, Btn, State and Txt layer UI parts on top, and art is replaced by blank sprites,
 * silent clips and plain materials.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The two scenes, built in code as the editor would hold them: objects, components, fields set
/// as in the inspector and buttons wired to their handlers. Prefabs sit under an inactive holder.
/// Missing art is a blank sprite, clip or material.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Nothing is built here; only the builder delegates are handed over, so this must run before
    /// the first Host.LoadScene, as Player.Start does.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene("Menu", Menu);
        Host.RegisterScene("Game", Game);
    }

    /// <summary>
    /// VSound.Play matches clips by name, so these strings must equal the names the scripts pass.
    /// </summary>
    static readonly string[] ClipNames = { "click", "item_unlock", "coin_pickup", "popupOpen", "popupClose", "car_transmission_r", "car_transmission_d", "reverse" };
    /// <summary>
    /// Nine colours, paired by index with ColorCosts in CarCost; that loop indexes ColorCosts for
    /// every entry of Colors, so the two arrays must stay the same length.
    /// </summary>
    static readonly Color[] Colors = { Color.red, new Color(0, 0, 1), Color.green, new Color(1, 1, 0), new Color(1, 0.5f, 0), new Color(0.5f, 0, 0.5f), Color.black, new Color(0.5f, 0.5f, 0.5f), Color.white };
    // Colour 8 is the one a new save starts on, so it is free.
    static readonly int[] ColorCosts = { 0, 50, -1, 0, 80, -1, 0, 120, 0 };

    static void Menu()
    {
        // AdMob is made only when no AdmobController instance is present, so building Menu again
        // does not add a second one.
        if (!AdmobController.Instance) Make("AdMob", null).AddComponent<AdmobController>();
        Sound();
        var camera = Make("Main Camera", null, new Vector3(0, 2, -8));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        var canvas = Canvas();

        var gameObj = Make("Game", null);
        var game = gameObj.AddComponent<Game>();
        gameObj.AddComponent<Share>();
        // The DataBase sits on the same object as Game and is also stored in game.db.
        var db = game.db = gameObj.AddComponent<DataBase>();
        db.accountID = "BB";
        // Three item prices and three car prices, one for each of the three garage cars and pager
        // pages built below.
        db.itemCostList = new List<int> { 0, 100, -1 };
        db.carsCostList = new List<DataBase.CarCost> { CarCost(0), CarCost(200), CarCost(-1) };

        // Only MenuScreen starts active; the garage and more screens start hidden.
        var menu = Screen("MenuScreen", canvas, true);
        var garageScreen = Screen("GarageScreen", canvas, false);
        var more = Screen("MoreScreen", canvas, false);
        // The list holds the three screens in this order: menu, garage, more.
        game.screenCanvasGroup = new List<CanvasGroup> { menu, garageScreen, more };
        game.mainCanvasRect = (RectTransform)canvas;

        // Main screen
        Localized(Txt("Title", menu.transform, new Vector3(0, 400), "City Driver"), "Городской водитель");
        // The Play label is a child of the Play button at its centre, and Localized adds its
        // Russian text.
        Localized(Txt("PlayText", Btn("Play", menu.transform, new Vector3(0, 100), game.btnPlay).transform, Vector3.zero, "Play"), "Играть");
        Btn("MoreGames", menu.transform, new Vector3(-300, -200), game.btnMoreGames);
        Btn("Policy", menu.transform, new Vector3(-100, -200), game.btnPolicy);
        Btn("Share", menu.transform, new Vector3(100, -200), game.btnShare);
        Btn("Ads", menu.transform, new Vector3(300, -200), game.btnShowAds);
        // cheatBtn is only an Image, with no Button on it.
        Img("cheatBtn", menu.transform, new Vector3(900, 500));
        Make("Banner", menu.transform, new Vector3(0, -500)).AddComponent<AdsBannerDestroy>();
        // ShareArea and ShareOverlay hang straight off the canvas, outside every screen, so hiding
        // a screen does not hide them.
        game.shareRect = (RectTransform)Make("ShareArea", canvas).transform;
        game.shareRect.sizeDelta = new Vector2(600, 400);
        game.shareCanvasGroup = Make("ShareOverlay", canvas).AddComponent<CanvasGroup>();

        var shape = Btn("ShapeBtn", menu.transform, new Vector3(-600, 0), () => game.sndButton("click"));
        // The 64-pixel round sprite and the 64 by 64 rect match, so sprite pixels map one to one
        // onto the button.
        shape.GetComponent<Image>().sprite = Round("round", 64);
        ((RectTransform)shape.transform).sizeDelta = new Vector2(64, 64);
        shape.gameObject.AddComponent<CustomShapeButton>();

        // Three blank frames, each shown for 0.1 to 0.2 s, with the loop count set to 3.
        var animator = Img("Animation", menu.transform, new Vector3(600, 0)).gameObject.AddComponent<VAnimator>();
        animator.loopCount = 3;
        foreach (var frame in new[] { "frame1", "frame2", "frame3" })
            animator.frameList.Add(new VAnimator.Frame { sprite = Blank(frame), timeMin = 0.1f, timeMax = 0.2f });

        var settings = Make("Settings", menu.transform).AddComponent<VPad>();
        Btn("SettingsBtn", menu.transform, new Vector3(-800, 450), () => settings.BtnShow(1));
        // Both types are 1, the same value the two buttons pass to BtnShow and BtnHide.
        settings.showType = settings.hideType = 1;
        settings.hideV3 = new Vector3(0, -1080);
        // The panel starts inactive at hideV3, one full canvas height (1080) below the centre.
        settings.padRect = (RectTransform)Make("SettingsPanel", settings.transform, settings.hideV3, false).transform;
        var types = new[] { VButtonSwitch.ButtonType.sound, VButtonSwitch.ButtonType.vibro, VButtonSwitch.ButtonType.camera, VButtonSwitch.ButtonType.light };
        var names = new[] { "Sound", "Vibration", "CameraSwitch", "Light" };
        // types and names are parallel arrays read by the same index; the four switches sit at x =
        // -300, -100, 100 and 300.
        for (int i = 0; i < 4; i++)
        {
            var sw = Btn(names[i], settings.padRect, new Vector3(-300 + 200 * i, 0)).gameObject.AddComponent<VButtonSwitch>();
            sw.type = types[i];
            // Each switch gets two sprites, the Off one first and the On one second.
            sw.spriteList = Sprites(names[i] + "Off", names[i] + "On");
        }
        Btn("SettingsClose", settings.padRect, new Vector3(0, -300), () => settings.BtnHide(1));

        var log = Make("Log", menu.transform, new Vector3(0, -350)).AddComponent<VLog>();
        log.logBtn = Btn("LogBtn", log.transform, new Vector3(-800, 0));
        log.canvasGroup = Make("LogPanel", log.transform).AddComponent<CanvasGroup>();
        log.text = Txt("LogText", log.canvasGroup.transform, Vector3.zero, "");
        log.slider = Make("LogSlider", log.canvasGroup.transform, new Vector3(0, 100)).AddComponent<Slider>();
        // The log's text, slider and clean button live under LogPanel, so its CanvasGroup covers
        // all three.
        log.cleanBtn = Btn("LogClean", log.canvasGroup.transform, new Vector3(300, 100));

        Btn("MoreBack", more.transform, new Vector3(-800, 450), game.btnBack);

        // Garage screen
        var garage = game.garage = garageScreen.gameObject.AddComponent<Garage>();
        garage.game = game;
        Btn("Back", garageScreen.transform, new Vector3(-800, 450), game.btnBack2);
        // Player and scripts reach this coin counter through its object name, coinGarage.
        Txt("coinGarage", garageScreen.transform, new Vector3(800, 450), "0").gameObject.AddComponent<VTextValue>();
        Btn("AdsGarage", garageScreen.transform, new Vector3(600, 450), game.btnShowAds);
        garage.carsTrans = Make("Cars", garageScreen.transform).transform;
        garage.carsIndentationV3 = new Vector3(-5, 0, 0);
        for (int i = 0; i < 3; i++)
        {
            // The three garage cars sit at local x = 0, 5 and 10, each with its own CarColor added
            // to the garage list.
            var car = Make("GarageCar" + (i + 1), garage.carsTrans, new Vector3(5 * i, 0, 0));
            garage.carColorList.Add(Paint(car));
        }
        Img("TouchPad", garageScreen.transform, new Vector3(0, 0)).gameObject.AddComponent<TouchPad>();

        var carPanel = Make("CarPanel", garageScreen.transform);
        var pager = Make("Pager", carPanel.transform, new Vector3(0, 300)).AddComponent<VChoosePageAndDot>();
        ((RectTransform)pager.transform).sizeDelta = new Vector2(600, 100);
        // Three pages, one Text each, with dots at x = -50, 0 and 50, 80 below the pager.
        pager.countPage = 3;
        pager.isDotControl = true;
        pager.pagesRect = (RectTransform)Make("Pages", pager.transform).transform;
        for (int i = 0; i < 3; i++)
        {
            Txt("Page" + (i + 1), pager.pagesRect, Vector3.zero, "Car " + (i + 1));
            pager.dotImageList.Add(Img("Dot" + (i + 1), pager.transform, new Vector3(-50 + 50 * i, -80)));
        }
        // Two dot sprites, the plain one first and the selected one second.
        pager.dotSpriteList = Sprites("dot", "dotSelected");
        pager.leftBtn = Btn("Left", carPanel.transform, new Vector3(-700, 0));
        pager.rightBtn = Btn("Right", carPanel.transform, new Vector3(700, 0));

        garage.colorsObj = Make("Colors", carPanel.transform, new Vector3(0, -300));
        // Nine colour items, one per Colors entry, from x = -400 to 400 in steps of 100, each with
        // a contur image inside.
        for (int i = 0; i < 9; i++)
        {
            var item = Img("Color" + (i + 1), garage.colorsObj.transform, new Vector3(-400 + 100 * i, 0)).gameObject.AddComponent<VItem>();
            item.isTakeImage = true;
            Img("contur", item.transform, Vector3.zero);
            garage.itemColors.Add(item);
        }
        // Three frame sprites, in the order ads, coins, selected.
        garage.colorSprites = Sprites("frameAds", "frameCoins", "frameSelected");
        garage.itemBuyCar = Img("BuyCar", carPanel.transform, new Vector3(0, -150)).gameObject.AddComponent<VItem>();
        // The chained assignment sets both flags to true.
        garage.itemBuyCar.isTakeImage = garage.itemBuyCar.isTakeText = true;
        Txt("cost", garage.itemBuyCar.transform, Vector3.zero, "");
        garage.nextBtn = Btn("Next", carPanel.transform, new Vector3(700, -400));
        // The car panel goes in the hide list and the level panel, which starts inactive, in the
        // show list.
        garage.hideLevelObjList.Add(carPanel);

        var levelPanel = Make("LevelPanel", garageScreen.transform, Vector3.zero, false);
        garage.showLevelObjList.Add(levelPanel);
        // Three level buttons at x = -400, 0 and 400, each with lock and select images; they are
        // added to the Game's list, not the garage's.
        for (int i = 0; i < 3; i++)
        {
            var level = Btn("Level" + (i + 1), levelPanel.transform, new Vector3(-400 + 400 * i, 0));
            Img("lock", level.transform, Vector3.zero);
            Img("select", level.transform, Vector3.zero);
            game.btnChooseList.Add(level);
        }
        garage.startBtn = Btn("Start", levelPanel.transform, new Vector3(700, -400));
        garage.backChoose = Btn("BackChoose", levelPanel.transform, new Vector3(-700, -400));
        // The loading object starts inactive, with its progress image at fill 0.
        garage.loadObj = Make("Loading", garageScreen.transform, Vector3.zero, false);
        garage.loadProgressImage = Img("LoadProgress", garage.loadObj.transform, Vector3.zero);
        garage.loadProgressImage.fillAmount = 0;

        // The popup is built the same way in both scenes, inactive under the canvas.
        game.rxPopup = Popup(canvas);
    }

    static void Game()
    {
        Sound();
        var canvas = Canvas();
        // The holder is inactive, so every template under it is inactive in the hierarchy;
        // Player.Show also skips objects under this root name.
        var holder = Make("Prefabs", null, Vector3.zero, false).transform;
        var coin = Make("coin", holder, Vector3.zero);
        // The coin's 3 by 3 by 3 box is a trigger, with a gold-coloured mesh at its centre.
        Box(coin, new Vector3(3, 3, 3), true);
        Mesh("coinMesh", coin.transform, Vector3.zero, new Color(1, 0.8f, 0));

        var gameMode = Make("GameMode", null).AddComponent<GameMode>();
        // One fog colour per city, read by the same index as the city numbers below.
        var fogs = new[] { new Color(0.7f, 0.8f, 1f), new Color(1f, 0.8f, 0.6f), new Color(0.4f, 0.4f, 0.5f) };
        for (int i = 0; i < 3; i++) gameMode.cityList.Add(City("City" + (i + 1), holder, fogs[i], coin));
        // bot false gives each of the three cars the Player tag and its cabin, camera and map-icon
        // children.
        for (int i = 0; i < 3; i++) gameMode.carList.Add(Car("Car" + (i + 1), holder, false));

        var bots = gameMode.botController = Make("Bots", null).AddComponent<RCCBotController>();
        // The two bot templates go only into the bot controller's prefab list, not into carList.
        bots.botPrefabs.Add(Car("Bot1", holder, true));
        bots.botPrefabs.Add(Car("Bot2", holder, true));

        var cameraObj = Make("CarCamera", null, new Vector3(0, 3, -6));
        cameraObj.tag = "MainCamera";
        var rccCamera = cameraObj.AddComponent<RCCCarCamera>();
        rccCamera.cam = cameraObj.AddComponent<Camera>();
        cameraObj.AddComponent<Skybox>();
        // The map camera stands 100 above the origin, pitched 90 degrees about x so it looks
        // straight down.
        gameMode.mapCamTrans = Make("MapCamera", null, new Vector3(0, 100, 0)).transform;
        gameMode.mapCamTrans.gameObject.AddComponent<Camera>();
        gameMode.mapCamTrans.localEulerAngles = new Vector3(90, 0, 0);
        // The arrow rides with the view: in the chase view it stands over the car.
        gameMode.arrowTrans = Make("Arrow", cameraObj.transform, new Vector3(0, 2, 5.5f)).transform;

        var controller = gameMode.carController = Make("CarController", null).AddComponent<CarController>();
        controller.rccCamera = rccCamera;
        var ui = canvas;
        // State adds the four state sprites to each control; of these buttons only Engine gets an
        // onClick listener here.
        controller.gasBtn = State(Btn("Gas", ui, new Vector3(800, -400)));
        controller.brakeBtn = State(Btn("Brake", ui, new Vector3(600, -400)));
        controller.handbrakeBtn = State(Btn("Handbrake", ui, new Vector3(400, -400)));
        controller.leftBtn = State(Btn("LeftBtn", ui, new Vector3(-800, -400)));
        controller.rightBtn = State(Btn("RightBtn", ui, new Vector3(-600, -400)));
        controller.directionBtn = State(Btn("Direction", ui, new Vector3(800, -200)));
        controller.arrowsBtn = State(Btn("Arrows", ui, new Vector3(-800, 200)));
        controller.steeringBtn = State(Btn("Steering", ui, new Vector3(-700, 200)));
        controller.accelerometerBtn = State(Btn("Accelerometer", ui, new Vector3(-600, 200)));
        controller.cameraBtn = State(Btn("CameraBtn", ui, new Vector3(800, 450)));
        controller.engineBtn = State(Btn("Engine", ui, new Vector3(600, 450), gameMode.btnEngine));
        controller.headlightBtn = State(Btn("Headlight", ui, new Vector3(400, 450)));
        controller.fuelImage = Img("FuelGauge", ui, new Vector3(-800, 450));
        // Filled type lets fillAmount show the fuel level.
        controller.fuelImage.type = Image.Type.Filled;
        // These names match the camera children that Car makes for the player cars; the skybox
        // list has four materials, one more than the names, with SkyChase first.
        controller.cameraNameObjList = new List<string> { "CamDriver", "CamHood", "CamTop" };
        foreach (var sky in new[] { "SkyChase", "SkyDriver", "SkyHood", "SkyTop" }) controller.skyboxMatList.Add(Material(sky, Color.white));

        Btn("Fuel", ui, new Vector3(200, 450), gameMode.btnFuel);
        Btn("AdsGame", ui, new Vector3(0, 450), gameMode.btnShowAds);
        Btn("Back", ui, new Vector3(-600, 450), gameMode.btnBack);
        // coinGame is the coin counter looked up by name in this scene.
        Txt("coinGame", ui, new Vector3(-400, 450), "0").gameObject.AddComponent<VTextValue>();
        gameMode.rxPopup = Popup(canvas);
    }

    static CityData City(string name, Transform holder, Color fog, GameObject coin)
    {
        var data = Make(name, holder).AddComponent<CityData>();
        var city = data.transform;
        data.fogColor = fog;
        data.coinPrefab = coin;
        // Ten coin points are laid out below, while at most 6 coins are set per city.
        data.maxCoinInCity = 6;
        data.startTrans = Make("Start", city).transform;
        data.coinPath = Make("CoinPoints", city).transform;
        var points = new[] { new Vector3(30, 0, 30), new Vector3(-50, 0, 80), new Vector3(250, 0, 0), new Vector3(0, 0, 300), new Vector3(-300, 0, 0),
            new Vector3(0, 0, -280), new Vector3(220, 0, 220), new Vector3(-220, 0, 260), new Vector3(260, 0, -200), new Vector3(-240, 0, -240) };
        for (int i = 0; i < points.Length; i++) Make("CoinPoint" + (i + 1), data.coinPath, points[i]);

        data.fuelPumpPath = Make("FuelPumps", city).transform;
        // Two fuel stations, each with a green 12 by 4 by 12 trigger zone and an iconMap child.
        var stations = new[] { new Vector3(0, 0, 120), new Vector3(-400, 0, 400) };
        for (int i = 0; i < stations.Length; i++)
        {
            var station = Make("FuelStation" + (i + 1), data.fuelPumpPath, stations[i]);
            var zone = Make("zone", station.transform);
            Box(zone, new Vector3(12, 4, 12), true);
            zone.AddComponent<MeshRenderer>().sharedMaterial = Material("zone", Color.green);
            Make("iconMap", station.transform);
        }

        data.waypointsPath = Make("Waypoints", city).transform;
        var route = data.waypointsPath.gameObject.AddComponent<RCCAIWaypointsContainer>();
        // The four corners enclose a 200 by 200 square, from x = -140 to 60 and z = -60 to 140,
        // and are added in order WP1 to WP4.
        var corners = new[] { new Vector3(60, 0, -60), new Vector3(60, 0, 140), new Vector3(-140, 0, 140), new Vector3(-140, 0, -60) };
        for (int i = 0; i < corners.Length; i++) route.waypoints.Add(Make("WP" + (i + 1), data.waypointsPath, corners[i]).transform);
        // The brake zone sits at the midpoint of the WP2 to WP3 edge: x from 60 to -140 gives -40,
        // at z = 140.
        var brake = Make("BrakeZone", city, new Vector3(-40, 0, 140));
        Box(brake, new Vector3(60, 4, 20), true);
        brake.AddComponent<RCCAIBrakeZone>().targetSpeed = 30;
        // The solid obstacle sits at the midpoint of the WP3 to WP4 edge: z from 140 to -60 gives
        // 40, at x = -140.
        Box(Make("Obstacle", city, new Vector3(-140, 0, 40)), new Vector3(4, 2, 4), false);
        for (int i = 0; i < 2; i++)
        {
            // The two props sit at x = 30 and -30, at z = -20, each a solid unit box with
            // ResetObjectPosition.
            var prop = Make("Prop" + (i + 1), city, new Vector3(30 - 60 * i, 0, -20));
            Box(prop, new Vector3(1, 1, 1), false);
            prop.AddComponent<ResetObjectPosition>();
        }
        return data;
    }

    static RCCCarControllerV2 Car(string name, Transform holder, bool bot)
    {
        var car = Make(name, holder);
        // A solid 2 by 1.5 by 4 box, not a trigger, is the car's collider.
        Box(car, new Vector3(2, 1.5f, 4), false);
        car.AddComponent<Rigidbody>();
        var rcc = car.AddComponent<RCCCarControllerV2>();
        // Only the front-left wheel gets a WheelCollider.
        rcc.FrontLeftWheelCollider = Make("FrontLeftWheel", car.transform, new Vector3(-0.8f, 0.3f, 1.3f)).AddComponent<WheelCollider>();
        Paint(car);
        // Every car, player or bot, gets a looping EngineSound source.
        Make("EngineSound", car.transform).AddComponent<AudioSource>().loop = true;
        // Bots return early, so they get no Player tag, cabin needles, camera points or map icon.
        if (bot)
        {
            rcc.maxspeed = 80;
            car.AddComponent<RCCAICarController>();
            return rcc;
        }
        // This tag is what Player.Car matches.
        car.tag = "Player";
        Make("speedArrow", car.transform, new Vector3(-0.3f, 1, 0.6f)).AddComponent<RCCArrowCabin>();
        Make("rpmArrow", car.transform, new Vector3(0.3f, 1, 0.6f)).AddComponent<RCCArrowCabin>();
        Make("CamDriver", car.transform, new Vector3(-0.4f, 1.2f, 0.2f));
        Make("CamHood", car.transform, new Vector3(0, 1.3f, 1.8f));
        Make("CamTop", car.transform, new Vector3(0, 8, -4));
        Make("iconMap", car.transform, new Vector3(0, 20, 0));
        return rcc;
    }

    static CarColor Paint(GameObject car)
    {
        // One body renderer and one roof renderer, 1 above the car, each with its own named white
        // material.
        var paint = car.AddComponent<CarColor>();
        paint.bodyRenderers.Add(Mesh("Body", car.transform, Vector3.zero, Color.white));
        paint.dopRenderers.Add(Mesh("Roof", car.transform, new Vector3(0, 1, 0), Color.white));
        return paint;
    }

    static DataBase.CarCost CarCost(int cost)
    {
        // colorCost gets one entry per Colors entry, with the price from ColorCosts at the same
        // index.
        var car = new DataBase.CarCost { cost = cost, colorCost = new List<DataBase.PartCost>() };
        for (int i = 0; i < Colors.Length; i++)
        {
            var c = Colors[i];
            // The second colour halves each channel, e.g. orange (1, 0.5, 0) gives (0.5, 0.25, 0),
            // with alpha left at 1.
            car.colorCost.Add(new DataBase.PartCost { cost = ColorCosts[i], color = c, colorDop = new Color(c.r / 2, c.g / 2, c.b / 2) });
        }
        return car;
    }

    static RxPopup Popup(Transform canvas)
    {
        // The popup starts inactive; OK and Close call the popup's own two handlers.
        var popup = Make("Popup", canvas, Vector3.zero, false).AddComponent<RxPopup>();
        popup.messageText = Txt("Message", popup.transform, new Vector3(0, 100), "");
        Btn("OK", popup.transform, new Vector3(-150, -100), popup.OnOkPopupButton);
        Btn("Close", popup.transform, new Vector3(150, -100), popup.OnClosePopupButton);
        return popup;
    }

    static void Sound()
    {
        var sound = Make("Sounds", null).AddComponent<VSound>();
        // Each clip holds 44100 mono samples at 44100 Hz, one second, with no sample data written.
        foreach (var clip in ClipNames) sound.clips.Add(AudioClip.Create(clip, 44100, 1, 44100, false));
    }

    static Transform Canvas()
    {
        // The canvas is centred at (960, 540) with size 1920 by 1080, so UI offsets given to
        // children count from the screen centre.
        var canvas = Make("Canvas", null, new Vector3(960, 540));
        canvas.AddComponent<Canvas>();
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
        return canvas.transform;
    }

    static GameObject Make(string name, Transform parent, Vector3 position = default, bool active = true)
    {
        var go = new GameObject(name);
        // worldPositionStays false plus the localPosition that follows makes every position
        // relative to the parent; with a null parent, local and world are the same.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        // Active is set before the callers add components, so components added to an inactive
        // object do not run Awake until it is activated.
        go.SetActive(active);
        return go;
    }

    static CanvasGroup Screen(string name, Transform canvas, bool active)
    {
        // Each screen is sized to the whole canvas.
        var screen = Make(name, canvas, Vector3.zero, active);
        ((RectTransform)screen.transform).sizeDelta = new Vector2(1920, 1080);
        return screen.AddComponent<CanvasGroup>();
    }

    static Image Img(string name, Transform parent, Vector3 position)
    {
        var image = Make(name, parent, position).AddComponent<Image>();
        // The sprite takes the object's name, so Show reports sprite= with that same name.
        image.sprite = Blank(name);
        return image;
    }

    static Button Btn(string name, Transform parent, Vector3 position, UnityAction onClick = null)
    {
        var button = Img(name, parent, position).gameObject.AddComponent<Button>();
        // Without a handler the button has no listener.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static Button State(Button button)
    {
        // Every State control gets four sprites, state0 to state3, in that order.
        button.gameObject.AddComponent<VButtonState>().sprites = Sprites("state0", "state1", "state2", "state3");
        return button;
    }

    static Text Txt(string name, Transform parent, Vector3 position, string text)
    {
        var t = Make(name, parent, position).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Only the Russian string is set here; the English stays in the Text itself.
    /// </summary>
    static void Localized(Text text, string russian) => text.gameObject.AddComponent<LocalizeText>().text_ru = russian;

    static void Box(GameObject go, Vector3 size, bool trigger)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
    }

    static MeshRenderer Mesh(string name, Transform parent, Vector3 position, Color color)
    {
        var mesh = Make(name, parent, position).AddComponent<MeshRenderer>();
        mesh.sharedMaterial = Material(name, color);
        return mesh;
    }

    /// <summary>
    /// A Standard-shader material with the given name and colour.
    /// </summary>
    static Material Material(string name, Color color) => new Material(Shader.Find("Standard")) { name = name, color = color };

    static Sprite Blank(string name)
    {
        // A 4 by 4 texture whose pixels are never written, with its pivot at the centre.
        var texture = new Texture2D(4, 4) { name = name };
        return Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Each name gives its own blank sprite, in the order given.
    /// </summary>
    static List<Sprite> Sprites(params string[] names) => names.Select(Blank).ToList();

    // A round button face: opaque inside the circle, transparent in the corners.
    static Sprite Round(string name, int size)
    {
        var texture = new Texture2D(size, size) { name = name };
        for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
            {
                // Distance is measured from pixel centres against radius size/2: with size 64,
                // pixel (0, 0) gives 31.5² + 31.5² = 1984.5 > 1024 and is clear, while pixel (32,
                // 32) gives 0.5 and is white.
                float dx = x + 0.5f - size / 2f, dy = y + 0.5f - size / 2f;
                texture.SetPixel(x, y, dx * dx + dy * dy <= size * size / 4f ? Color.white : Color.clear);
            }
        // Apply uploads the SetPixel changes; without it the sprite would not show the circle.
        texture.Apply();
        return Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
    }
}
