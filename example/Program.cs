/*
 * Runs the game as a text loop. It builds the scene list, loads the title scene, then runs each
 * input line as a command and prints a status line after it. A wait command advances frames until
 * the given game time has passed. A one-word command calls a button's handler on the screen shown,
 * then advances one frame, or two when the press switched scenes.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

static class Program
{
    static void Main()
    {
        Scenes.Register();
        Player.Load(0);
        Console.WriteLine(Status());
        string line;
        while ((line = Console.ReadLine()) != null) {
            Run(line);
            Console.WriteLine(Status());
        }
    }

    public static void Run(string command)
    {
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds)) {
            // The end is pulled back by 0.001 so float rounding cannot add a frame; with 0.02 s
            // frames, wait 0.1 from time 0 runs five frames and stops at 0.10.
            for (var end = Time.time + seconds - 0.001f; Time.time < end;)
                Player.Frame();
            return;
        }

        var scene = Scene.Singleton;
        var panel = scene ? scene.ResPanel : null;
        var panelShown = panel && panel.gameObject.activeSelf;
        Action press = null;
        // Commands of any other word count map to the empty string and land in default.
        switch (words.Length == 1 ? words[0] : "") {
            case "start":
                if (Scenes.Title) press = Scenes.Title.PressStart;
                break;
            case "tap":
                if (scene) press = scene.Hit;
                break;
            case "restart":
                if (panelShown) press = () => Touch(panel, Scenes.RestartButton, panel.Restart);
                break;
            case "adv":
                if (panelShown) press = () => Touch(panel, Scenes.AdvButton, panel.ViewAdv);
                break;
            default:
                Console.WriteLine("unknown command: " + command);
                return;
        }
        if (press == null) {
            Console.WriteLine("no " + words[0] + " button on the screen");
            return;
        }
        press();
        Player.Frame();
        // A press that loads a scene switches it only at the end of the frame, so a second frame
        // runs the new scene's Start before the status is read.
        if (Scene.Singleton != scene)
            Player.Frame();
    }

    static void Touch(ResultPanel panel, UnityEngine.UI.Image button, Action click)
    {
        panel.PressDown(button);
        panel.ReleaseUp(button);
        click();
    }

    public static string Status()
    {
        var scene = Scene.Singleton;
        if (!scene)
            return $"{Time.time:0.00} title";
        var panel = scene.ResPanel;
        // FirstOrDefault gives null when no icon is shown, and the bool test then drops the result
        // part of the line.
        var icon = new[] { panel.IconSucc, panel.IconLate, panel.IconEarly }.FirstOrDefault(i => i.gameObject.activeSelf);
        return $"{Time.time:0.00} {Stage.Singleton.Success} score {scene.Score.text} HP {scene.MyItem.GetComponent<Glass>().HP}"
            + (icon ? " result " + icon.name : "")
            + (panel.gameObject.activeSelf ? " total " + panel.TotalScore.text : "");
    }
}
