/*
 * Runs the game from the console. Boot clears the engine, registers the scenes that Scenes builds
 * and loads Menu. Main then plays one command per line until input ends or the engine reports a
 * quit. A click or drive runs one engine frame, and wait runs frames for a span of seconds. Show
 * prints the active canvas tree and the taxi's state, and a malformed line prints the command
 * list.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: loads the scenes, runs the frames and plays typed commands, one a line.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Boot();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Command(line);
        }
    }

    public static void Boot()
    {
        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene("Menu");
    }

    public static void Command(string line)
    {
        // Runs of spaces are dropped, so an empty line has no words and words[0] throws
        // IndexOutOfRangeException, which prints the command list.
        var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "click": Click(words[1]); break;
                // Speed is optional and defaults to 0, so "drive 30 40" puts the taxi at x 30, z
                // 40 with speed 0.
                case "drive": Drive(Number(words[1]), Number(words[2]), words.Length > 3 ? Number(words[3]) : 0); break;
                // Frames are 0.02 seconds each, so "wait 1" runs about fifty of them.
                case "wait": Engine.Run(Number(words[1])); break;
                case "show": Show(); break;
                default: throw new FormatException();
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            // Only bad input lands here: an unknown command, a missing word or a number
            // float.Parse rejects.
            Console.WriteLine("Commands: click PATH, drive X Z [SPEED], wait SECONDS, show");
        }
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Click(string path)
    {
        var go = GameObject.Find(path);
        var button = go == null ? null : go.GetComponent<Button>();
        // A missing object, one without a Button, or a disabled Button is refused without a frame;
        // otherwise the click runs inside a frame, where the engine handles input.
        if (button == null || !button.enabled) Console.WriteLine(path + " cannot be clicked");
        else Engine.Frame(button.onClick.Invoke);
    }

    static void Drive(float x, float z, float speed)
    {
        var game = GameController.Instance;
        var taxi = game == null ? null : game.currentTaxiGo;
        // The taxi keeps its height; only x and z come from the command.
        if (taxi == null || !taxi.GetComponent<RCCCarControllerV2>().DriveTo(new Vector3(x, taxi.transform.position.y, z), speed))
            Console.WriteLine("The taxi has no control");
        Engine.Frame();
    }

    // Each active object under the canvas with its text, then the taxi, the pickup and the arrow.
    static void Show()
    {
        Print(GameObject.Find("Canvas").transform, "");
        if (GameController.Instance == null) return;
        var taxi = GameController.Instance.currentTaxiGo;
        Console.WriteLine("Taxi " + taxi.name + " at " + taxi.transform.position + " speed " + taxi.GetComponent<RCCCarControllerV2>().speed
            + " heading " + taxi.transform.rotation.eulerAngles.y.ToString("F0"));
        var order = GameController.Instance.order;
        if (order != null && order.pickPoint.gameObject.activeInHierarchy) Console.WriteLine("Pickup point at " + order.pickPoint.position);
        var arrow = GameManager.Instance.arrow;
        if (arrow.activeInHierarchy) Console.WriteLine("Arrow heading " + arrow.transform.rotation.eulerAngles.y.ToString("F0"));
    }

    static void Print(Transform t, string indent)
    {
        // A switched-off object hides its whole subtree, and each level is indented two more
        // spaces.
        if (!t.gameObject.activeSelf) return;
        var line = indent + t.name;
        var text = t.GetComponent<Text>();
        var image = t.GetComponent<Image>();
        if (text != null) line += ": " + text.text.Replace("\n", " / ");
        if (image != null && t.parent.GetComponent<Bar>() != null) line += " fill " + image.fillAmount.ToString("F2");
        if (image != null && image.sprite != null) line += " [" + image.sprite.name + "]";
        if (image != null && !image.enabled) line += " (blinked off)";
        // Children of a Map are icons, so their local position and turn about z are printed.
        if (t.parent != null && t.parent.GetComponent<Map>() != null)
            line += " at " + t.localPosition + " turned " + t.localRotation.eulerAngles.z.ToString("F0");
        Console.WriteLine(line);
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), indent + "  ");
    }
}
