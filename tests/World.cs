using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world, its own save folder and the game's static state as a
/// new process has it, then plays the example's scenes with the player's commands.
/// </summary>
static class World
{
    public static void Empty(string lang = "en_US.UTF-8")
    {
        Host.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "car-game-tests", Guid.NewGuid().ToString("N")));
        Environment.SetEnvironmentVariable("LANG", lang);
        VChoosePageAndDot.currentPage.Value = 0;
        Garage.curCar = Garage.curLevel = Garage.coinForAds = 0;
        Garage.curColorRGB = Garage.curColorRGB2 = default;
        Preferences.soundEnabled.Value = Preferences.lightEnabled.Value = true;
        Preferences.cameraEnabled.Value = false;
    }

    // The Menu as the first start shows it; cash is the coins the older prefs hold.
    public static Game Menu(int cash = 0, string lang = "en_US.UTF-8")
    {
        Empty(lang);
        if (cash > 0) PlayerPrefs.SetInt("cash", cash);
        Player.Start();
        return Game.instance;
    }

    // From the Menu's Start into the Game scene on the chosen level and car.
    public static GameMode Drive(int cash = 0)
    {
        Menu(cash);
        Run("click Play", "wait 1", "click Next", "click Start", "wait 1");
        return GameMode.gameMode;
    }

    public static void Run(params string[] lines) { foreach (var l in lines) Player.Run(l); }

    public static string Output(params string[] lines)
    {
        var old = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        try { Run(lines); } finally { Console.SetOut(old); }
        return w.ToString();
    }

    public static GameObject Find(string name) => Player.Find(name);
    public static string Text(string name) => Find(name).GetComponent<Text>().text;
    public static bool Active(string name) => Find(name) != null;
}
