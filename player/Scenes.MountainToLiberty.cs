// The Game scene's part for the stages Mountain, Train and Liberty (see Scenes.Game.cs). Mountain and
// Train need nothing: what they use they find by name or load as prefabs. Liberty's photographers get
// their three poses and the lens flares their moves (inspector values), the helicopter its spot, to
// which it flies in, and the food the paths "foodPath1".."foodPath3", from each thrower past the monk.
using UnityEngine;

public static partial class Scenes
{
    static partial void Liberty()
    {
        Transform stage = Obj("StageLiberty", 0, 0, GameObject.Find("GameCore").transform).transform;
        float[] throwX = { 2.160275f, 2.662483f, 3.023444f };
        for (int i = 1; i <= 3; i++)
        {
            Photographer poses = Obj("photographer" + i, 0, 0, stage).AddComponent<Photographer>();
            poses.idleGO = Obj("idle", 0, 0, poses.transform);
            poses.shootGO = Obj("shoot", 0, 0, poses.transform);
            poses.throwGO = Obj("throw", 0, 0, poses.transform);

            Lensflare flare = Obj("lensflare" + i, 2.8f, -1.2f, stage).AddComponent<Lensflare>();
            flare.endPosX = -2f * i;
            flare.endPosY = i;
            flare.moveTime = 1;
            flare.timeToFadeOut = 0.5f;

            iTweenPath path = Obj("foodPath" + i, 0, 0, stage).AddComponent<iTweenPath>();
            path.pathName = "foodPath" + i;
            path.nodes = new[] { new Vector3(throwX[i - 1], -1.226566f, 0), new Vector3(0.5f, 1.8f, 0), new Vector3(-8, 0.8f, 0) };
        }
        Obj("helicopter", -3.5f, 2.5f, stage);
    }
}
