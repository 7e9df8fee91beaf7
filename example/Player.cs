/*
 * Turns text commands into game input and reports: each line is split into words, and the first
 * word picks simulated pointer events, a key press, moving the player car, a pause, or a text dump
 * of one object's components. Start must run first; it fixes the culture, registers the scenes,
 * loads Menu and steps one frame. Click and Drag set the shared Input.mousePosition before each
 * event, and Pointer reads that position into the event data it sends. Most commands that act then
 * step the game five fixed 1/60 s frames through Host.Frame, so handlers and tweens can respond
 * before the next line.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The player's input, one command a line, each followed by frames so that the game answers:
/// click, down, up, drag NAME DX, key KEY, wait SECONDS, goto NAME, show NAME.
/// </summary>
public static class Player
{
    /// <summary>
    /// The one step length used for every frame; wait turns seconds into a frame count with it,
    /// e.g. wait 0.1 gives 0.1 / 0.01667, rounded to 6 frames.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    public static void Start()
    {
        // The engine runs scripts under the invariant culture, whatever the system language.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        Host.LoadScene("Menu");
        Frames(1);
    }

    public static void Run(string line)
    {
        // A null separator array splits on whitespace, and RemoveEmptyEntries drops runs of
        // spaces, so a blank or whitespace-only line yields no words and does nothing.
        var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string command = words[0], name = words.Length > 1 ? words[1] : "";
        switch (command)
        {
            // Returns without the trailing five frames; float.Parse throws on a missing or
            // non-numeric argument.
            case "wait": Frames((int)Math.Round(float.Parse(name, CultureInfo.InvariantCulture) / FrameTime)); return;
            // Enum.Parse is case-sensitive and throws on a name that is not a KeyCode; key breaks
            // out, so the five frames still follow.
            case "key": Input.Press(Enum.Parse<KeyCode>(name)); break;
            // Printing does not step the game, so show can be repeated without changing the state.
            case "show": Console.WriteLine(Show(name)); return;
            default:
                // GameObject.Find sees only active objects, so a target that is hidden or under an
                // inactive parent gets the "no active object" reply.
                var target = Find(name);
                if (target == null) { Console.WriteLine("no active object " + name); return; }
                switch (command)
                {
                    case "click": Click(target); break;
                    case "down": Pointer(target, ExecuteEvents.pointerDownHandler); break;
                    case "up": Pointer(target, ExecuteEvents.pointerUpHandler); break;
                    // drag needs a third word with the pixel offset; without one, words[2] throws.
                    case "drag": Drag(target, float.Parse(words[2], CultureInfo.InvariantCulture)); break;
                    // Only the position moves; the car keeps its rotation and velocity.
                    case "goto": Car().transform.position = target.transform.position; break;
                    // The target lookup runs first, so an unknown command with a name that matches
                    // nothing reports the missing object instead.
                    default: Console.WriteLine("unknown command " + command); return;
                }
                break;
        }
        Frames(5);
    }

    public static void Frames(int count)
    {
        // Stops early once Host.quitRequested is set, so a long wait ends as soon as the game
        // quits.
        for (int i = 0; i < count && !Host.quitRequested; i++) Host.Frame(FrameTime);
    }

    public static GameObject Find(string name) => GameObject.Find(name);

    /// <summary>
    /// Scans the active RCCCarControllerV2 components and returns the first one tagged Player, or
    /// null if there is none.
    /// </summary>
    public static RCCCarControllerV2 Car() => UnityEngine.Object.FindObjectsOfType<RCCCarControllerV2>().FirstOrDefault(x => x.tag == "Player");

    /// <summary>
    /// The event data has no EventSystem, and its position is whatever Input.mousePosition holds
    /// now, so callers must set it before calling.
    /// </summary>
    static PointerEventData Pointer<T>(GameObject target, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
    {
        var data = new PointerEventData(null) { position = Input.mousePosition };
        ExecuteEvents.Execute(target, data, handler);
        return data;
    }

    // A click lands at the object's centre; a raycast filter on it may refuse that point.
    static void Click(GameObject target)
    {
        // The object's world position is used directly as the screen point of the pointer.
        Input.mousePosition = target.transform.position;
        // Any one filter that refuses the point stops the click before any event is sent.
        foreach (var filter in target.GetComponents<ICanvasRaycastFilter>())
            if (!filter.IsRaycastLocationValid(Input.mousePosition, null)) { Console.WriteLine(target.name + ": the point misses the button's shape"); return; }
        // Sends down, up and click in the order of a real tap.
        Pointer(target, ExecuteEvents.pointerDownHandler);
        Pointer(target, ExecuteEvents.pointerUpHandler);
        Pointer(target, ExecuteEvents.pointerClickHandler);
    }

    static void Drag(GameObject target, float dx)
    {
        Input.mousePosition = target.transform.position;
        Pointer(target, ExecuteEvents.pointerDownHandler);
        // Ten equal steps, one frame apart: drag Pad 200 moves 20 per step and ends 200 to the
        // right, with the up event sent at that final point.
        for (int i = 0; i < 10; i++)
        {
            Input.mousePosition += new Vector3(dx / 10, 0);
            Pointer(target, ExecuteEvents.dragHandler);
            Frames(1);
        }
        Pointer(target, ExecuteEvents.pointerUpHandler);
    }

    // The state of an object, active or not: the parts it has.
    public static string Show(string name)
    {
        // If no active object matches, it falls back to every loaded GameObject, inactive ones
        // included, but skips anything under the root named Prefabs.
        var go = Find(name) ?? Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(g => g.name == name && g.transform.root.name != "Prefabs");
        if (go == null) return "no object " + name;
        // activeInHierarchy is false whenever the object or any parent is inactive.
        var s = name + ": active=" + go.activeInHierarchy;
        var text = go.GetComponent<Text>();
        // Newlines are escaped so each report stays on one output line.
        if (text) s += " text=\"" + text.text.Replace("\n", "\\n") + "\"";
        var image = go.GetComponent<Image>();
        if (image) s += " sprite=" + (image.sprite ? image.sprite.name : "none") + " fill=" + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + " alpha=" + image.color.a.ToString("0.00", CultureInfo.InvariantCulture);
        var group = go.GetComponent<CanvasGroup>();
        if (group) s += " alpha=" + group.alpha.ToString("0.00", CultureInfo.InvariantCulture) + " interactable=" + group.interactable;
        var paint = go.GetComponent<CarColor>();
        // Reads only the first body and first second renderer; each list needs at least one entry.
        if (paint) s += " color=" + paint.bodyRenderers[0].material.color + " color2=" + paint.dopRenderers[0].material.color;
        var car = go.GetComponent<RCCCarControllerV2>();
        if (car) s += " fuel=" + car.fuel.Value.ToString("0.000", CultureInfo.InvariantCulture) + " speed=" + car.speed.Value.ToString("0", CultureInfo.InvariantCulture) + " engine=" + car.engineRunning.Value + " reverse=" + car.reverseGear.Value;
        var bot = go.GetComponent<RCCAICarController>();
        if (bot) s += " lap=" + bot.lap + " waypoint=" + bot.currentWaypoint;
        var state = go.GetComponent<VButtonState>();
        if (state) s += " state=" + state.state.Value;
        var sound = go.GetComponent<AudioSource>();
        if (sound) s += " playing=" + sound.isPlaying + " mute=" + sound.mute;
        // Position and rotation are always appended, in world space and Euler degrees.
        return s + " position=" + go.transform.position + " rotation=" + go.transform.eulerAngles;
    }
}
