// The host's part: the two scenes and the piece and button prefabs, built in code since no scene
// files are written. Blocks are blank placeholders.
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Seconds per frame: eight frames make one second, so wait(1) runs eight frames.
    /// </summary>
    public const float frameTime = 0.125f;

    // The four blocks of each shape as x, y offsets around the root, which is the turning point.
    static readonly int[,] shapes =
    {
        { -1, 0, 0, 0, 1, 0, 2, 0 },   // I
        { 0, 0, 1, 0, 0, -1, 1, -1 },  // O
        { -1, 0, 0, 0, 1, 0, 0, -1 },  // T
        { 0, 0, 1, 0, -1, -1, 0, -1 }, // S
        { -1, 0, 0, 0, 0, -1, 1, -1 }, // Z
        { -1, 0, 0, 0, 1, 0, 1, -1 },  // J
        { -1, 0, 0, 0, 1, 0, -1, -1 }  // L
    };
    /// <summary>
    /// Row indexes into shapes and pieces, in the order of the letters IOTSZJL.
    /// </summary>
    public const int I = 0, O = 1, T = 2;

    /// <summary>
    /// Built once, when Scenes is first used, as prefab assets. Host.load destroys only roots that
    /// are in the scene, so these outlive every scene change.
    /// </summary>
    public static readonly Transform[] pieces = makePieces();
    static readonly GameObject button = makeButton();

    public static void register()
    {
        Host.addScene("MainMenu", menu);
        Host.addScene("GameScene", game);
    }

    public static void menu()
    {
        // AddComponent on a scene object calls Awake at once, before challengePanel and
        // prefabButton are set; Start runs on the next frame, after them.
        appManager app = new GameObject("appManager").AddComponent<appManager>();
        app.challengePanel = new GameObject("challengePanel");
        app.prefabButton = button;
    }

    public static void game()
    {
        gameManager manager = new GameObject("gameManager").AddComponent<gameManager>();
        manager.scoreText = new GameObject("scoreText").AddComponent<Text>();
        manager.levelText = new GameObject("levelText").AddComponent<Text>();
        manager.linesText = new GameObject("linesText").AddComponent<Text>();
        manager.goalText = new GameObject("goalText").AddComponent<Text>();
        manager.lostOverlay = new GameObject("lostOverlay").AddComponent<Canvas>();
        manager.winOverlay = new GameObject("winOverlay").AddComponent<Canvas>();
        manager.pauseOverlay = new GameObject("pauseOverlay").AddComponent<Canvas>();
        manager.pieces = pieces;
    }

    static Transform[] makePieces()
    {
        Transform[] made = new Transform[7];
        for (int i = 0; i < 7; i++)
        {
            GameObject root = Host.prefab("IOTSZJL"[i].ToString());
            movement piece = root.AddComponent<movement>();
            piece.shouldRotate = i != O;
            // Only T, J and L (indexes 2, 5 and 6) get rotate360; I, S and Z rotate but not in
            // full turns, and O never rotates.
            piece.rotate360 = i == T || i > 4;
            for (int b = 0; b < 8; b += 2)
            {
                GameObject block = new GameObject("block");
                block.transform.SetParent(root.transform, false);
                // The root sits at the origin, so each block's world position equals its offset.
                block.transform.position = new Vector3(shapes[i, b], shapes[i, b + 1], 0);
            }
            made[i] = root.transform;
        }
        return made;
    }

    static GameObject makeButton()
    {
        GameObject made = Host.prefab("button");
        made.AddComponent<Button>();
        GameObject label = new GameObject("text");
        label.AddComponent<Text>();
        label.transform.SetParent(made.transform, false);
        return made;
    }

    public static void wait(float seconds)
    {
        // i == 0 forces one frame. wait(1) gives 1 / 0.125 = 8 frames, with i running from 0 to 7,
        // and wait(0.1) gives one.
        for (int i = 0; i == 0 || i < seconds / frameTime; i++)
        {
            Host.frame(frameTime);
        }
    }
}
