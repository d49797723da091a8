/*
 * Plays the game as a player would, printing each step. It points persistent storage at a
 * temporary folder, builds the scenes from Scenes and opens the menu. It then taps the play
 * sprite, lists every map button, opens map 0 and taps toward its target. Finally it steps frames
 * until the win or lose panel appears and reports the progress PlayerData now holds.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Wind.Pattern;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: plays the engine's part. It loads the menu and plays as a player would, printing each step.
/// </summary>
static class Program
{
    static void Main()
    {
        Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "frozen-targets-example");
        Scenes.Register();
        SceneManager.LoadScene("menu");
        Host.RunFrames(2);
        var player = DontDestroyOnLoadSingleton<PlayerData>.Instance;
        Console.WriteLine("Progress loaded: maps 0.." + player.Info.CurrentMapOpen + " open");

        // Scenes wires the play sprite's tap event to MainMenu.PlayGameClick.
        Host.Tap(Camera.main.WorldToScreenPoint(GameObject.FindObjectOfType<Sprite2DTapEvent>().transform.position));
        Host.RunSeconds(1.5f);
        var list = GameObject.FindObjectOfType<UIMapList>().transform;
        foreach (Transform item in list)
        {
            // Counts the star1 to star3 children left active, the same children
            // UIMapList.CreateMap switches on for each earned star.
            var stars = Enumerable.Range(1, 3).Count(n => item.FindChild("star" + n).gameObject.activeSelf);
            Console.WriteLine("Map " + item.name + (item.FindChild("lock").gameObject.activeSelf ? ": locked" : ": open, " + stars + " stars"));
        }

        // Invoking onClick runs the listener UIMapList added, which calls Menu.GotoMap with id 0.
        list.GetChild(0).GetComponent<Button>().onClick.Invoke();
        Host.Frame();
        Host.RunFrames(2);
        var game = GameManager.Instance;
        var target = game.CurrentMap.GetComponentInChildren<Target>();
        var star = game.CurrentMap.GetComponentInChildren<Star>();
        Console.WriteLine("Playing map " + player.MapId + "; tapping at the target");
        Host.Tap(Camera.main.WorldToScreenPoint(target.transform.position));
        Host.Frame();
        var rocket = GameObject.FindObjectOfType<Rocket>();
        Console.WriteLine(rocket ? "Rocket fired from " + rocket.transform.position + " toward the target at " + target.transform.position : "No rocket fired");

        bool thawed = false, collected = false;
        // The 1000-frame cap ends the loop even if neither panel ever opens.
        for (var i = 0; i < 1000 && !game.WinPanel.activeSelf && !game.LosePanel.activeSelf; i++)
        {
            Host.Frame();
            if (!thawed && target.GetComponent<SpriteRenderer>().sprite == target.NormalSprite)
            {
                thawed = true;
                Console.WriteLine("Target thawed at " + Time.time.ToString("F2") + " s");
            }
            // Unity's overloaded equality makes a destroyed Star compare equal to null.
            if (!collected && star == null)
            {
                collected = true;
                Console.WriteLine("Star collected at " + Time.time.ToString("F2") + " s");
            }
        }

        Console.WriteLine(game.WinPanel.activeSelf ? "Map won" : "Map lost");
        // GetMapInfo can return null for a map with no record, which prints as 0 stars.
        Console.WriteLine("Maps now open: 0.." + player.Info.CurrentMapOpen + "; map 0 has " + (player.GetMapInfo(0)?.Star ?? 0) + " stars");
        Console.WriteLine("Progress saved in " + Path.Combine(Application.persistentDataPath, "player.data"));
    }
}
