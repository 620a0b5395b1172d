/*
 * Plays a scripted session through the sample scene. Main registers and loads the scene, then
 * takes turns between three kinds of step. Run advances frames. WalkTo and SampleScene.Click act
 * as the player would. Show prints the clock, day, energy and karma from the game's singletons
 * beside a text the game produced. Each click needs its button active at that moment, since
 * SampleScene.Find throws when no active object bears the name.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A short session in the lighthouse room, played as the player's taps would play it; every text
/// printed is what the game's own classes put on screen.
/// </summary>
public static class Program
{
    /// <summary>
    /// Each frame advances 0.05 seconds, so one second of Run is about 20 frames.
    /// </summary>
    const float FrameTime = 0.05f;

    public static void Main()
    {
        Host.RegisterScene(SampleScene.Name, SampleScene.Build);
        SceneManager.LoadScene(SampleScene.Name);
        Run(1f);
        Show("Утро");

        WalkTo("Radio");
        SampleScene.Click("Слушать");
        Run(3.5f);
        Show("Радио: " + RadioManager.Instance.radioText.text);

        WalkTo("Phone");
        SampleScene.Click("Позвонить маме");
        Run(1.5f);
        Show("Телефон: " + PhoneManager.Instance.messageLog.text);
        SampleScene.Click("PhoneReply0");
        Run(2f);
        Show("Телефон: " + PhoneManager.Instance.messageLog.text);
        SampleScene.Click("Положить трубку");

        WalkTo("Radar");
        SampleScene.Click("Поиск");
        Run(5f);
        SampleScene.Click("Захват");
        Run(2.5f);
        SampleScene.Click("RadarReply0");
        Run(1.5f);
        SampleScene.Click("Проложить курс");
        DragShipToPort();
        Show("Радар: " + RadarManager.Instance.messageLog.text);
        SampleScene.Click("Закрыть радар");
    }

    static void Run(float seconds)
    {
        // Float steps add up, so the frame count is seconds / FrameTime give or take one:
        // Run(3.5f) is roughly 70 frames.
        for (float t = 0f; t < seconds; t += FrameTime)
            Host.Frame(FrameTime);
    }

    static void WalkTo(string objectName)
    {
        var target = SampleScene.Find<Interactable>(objectName);
        // The player is sent to the target's own position, and the two seconds of frames that
        // follow come before any click on that object's buttons.
        SampleScene.Find<PlayerController>("Player").GoToInteract(target, target.transform.position);
        Run(2f);
    }

    /// <summary>
    /// Presses on the ship, drags it onto the port and lets go.
    /// </summary>
    static void DragShipToPort()
    {
        var game = SampleScene.Find<CourseMiniGame>("CoursePanel");
        Vector2 area = game.playArea.position;
        // With the scene's values the press lands at (960, 540) + (0, −170) = (960, 370) on the
        // ship. The held drag then moves to (960, 710) on the port, and the release happens there
        // on the third frame.
        Host.SetMouse(area + game.ship.anchoredPosition, true);
        Host.Frame(FrameTime);
        Host.SetMouse(area + game.port.anchoredPosition, true);
        Host.Frame(FrameTime);
        Host.SetMouse(area + game.port.anchoredPosition, false);
        Host.Frame(FrameTime);
    }

    static void Show(string what)
    {
        var gm = GameManager.Instance;
        // Reads DayNightCycle.Instance and GameManager.Instance, so both must be live in the
        // loaded scene when Show runs.
        Console.WriteLine($"[{DayNightCycle.Instance.clockText.text}] день {gm.day}, энергия {gm.energy}, карма {gm.karma}");
        Console.WriteLine(what);
        Console.WriteLine();
    }
}
