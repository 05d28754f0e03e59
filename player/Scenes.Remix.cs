// The scene stand-in's part for the remix (see Scenes.Game.cs): nothing to add. StageRemix's object
// is a placeholder that GameCore finds, and the remix plays the stages and cameras already there.
public static partial class Scenes
{
    static partial void Remix()
    {
    }
}
