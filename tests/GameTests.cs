/*
 * Plays the game end to end through scripted input and then checks the results. Each test starts
 * at the menu with World.Menu or in a running drive with World.Drive. It then feeds steps to
 * World.Run (clicks, held buttons, keys, waits, moves to named objects) or sets values directly.
 * Finally it checks the scene, the car, coins, popups and saved data. The static helpers at the
 * top read the player car, the city, a bot, the active coins and the coin count through GameMode
 * and Player, so they have something to read only after a drive has started.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    static RCCCarControllerV2 Car => Player.Car();
    static CityData City => GameMode.gameMode.city;
    static RCCAICarController Bot(int i) => GameMode.gameMode.botController.bots[i];
    static GameObject[] Coins => City.coins.Where(c => c.activeSelf).ToArray();
    static int Coin => GameMode.gameMode.curCoin.Value;

    [Fact]
    public void ChosenCityAndCarAreSpawnedInTheChosenColourWithTheSavedFuel()
    {
        World.Menu(cash: 400);
        // Sets the saved fuel of car index 1 before the menu run, so the spawned Car2 must carry
        // 0.6 over.
        Game.instance.dataSave.cars[1].fuel = 0.6f;
        // Buys the second car with the 400 coins, picks the fourth colour, then chooses and starts
        // the second city.
        World.Run("click Play", "wait 1", "click Right", "wait 1", "click BuyCar", "click OK", "click Color4",
            "click Next", "click Level2", "click OK", "click Level2", "click Start", "wait 1");
        Assert.Equal("City2(Clone)", City.name);
        Assert.Equal("Car2(Clone)", Car.name);
        Assert.Equal(City.startTrans.position, Car.transform.position);
        Assert.Equal(new Color(1, 1, 0), Car.GetComponent<CarColor>().bodyRenderers[0].material.color);
        // The extra renderers are expected at half the body colour: yellow (1, 1, 0) gives (0.5,
        // 0.5, 0).
        Assert.Equal(new Color(0.5f, 0.5f, 0), Car.GetComponent<CarColor>().dopRenderers[0].material.color);
        Assert.Equal(0.6f, Car.fuel.Value);
        Assert.Equal(2, GameMode.gameMode.botController.bots.Count);
        Assert.All(GameMode.gameMode.botController.bots, b => Assert.True(b.carController.speed.Value > 0));
    }

    [Fact]
    public void DrivingIntoACoinPaysAndPlacesNewCoinsFarFromTheCar()
    {
        World.Drive();
        var first = Coins.Single();
        // The single coin present at the start must lie more than 200 units from the car.
        Assert.True(Vector3.Distance(first.transform.position, Car.transform.position) > 200);
        World.Run("goto coin");
        // One coin pays between 10 and 32, and the in-game counter must show the same number.
        Assert.InRange(Coin, 10, 32);
        Assert.Equal(Coin.ToString(), World.Text("coinGame"));
        Assert.InRange(Coins.Length, 1, 2);
        Assert.All(Coins, c => Assert.True(Vector3.Distance(c.transform.position, Car.transform.position) > 200));
    }

    [Fact]
    public void CoinsTakeOnlyFreePointsOver200AwayUpToTheMaximum()
    {
        World.Drive();
        var points = City.cityObjList.Where(x => x.objName == "coin").ToList();
        // Takes one free coin point over 200 away and marks every other free point as taken by
        // pointing its targetObj at its own obj, so AddCoin has only that point to use.
        var last = points.First(x => x.targetObj == null && Vector3.Distance(x.obj.transform.position, Car.transform.position) > 200);
        foreach (var p in points.Where(p => p != last && p.targetObj == null)) p.targetObj = p.obj;
        City.AddCoin();
        Assert.NotNull(last.targetObj);
        // Frees the points marked above; twenty AddCoin calls must then stop at maxCoinInCity
        // coins, each over 200 away.
        foreach (var p in points.Where(p => p.targetObj == p.obj)) p.targetObj = null;
        for (int i = 0; i < 20; i++) City.AddCoin();
        Assert.Equal(City.maxCoinInCity, Coins.Length);
        Assert.All(Coins, c => Assert.True(Vector3.Distance(c.transform.position, Car.transform.position) > 200));
    }

    [Fact]
    public void FuelStationOpensTheRefuelPopupAndCoinsFillTheTank()
    {
        World.Drive(cash: 100);
        Car.fuel.Value = 0.4f;
        World.Run("goto zone");
        // The station price is 50 times the missing fuel: at 0.4 fuel, 50 × 0.6 gives 30 coins.
        int price = (int)(50 * (1 - Car.fuel.Value));
        Assert.Equal("Refuel for <b>" + price + "</b> coins?", World.Text("Message"));
        // While the popup is open, the station zone is hidden and the engine sound muted; OK
        // restores the sound.
        Assert.False(World.Find("zone").GetComponent<MeshRenderer>().enabled);
        Assert.True(World.Find("EngineSound").GetComponent<AudioSource>().mute);
        World.Run("click OK");
        Assert.Equal(1f, Car.fuel.Value);
        Assert.Equal(100 - price, Coin);
        Assert.False(World.Find("EngineSound").GetComponent<AudioSource>().mute);
    }

    [Fact]
    public void FuelPriceGrowsHalfForTheButtonAndTheEmptyTank()
    {
        World.Drive(cash: 100);
        Car.fuel.Value = 0.4f;
        // With 0.4 fuel, the Engine button opens no popup.
        World.Run("click Engine");
        Assert.False(World.Active("Popup"));
        // A fuel pump event prices the refuel like a station does: 50 × (1 − 0.4) = 30.
        CityData.eventFuelPump.OnNext(1);
        Assert.Equal("Refuel for <b>30</b> coins?", World.Text("Message"));
        // The Fuel button adds half: 30 × 1.5 = 45.
        World.Run("click Close", "click Fuel");
        Assert.Equal("Refuel for <b>45</b> coins?", World.Text("Message"));
        World.Run("click Close");
        // An empty tank stops the engine and asks the button price for a full tank, 50 × 1 × 1.5 =
        // 75; paying leaves 100 − 75 = 25.
        Car.fuel.Value = 0;
        Assert.False(Car.engineRunning.Value);
        Assert.Equal("The tank is empty. Refuel for <b>75</b> coins?", World.Text("Message"));
        World.Run("click OK");
        Assert.Equal(25, Coin);
        Assert.True(Car.engineRunning.Value);
    }

    [Fact]
    public void ShortOfCoinsTheRefuelIsPaidByAnAdAndTheEngineRunsAgain()
    {
        World.Drive(cash: 10);
        Car.fuel.Value = 0;
        // With 10 coins, the 75-coin refuel is 65 short.
        Assert.StartsWith("The tank is empty. Not enough <b>65</b> coins.", World.Text("Message"));
        // OK pays by the ad: the tank fills and the balance becomes 10 + 50 − 75, that is −15.
        World.Run("click OK");
        Assert.Equal(1f, Car.fuel.Value);
        Assert.Equal(10 + 50 - 75, Coin);
        Assert.True(Car.engineRunning.Value);
        // Holding Gas for a second must move the car, showing that the engine runs again.
        World.Run("down Gas", "wait 1");
        Assert.True(Car.speed.Value > 0);
    }

    [Fact]
    public void TheTankRunsDryByDriving()
    {
        World.Drive(cash: 100);
        // RCCCarControllerV2 burns 0.0002 fuel per metre, so 0.01 lasts 50 metres, and the drive
        // to CoinPoint3 must be longer than that.
        Car.fuel.Value = 0.01f;
        World.Run("goto CoinPoint3");
        Assert.Equal(0, Car.fuel.Value);
        Assert.StartsWith("The tank is empty.", World.Text("Message"));
    }

    [Fact]
    public void AdButtonPaysInTheGame()
    {
        World.Drive();
        World.Run("click AdsGame", "click OK");
        Assert.Equal(50, Coin);
    }

    [Fact]
    public void ArrowPointsAtTheNearestCoinOrAtAFuelStationWhenLow()
    {
        World.Drive();
        var arrow = GameMode.gameMode.arrowTrans;
        // A dot product above 0.99 means the arrow points within about 8° of the target.
        Car.transform.position = new Vector3(-300, 0, -400);
        World.Run("wait 1.2");
        var coin = Coins.Single().transform.position;
        Assert.True(Vector3.Dot(arrow.forward, (coin - Car.transform.position).normalized) > 0.99f);
        // At 0.2 fuel, the arrow must switch from the coin to FuelStation1.
        Car.fuel.Value = 0.2f;
        World.Run("wait 1.2");
        var station = World.Find("FuelStation1").transform.position;
        Assert.True(Vector3.Dot(arrow.forward, (station - Car.transform.position).normalized) > 0.99f);
    }

    [Fact]
    public void ControlsDriveTheCarFlipTheGearPickOneModeAndShowTheCarsState()
    {
        World.Drive();
        // RCCCarControllerV2 gains 25 km/h per second less 3 of drag, so 2 s of gas reach about 44
        // km/h and cover about 12 m, past the 5 asserted.
        World.Run("down Gas", "wait 2");
        Assert.True(Car.transform.position.z > 5);
        // At full steer the car turns 60° per second once it is over 10 km/h, so 0.5 s gives about
        // 30°, inside 5–90.
        World.Run("down RightBtn", "wait 0.5", "up RightBtn");
        float heading = Car.transform.eulerAngles.y;
        Assert.InRange(heading, 5, 90);
        World.Run("down LeftBtn", "wait 0.2", "up LeftBtn", "up Gas");
        Assert.True(Car.transform.eulerAngles.y < heading - 2);
        foreach (var pedal in new[] { "Brake", "Handbrake" })
        {
            float speed = Car.speed.Value;
            // Braking takes 60 km/h per second, so 0.2 s at full pedal, with drag, drops about
            // 12.6 km/h, more than the 8 asserted.
            World.Run("down " + pedal, "wait 0.2", "up " + pedal);
            Assert.True(Car.speed.Value < speed - 8);
        }
        // Reverse shows as button state 1 with the state1 sprite, a looping reverse sound and
        // car_transmission_r active; a second click deactivates the reverse object.
        World.Run("click Direction");
        Assert.True(Car.reverseGear.Value);
        Assert.Equal(1, World.Find("Direction").GetComponent<VButtonState>().state.Value);
        Assert.Equal("state1", World.Find("Direction").GetComponent<Image>().sprite.name);
        Assert.True(World.Find("reverse").GetComponent<AudioSource>().loop);
        Assert.True(World.Active("car_transmission_r"));
        World.Run("click Direction");
        Assert.False(World.Active("reverse"));
        World.Run("click Steering");
        // Steering switches on alone, as the car's control modes exclude each other; picking
        // Accelerometer then turns steering off.
        Assert.Equal(new[] { 0, 1, 0 }, new[] { "Arrows", "Steering", "Accelerometer" }.Select(n => World.Find(n).GetComponent<VButtonState>().state.Value));
        World.Run("click Accelerometer");
        Assert.False(Car.steeringWheelControl.Value);
        World.Run("click Headlight");
        Assert.Equal(1, World.Find("Headlight").GetComponent<VButtonState>().state.Value);
        World.Run("click Headlight");
        Assert.False(Car.headLightsOn.Value);
        Assert.Equal(1, World.Find("Engine").GetComponent<VButtonState>().state.Value);
        Car.fuel.Value = 0.25f;
        // The fuel gauge's fill amount follows the fuel value directly.
        Assert.Equal(0.25f, World.Find("FuelGauge").GetComponent<Image>().fillAmount);
    }

    [Fact]
    public void CameraButtonCyclesTheViewsAndTheNeedlesFollowInTheFirst()
    {
        World.Drive();
        var camera = World.Find("CarCamera");
        World.Run("click CameraBtn");
        // The first press parents the camera under CamDriver, disables the chase script and swaps
        // in the driver skybox.
        Assert.Equal("CamDriver", camera.transform.parent.name);
        Assert.False(camera.GetComponent<RCCCarCamera>().enabled);
        Assert.Equal("SkyDriver", camera.GetComponent<Skybox>().material.name);
        World.Run("down Gas", "wait 2");
        // In that view, the speed and rpm needles must move off 120° once the car speeds up.
        Assert.NotEqual(120f, World.Find("speedArrow").transform.localEulerAngles.z, 1);
        Assert.NotEqual(120f, World.Find("rpmArrow").transform.localEulerAngles.z, 1);
        // Two more presses reach CamTop, and one more returns to state 0 with the chase camera and
        // skybox, so the button cycles four views.
        World.Run("click CameraBtn", "click CameraBtn");
        Assert.Equal("CamTop", camera.transform.parent.name);
        Assert.Equal("SkyTop", camera.GetComponent<Skybox>().material.name);
        World.Run("click CameraBtn");
        Assert.Equal(0, GameMode.gameMode.carController.cameraState.Value);
        Assert.Null(camera.transform.parent);
        Assert.True(camera.GetComponent<RCCCarCamera>().enabled);
        Assert.Equal("SkyChase", camera.GetComponent<Skybox>().material.name);
    }

    [Fact]
    public void BotsLapTheRoute()
    {
        World.Drive();
        World.Run("wait 60");
        Assert.All(GameMode.gameMode.botController.bots, b => Assert.True(b.lap >= 1));
    }

    [Fact]
    public void PassingTheLastWaypointCountsALap()
    {
        World.Drive();
        var bot = Bot(0);
        var route = bot.waypointsContainer.waypoints;
        // With the bot set on its last waypoint, two frames must raise its lap count to 1 and wrap
        // the waypoint index to 0.
        bot.currentWaypoint = route.Count - 1;
        bot.transform.position = route[route.Count - 1].position;
        Player.Frames(2);
        Assert.Equal(1, bot.lap);
        Assert.Equal(0, bot.currentWaypoint);
    }

    [Fact]
    public void BotsSteerAroundObstaclesSlowInBrakeZonesAndBackUpWhenStuck()
    {
        World.Drive();
        var bot = Bot(0);
        var rock = new GameObject("rock");
        rock.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        // Puts a 2 m box 8 m ahead of the bot and 0.8 m to its right, so the bot must steer left,
        // away from it.
        rock.transform.position = bot.transform.position + bot.transform.forward * 8 + bot.transform.rotation * Vector3.right * 0.8f;
        Player.Frames(3);
        Assert.True(bot.carController.steerInput < 0);

        var other = Bot(1);
        other.transform.position = World.Find("BrakeZone").transform.position;
        World.Run("wait 2");
        // RCCAIBrakeZone defaults to 30, and the bound of 40 leaves room above it.
        Assert.InRange(other.carController.speed.Value, 0, 40);

        // A top speed of 0 pins the bot in place, so after 4.5 s it must shift into reverse and 2
        // s later back into forward.
        bot.carController.maxspeed = 0;
        World.Run("wait 4.5");
        Assert.True(bot.carController.reverseGear.Value);
        World.Run("wait 2");
        Assert.False(bot.carController.reverseGear.Value);
    }

    [Fact]
    public void KnockedPropsGoBackIconsTurnWithTheCarAndTheMapKeepsItsTilt()
    {
        World.Drive();
        World.Run("wait 8");
        var prop = World.Find("Prop1").transform;
        var start = prop.position;
        // A prop pushed 5 units aside must stand at its old place again within 23 s.
        prop.position += new Vector3(5, 0, 0);
        World.Run("wait 23");
        Assert.Equal(start, prop.position);

        Car.transform.rotation = Quaternion.Euler(0, 70, 0);
        World.Run("wait 0.3");
        var icons = City.GetComponentsInChildren<Transform>().Where(t => t.name == "iconMap");
        // Each map icon must take the car's 70° heading, to one decimal place.
        Assert.All(icons, i => Assert.Equal(70, i.eulerAngles.y, 1));

        var map = GameMode.gameMode.mapCamTrans;
        map.localEulerAngles = new Vector3(80, 30, 10);
        Player.Frames(1);
        // The map camera must return to a 90° pitch with no roll while keeping its 30° yaw.
        Assert.True((new Vector3(90, 30, 0) - map.localEulerAngles).magnitude < 0.01f);
    }

    [Fact]
    public void BackReturnsToTheMenuSavingCoinsAndFuel()
    {
        World.Drive();
        World.Run("goto coin");
        int coins = Coin;
        float fuel = Car.fuel.Value;
        // Escape leads back to the menu, where the garage must show the coins won and car 0 must
        // keep the fuel left.
        World.Run("key Escape", "wait 0.2");
        Assert.Equal("Menu", Host.activeScene);
        World.Run("click Play", "wait 1");
        Assert.Equal(coins.ToString(), World.Text("coinGarage"));
        Assert.Equal(fuel, Game.instance.dataSave.cars[0].fuel);
        // The in-game Back button must also return to the menu.
        World.Run("click Next", "click Start", "wait 1", "click Back", "wait 0.2");
        Assert.Equal("Menu", Host.activeScene);
    }
}
