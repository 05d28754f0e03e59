// The scene stand-in for the Game scene (see Scenes.cs).
using UnityEngine;

public static partial class Scenes
{
    static void Game()
    {
    }
}
