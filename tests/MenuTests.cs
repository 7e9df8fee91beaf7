/*
 * Drives the menu and garage scenes through World and checks what the player sees and what the
 * save holds after each command. Garage and Levels are shortcuts: they start the menu and slide to
 * the garage, and Levels also opens the level panel, so later commands assume those screens.
 * Purchases follow one pattern. A click opens the popup, and "click OK" then either spends coins
 * or, when coins run short or the item is ad-only, plays an ad whose result decides the reward.
 * Each test starts through World, which resets the shared static state first.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// The "wait 1" lets the slide from the menu to the garage finish, because clicks sent during
    /// the slide are ignored.
    /// </summary>
    static void Garage(int cash = 0) { World.Menu(cash); World.Run("click Play", "wait 1"); }
    static void Levels(int cash = 0) { Garage(cash); World.Run("click Next"); }
    /// <summary>
    /// Returns the sprite's name, so tests compare button states by name.
    /// </summary>
    static string Sprite(string name) => World.Find(name).GetComponent<Image>().sprite.name;
    /// <summary>
    /// Reads the material colour of the car's first body renderer, which is the colour the garage
    /// car is painted with.
    /// </summary>
    static Color Paint(string car) => World.Find(car).GetComponent<CarColor>().bodyRenderers[0].material.color;

    [Fact]
    public void FirstStartMigratesOneBasedOldPrefsThenLaterStartsLoadTheSave()
    {
        // World.Empty is used instead of World.Menu so the old prefs can be written before the
        // first Player.Start.
        World.Empty();
        PlayerPrefs.SetInt("cash", 120);
        // Old keys count levels and cars from one, so "choose2" and "car2" unlock index 1 of the
        // new lists, and index 2 stays locked.
        PlayerPrefs.SetInt("choose2", 1);
        PlayerPrefs.SetInt("car2", 1);
        Player.Start();
        var ds = Game.instance.dataSave;
        Assert.Equal(120, ds.coin);
        Assert.Equal(new[] { false, false, true }, ds.itemLockList);
        Assert.Equal(new[] { false, false, true }, ds.cars.Select(c => c.isLock));
        // Every migrated car starts with colour index 8 selected.
        Assert.Equal(new[] { false, true, true, false, true, true, false, true, false }, ds.cars[0].colorLock);
        Assert.All(ds.cars, c => Assert.Equal(8, c.color));

        // A second start reads the existing save, so the new "cash" value of 999 is ignored and
        // the coins stay at 120.
        PlayerPrefs.SetInt("cash", 999);
        Host.Reset();
        Player.Start();
        Assert.Equal(120, Game.instance.COIN.Value);
    }

    [Fact]
    public void PlaySlidesToTheGarageBackAndEscapeReturnAndEscapeQuits()
    {
        Garage();
        Assert.False(World.Active("MenuScreen"));
        World.Run("click Back", "wait 1");
        Assert.True(World.Active("MenuScreen"));
        Assert.False(World.Active("GarageScreen"));
        // Escape in the garage acts like Back; in the menu, as the next step shows, it requests
        // quitting instead.
        World.Run("click Play", "wait 1", "key Escape", "wait 1");
        Assert.True(World.Active("MenuScreen"));
        Assert.False(Host.quitRequested);
        World.Run("key Escape");
        Assert.True(Host.quitRequested);
    }

    [Fact]
    public void BackAndEscapeDuringATransitionDoNothing()
    {
        World.Menu();
        // Back and Escape arrive before the one-second slide ends, so the garage is still reached
        // and nothing quits.
        World.Run("click Play", "click Back", "key Escape", "wait 1");
        Assert.False(Host.quitRequested);
        Assert.True(World.Active("GarageScreen"));
        Assert.False(World.Active("MenuScreen"));
        World.Run("click Back", "key Escape", "wait 1");
        Assert.True(World.Active("MenuScreen"));
        Assert.False(World.Active("GarageScreen"));
        Assert.False(Host.quitRequested);
    }

    [Fact]
    public void LevelsAreChosenBoughtForCoinsOrUnlockedByAd()
    {
        // Level 2 costs 100, so 150 coins buy it and leave 50.
        Levels(cash: 150);
        World.Run("click Level2");
        Assert.Equal("Buy the selected item for <b>100</b> coins?", World.Text("Message"));
        // The first OK pays. The second click on the now unlocked level selects it, which gives
        // curLevel 1 because levels count from zero, and moves the "select" frame onto it.
        World.Run("click OK", "click Level2");
        Assert.False(Game.instance.dataSave.itemLockList[1]);
        Assert.Equal("50", World.Text("coinGarage"));
        Assert.Equal(1, global::Garage.curLevel);
        Assert.Equal(new Vector3(960, 540), World.Find("select").transform.position);
        Assert.True(World.Active("lock"));
        // With 50 coins left, one OK opens the third level, after which no lock object remains.
        World.Run("click Level3", "click OK");
        Assert.False(Game.instance.dataSave.itemLockList[2]);
        Assert.False(World.Active("lock"));
    }

    [Fact]
    public void ShortOfCoinsTheOfferIsAnAdThatPaysAndTheLevelStaysLocked()
    {
        // With no cash the message starts with the price and goes on to offer an ad.
        Levels();
        World.Run("click Level2");
        Assert.StartsWith("Not enough <b>100</b> coins.", World.Text("Message"));
        // The ad pays 50 coins but leaves the level locked, and OK closes the popup.
        World.Run("click OK");
        Assert.Equal("50", World.Text("coinGarage"));
        Assert.True(Game.instance.dataSave.itemLockList[1]);
        Assert.False(World.Active("Popup"));
    }

    [Fact]
    public void AdButtonPaysCoinForAdsInTheMenu()
    {
        var game = World.Menu();
        // The ad reward reaches both the live coin value and the save under the "data" key.
        World.Run("click Ads", "click OK");
        Assert.Equal(50, game.COIN.Value);
        Assert.Equal(50, ((DataSave)PlayerPrefsSerializer.Load("data")).coin);
    }

    [Fact]
    public void ASkippedOrFailedAdPaysAndUnlocksNothing()
    {
        Levels();
        // Neither the skipped ads nor the failed one pay coins or unlock anything, whether offered
        // for a level or by the menu's Ads button.
        Advertisement.result = ShowResult.Skipped;
        World.Run("click Level3", "click OK", "click Close", "click Level2", "click OK", "click Close");
        Advertisement.result = ShowResult.Failed;
        World.Run("click Back", "wait 1", "click Ads", "click OK", "click Close");
        Assert.Equal(0, Game.instance.COIN.Value);
        Assert.True(Game.instance.dataSave.itemLockList[2]);
    }

    [Fact]
    public void PopupShowsItsMessageByTypeAndCloseLetsTimeRunAgain()
    {
        var popup = World.Menu().rxPopup;
        string[] expected = { "View ads and get <b>50</b> coins?", "Not enough <b>20</b> coins.\nView ads and get <b>50</b> coins?",
            "Buy the selected item for <b>30</b> coins?", "Open new element for viewing ads?", "Refuel for <b>30</b> coins?",
            "The tank is empty. Refuel for <b>30</b> coins?", "The tank is empty. Not enough <b>20</b> coins.\nView ads and get <b>50</b> coins?" };
        // With init(type, 50, 10, 30) the messages show 50 as the ad reward and 30 as the price.
        // The shortfall in types 1 and 6 is 30 minus 10, that is 20.
        for (int type = 0; type < 7; type++)
        {
            popup.init(type, 50, 10, 30);
            Assert.Equal(expected[type], popup.messageText.text);
        }
        // Opening the popup stopped time, and Close must set timeScale back to 1.
        Assert.Equal(0, Time.timeScale);
        World.Run("click Close");
        Assert.False(World.Active("Popup"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void CarsPageAndALockedCarIsBoughtForCoinsOrByAd()
    {
        // The second car costs 200, so 250 coins buy it and leave 50.
        Garage(cash: 250);
        World.Run("click Right", "wait 1");
        // One page to the right moves the car row to x −5 and marks the second dot.
        Assert.Equal(new Vector3(-5, 0, 0), World.Find("Cars").transform.localPosition);
        Assert.Equal("dotSelected", Sprite("Dot2"));
        Assert.Equal("200", World.Text("cost"));
        // Next is hidden while the shown car is locked and appears once the car is bought.
        Assert.False(World.Active("Next"));
        World.Run("click BuyCar", "click OK");
        Assert.False(Game.instance.dataSave.cars[1].isLock);
        Assert.Equal("50", World.Text("coinGarage"));
        Assert.True(World.Active("Next"));
        // Dot3 jumps straight to the third car, and with only 50 coins its OK still unlocks it.
        // Right is hidden on the last page.
        World.Run("click Dot3", "wait 1", "click BuyCar", "click OK");
        Assert.False(Game.instance.dataSave.cars[2].isLock);
        Assert.False(World.Active("Right"));
        // Left from the third page leaves curCar at 1, the zero-based index of the second car.
        World.Run("click Left", "wait 1");
        Assert.Equal(1, global::Garage.curCar);
    }

    [Fact]
    public void ShortOfCoinsForACarTheAdPaysAndTheCarStaysLocked()
    {
        Garage();
        // Without coins, OK plays an ad that pays 50 and leaves the car locked.
        World.Run("click Right", "click BuyCar", "click OK");
        Assert.Equal("50", World.Text("coinGarage"));
        Assert.True(Game.instance.dataSave.cars[1].isLock);
    }

    [Fact]
    public void ColoursPaintTheCarAndLockedOnesAreBoughtLikeCars()
    {
        // 60 coins cover the 50-coin colour at Color2 once, leaving 10.
        Garage(cash: 60);
        // Color9 is index 8, the saved colour, so it carries the selected frame; locked colours
        // show a coin or an ad frame instead.
        Assert.Equal("frameSelected", World.Find("Color9").GetComponent<VItem>().GetImage("contur").sprite.name);
        Assert.Equal("frameCoins", World.Find("Color2").GetComponent<VItem>().GetImage("contur").sprite.name);
        Assert.Equal("frameAds", World.Find("Color3").GetComponent<VItem>().GetImage("contur").sprite.name);
        // The next car has the same colour index saved, but its own colour under that index.
        Game.instance.db.carsCostList[1].colorCost[8].color = new Color(0, 1, 1);
        // Garage.curColorRGB comes from the shown car's own colour table, under the saved index
        // the cars share.
        World.Run("click Right");
        Assert.Equal(new Color(0, 1, 1), global::Garage.curColorRGB);
        // Color4 paints only the first car yellow and takes the selection frame off Color9.
        World.Run("click Left", "click Color4");
        Assert.Equal(new Color(1, 1, 0), Paint("GarageCar1"));
        Assert.Equal(Color.white, Paint("GarageCar2"));
        Assert.False(World.Find("Color9").GetComponent<VItem>().GetRect("contur").gameObject.activeSelf);
        // The first click and OK buy the colour, and the second click applies it.
        World.Run("click Color2", "click OK", "click Color2");
        Assert.Equal(10, Game.instance.COIN.Value);
        Assert.Equal(new Color(0, 0, 1), Paint("GarageCar1"));
        // With 10 coins, Color5's OK becomes an ad that pays 50, making 60, and leaves that colour
        // locked. Color3 is an ad colour, so its OK unlocks index 2 without paying any coins.
        World.Run("click Color5", "click OK", "click Color3", "click OK");
        Assert.Equal(60, Game.instance.COIN.Value);
        Assert.True(Game.instance.dataSave.cars[0].colorLock[4]);
        Assert.False(Game.instance.dataSave.cars[0].colorLock[2]);
    }

    [Fact]
    public void NextShowsTheLevelsAndStartLoadsTheGameOnceWhileTheBarFills()
    {
        World.Menu();
        // Several Play and Back round trips come first, then Next opens the level panel and
        // BackChoose closes it again.
        World.Run("click Play", "wait 1", "click Back", "wait 1", "click Play", "wait 1", "click Back", "wait 1", "click Play", "wait 1", "click Next");
        Assert.True(World.Active("LevelPanel"));
        Assert.False(World.Active("CarPanel"));
        World.Run("click BackChoose");
        Assert.False(World.Active("LevelPanel"));
        World.Run("click Next");
        var start = World.Find("Start");
        var console = System.Console.Out;
        var log = new StringWriter();
        System.Console.SetOut(log);
        // Start is clicked through the event system while the console is captured, so the test can
        // assert exactly one LoadSceneAsync line.
        UnityEngine.EventSystems.ExecuteEvents.Execute(start, new UnityEngine.EventSystems.PointerEventData(null), UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
        System.Console.SetOut(console);
        Assert.Equal("LoadSceneAsync: Game" + System.Environment.NewLine, log.ToString());
        // Two frames in, the loading panel is up and the bar stands at 0.3 before the scene is
        // ready.
        Player.Frames(2);
        Assert.True(World.Active("Loading"));
        Assert.Equal(0.3f, World.Find("LoadProgress").GetComponent<Image>().fillAmount, 3);
        // After 0.1 s the Game scene is active, an interstitial ad has been shown and
        // Game.isLoadScene is cleared again.
        var output = World.Output("wait 0.1");
        Assert.Equal("Game", Host.activeScene);
        Assert.NotNull(GameMode.gameMode);
        Assert.Contains("AdMob: interstitial ad shown", output);
        Assert.False(global::Game.isLoadScene);
    }

    [Fact]
    public void DraggingTurnsTheCarAndReleasingTurnsItBack()
    {
        Garage();
        var car = World.Find("GarageCar1").transform;
        // Five drags of 20 pixels each turn the car, and after release plus one second its
        // rotation is back at zero.
        World.Run("down TouchPad");
        for (int i = 0; i < 5; i++) { Input.mousePosition += new Vector3(20, 0); UnityEngine.EventSystems.ExecuteEvents.Execute(World.Find("TouchPad"), new UnityEngine.EventSystems.PointerEventData(null), UnityEngine.EventSystems.ExecuteEvents.dragHandler); }
        Assert.NotEqual(0, car.eulerAngles.y);
        World.Run("up TouchPad", "wait 1");
        Assert.Equal(Vector3.zero, car.localEulerAngles);
    }

    [Fact]
    public void SettingsSwitchesFlipPersistAndSoundOffPlaysNothing()
    {
        World.Menu();
        // Turning sound off stores 0 under "SoundEnabled", switches the sprite and stops
        // VSound.Play from creating a "coin_pickup" object.
        World.Run("click SettingsBtn", "wait 1", "click Sound");
        Assert.False(Preferences.soundEnabled.Value);
        Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled"));
        Assert.Equal("SoundOff", Sprite("Sound"));
        VSound.Play("coin_pickup");
        Assert.Null(World.Find("coin_pickup"));
        // Camera and light exclude each other: switching the camera on turns the light off, and
        // switching the light on turns the camera off and stores 0.
        World.Run("click Vibration", "click CameraSwitch");
        Assert.True(Preferences.cameraEnabled.Value);
        Assert.False(Preferences.lightEnabled.Value);
        World.Run("click Light");
        Assert.False(Preferences.cameraEnabled.Value);
        Assert.Equal(0, PlayerPrefs.GetInt("CameraEnabled"));
        Assert.Equal(0, PlayerPrefs.GetInt("VibrationEnabled"));
        // With sound back on and the panel closed, a played clip gets an AudioSource that is
        // playing.
        World.Run("click Sound", "click SettingsClose", "wait 1");
        Assert.False(World.Active("SettingsPanel"));
        VSound.Play("coin_pickup");
        Assert.True(World.Find("coin_pickup").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void MoreGamesAndPolicyOpenTheAccountsAddresses()
    {
        World.Menu();
        // Each button writes an OpenURL line with its address to the console, which the test
        // captures.
        var output = World.Output("click MoreGames", "click Policy");
        Assert.Contains("OpenURL: market://search?q=pub:JalsaZo", output);
        Assert.Contains("OpenURL: https://policies.example/document/1", output);
    }

    [Fact]
    public void ShareCapturesTheAreaToAnImageAndSharesItWithTheText()
    {
        World.Menu();
        // The waited half second makes Time.time non-zero. At exactly 0.5 s the name would be
        // "img_500": the time in milliseconds with the dot removed.
        World.Run("wait 0.5");
        string name = "img_" + (Time.time * 1000).ToString().Replace(".", string.Empty);
        // Share writes the captured image under persistentDataPath and passes both its path and
        // the text to the share call.
        var output = World.Output("click Share");
        var file = Path.Combine(Application.persistentDataPath, name + ".png");
        Assert.Contains("Share: I found my psychological age!", output);
        Assert.Contains(file, output);
        // Checks the first four bytes of the written file, then that the share canvas group is
        // fully visible again.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file).Take(4));
        Assert.Equal(1, Game.instance.shareCanvasGroup.alpha);
    }

    [Fact]
    public void HoldingTheCheatButtonFiveSecondsUnlocksEveryLevel()
    {
        var game = World.Menu();
        // A four-second hold unlocks nothing, while a hold past five seconds unlocks every level.
        World.Run("down cheatBtn", "wait 4", "up cheatBtn", "wait 2");
        Assert.True(game.dataSave.itemLockList[1]);
        World.Run("down cheatBtn", "wait 5.2", "up cheatBtn");
        Assert.All(game.dataSave.itemLockList, Assert.False);
    }

    [Fact]
    public void RussianSystemGetsRussianTexts()
    {
        // The LANG value passed to World.Empty decides the language of the title, of
        // LanguageController strings and of popup messages.
        var game = World.Menu(lang: "ru_RU.UTF-8");
        Assert.Equal("Городской водитель", World.Text("Title"));
        Assert.Equal("Да", LanguageController.GetString("yes"));
        World.Run("click Ads");
        Assert.Equal("Посмотреть рекламу и получить <b>50</b> монет?", World.Text("Message"));
    }
}
