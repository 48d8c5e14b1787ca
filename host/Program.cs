// The start: registers the scenes, loads the first one and runs the loop with the text screen and typed commands.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]

internal static class Program
{
    // The build list, index 0 first: scene name and the builder that creates its objects.
    private static readonly KeyValuePair<string, Action>[] Scenes =
    {
        new KeyValuePair<string, Action>("Launch", LaunchScene),
        new KeyValuePair<string, Action>("MainMenu", MainMenuScene.Build),
        new KeyValuePair<string, Action>("GamePlay", GamePlayScene.Build),
    };

    // The launch scene: the launch screen hands over to the main menu; the purchaser lives from the start.
    private static void LaunchScene()
    {
        new GameObject("Launch Screen").AddComponent<LaunchScreen>();
        new GameObject("Purchaser").AddComponent<Purchaser>();
    }

    // The build list given to the scene manager (the tests start the game the same way).
    internal static void RegisterScenes()
    {
        foreach (KeyValuePair<string, Action> scene in Scenes)
            SceneManager.AddToBuild(scene.Key, scene.Value);
    }

    private static void Main()
    {
        RegisterScenes();
        if (Scenes.Length > 0)
            SceneManager.LoadScene(0);
        TextScreen.Run(Console.In, Console.Out);
        // Unity ends the process with its worker threads when the player quits.
        Environment.Exit(0);
    }
}
