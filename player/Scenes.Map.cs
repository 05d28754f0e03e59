// The scene stand-in for the Map scene (see Scenes.cs).
using UnityEngine;

public static partial class Scenes
{
    static void Map()
    {
    }
}
