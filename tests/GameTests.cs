/*
 * Drives the example's scenes through the Host stub with xUnit and checks what the game shows and
 * stores. Helpers load the menu, start a game that uses one fixed shape, step single frames with
 * keys, and land the piece in play until it locks. Host's object list, GlobalInfo,
 * gameManager.grid and Time.time are static and outlive a test. That is why parallel runs are
 * turned off, and why each test loads its scenes afresh instead of relying on another test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using GlobalInfo = appManager.GlobalInfo;
using Mode = appManager.GlobalInfo.GameMode;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the scenes that example/ builds and drives them with frames and keys.
public class GameTests
{
    public GameTests()
    {
        // Debug.Log writes to standard error in the stub, so this silences the scripts' logging.
        System.Console.SetError(System.IO.TextWriter.Null);
        // Runs for every test instance; addScene overwrites by name, so registering again is
        // harmless.
        Scenes.register();
    }

    static void frame(params KeyCode[] keys)
    {
        Host.frame(Scenes.frameTime, keys);
    }

    static appManager menu()
    {
        SceneManager.LoadScene("MainMenu");
        // One frame lets the loaded scene's scripts start before the test looks at them.
        frame();
        return Object.FindObjectOfType<appManager>();
    }

    static Button button(appManager app, int index)
    {
        return app.challengePanel.transform.GetChild(index).GetComponent<Button>();
    }

    // A game of one shape, chosen after a second in the menu; its first piece has started and, as
    // the fall timer starts at zero, fallen its first row at once.
    static gameManager play(Mode mode, int goal, int timeLimit, int pieces, int shape)
    {
        menu();
        Scenes.wait(1);
        GlobalInfo.setGameMode((int)mode);
        GlobalInfo.setGoal(goal);
        GlobalInfo.setTimeLimit(timeLimit);
        GlobalInfo.setPiecesQuantity(pieces);
        SceneManager.LoadScene("GameScene");
        gameManager game = Object.FindObjectOfType<gameManager>();
        // Set after LoadScene builds the manager but before the frame in which it starts, so the
        // pieces it spawns come from this one prefab.
        game.pieces = Enumerable.Repeat(Scenes.pieces[shape], 7).ToArray();
        frame();
        frame();
        return game;
    }

    static Transform active()
    {
        // Locked pieces and the preview are disabled, so the enabled one is the piece in play; the
        // result is null once none is, as after a win.
        return Object.FindObjectsOfType<movement>().FirstOrDefault(m => m.enabled)?.transform;
    }

    // Presses each key in a frame of its own, then runs frames until the piece locks.
    static void land(params KeyCode[] keys)
    {
        movement piece = active().GetComponent<movement>();
        foreach (KeyCode key in keys)
        {
            frame(key);
        }
        // 400 frames is a cap of 50 seconds at 0.125 s each; the loop ends as soon as the piece
        // locks and disables itself.
        for (int i = 0; i < 400 && piece.enabled; i++)
        {
            frame();
        }
    }

    static int filledCells()
    {
        return gameManager.grid.Cast<Transform>().Count(cell => cell != null);
    }

    [Fact]
    public void menuBuildsAButtonPerChallenge()
    {
        appManager app = menu();
        Assert.Equal(15, app.challengePanel.transform.childCount);
        Assert.Equal("Score 1", button(app, 0).GetComponentInChildren<Text>().text);
        Assert.Equal("Time Attack 5", button(app, 14).GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void clickingAChallengeHandsAllItsSettingsToTheGame()
    {
        // Each click loads the game, so menu() is called again to get fresh buttons. Button 2 sets
        // pieces back to 0 after button 1 set 50, which shows every setting is written, not only
        // the mode's own.
        button(menu(), 1).onClick.Invoke();
        Assert.Equal(50, GlobalInfo.getPiecesQuantity());
        button(menu(), 2).onClick.Invoke();
        Assert.Equal(Mode.timeAttack, GlobalInfo.getGameMode());
        Assert.Equal(1000, GlobalInfo.getGoal());
        Assert.Equal(60, GlobalInfo.getTimeLimit());
        Assert.Equal(0, GlobalInfo.getPiecesQuantity());
        Assert.NotNull(Object.FindObjectOfType<gameManager>());
        Assert.Null(Object.FindObjectOfType<appManager>());
    }

    [Fact]
    public void menuSettersWriteGlobalInfoAndStartGameLoadsTheGame()
    {
        appManager app = menu();
        app.setGameMode(2);
        app.setGoal(3000);
        app.setTimeLimit(45);
        Assert.Equal(Mode.survival, GlobalInfo.getGameMode());
        Assert.Equal(3000, GlobalInfo.getGoal());
        Assert.Equal(45, GlobalInfo.getTimeLimit());
        Assert.Null(Object.FindObjectOfType<gameManager>());
        app.startGame();
        Assert.NotNull(Object.FindObjectOfType<gameManager>());
    }

    [Fact]
    public void gameStartsWithAPieceInPlayOneInPreviewAndTheModesGoal()
    {
        var goals = new[] { (Mode.arcade, "ARCADE MODE"), (Mode.score, "Needed score: 5000"),
            (Mode.survival, "Remaining pieces: 49"), (Mode.timeAttack, "Remaining time: 60") };
        foreach ((Mode mode, string label) in goals)
        {
            gameManager game = play(mode, 5000, mode == Mode.timeAttack ? 60 : 0, 50, Scenes.O);
            Assert.Equal(label, game.goalText.text);
            Assert.False(game.lostOverlay.enabled || game.winOverlay.enabled || game.pauseOverlay.enabled);
            movement[] pieces = Object.FindObjectsOfType<movement>();
            Assert.Equal(2, pieces.Length);
            // Pieces spawn at column 5 and the preview sits at 12, past the bar of a board ten
            // columns wide.
            Assert.Equal(5f, pieces.Single(p => p.enabled).transform.position.x);
            Assert.Equal(12f, pieces.Single(p => !p.enabled).transform.position.x);
        }
    }

    [Fact]
    public void pieceMovesFallsDropsAndLocks()
    {
        play(Mode.arcade, 0, 0, 0, Scenes.I);
        Transform piece = active();
        Assert.Equal(19f, piece.position.y);
        frame(KeyCode.LeftArrow);
        Assert.Equal(4f, piece.position.x);
        frame(KeyCode.RightArrow);
        Assert.Equal(5f, piece.position.x);
        // From x = 1, a further left would put the I's leftmost block, one column left of the
        // root, at -1, so five presses stop at 1.
        for (int i = 0; i < 5; i++)
        {
            frame(KeyCode.LeftArrow);
        }
        Assert.Equal(1f, piece.position.x);
        // Eight frames at level 1, whose interval is 1 second, make one row.
        Scenes.wait(1);
        Assert.Equal(18f, piece.position.y);
        frame(KeyCode.DownArrow);
        Assert.Equal(0f, piece.position.y);
        Assert.True(gameManager.grid[0, 0] != null && gameManager.grid[3, 0] != null);
        land();
        Assert.False(piece.GetComponent<movement>().enabled);
        Assert.Equal(0f, piece.position.y);
        Assert.NotSame(piece, active());
    }

    [Fact]
    public void twoStatePiecesSwingBackFullTurnPiecesTurnAndOStaysStill()
    {
        play(Mode.arcade, 0, 0, 0, Scenes.I);
        Transform piece = active();
        frame(KeyCode.UpArrow);
        Assert.True(piece.rotation.z < 0);
        Assert.All(piece.Cast<Transform>(), block => Assert.Equal(5f, Mathf.Round(block.position.x)));
        frame(KeyCode.UpArrow);
        Assert.Equal(0f, piece.rotation.z, 3);

        frame(KeyCode.UpArrow);
        for (int i = 0; i < 6; i++)
        {
            frame(KeyCode.LeftArrow);
        }
        // Lying flat again would put a block past the left wall, so the turn is undone.
        frame(KeyCode.UpArrow);
        Assert.Equal(0f, piece.position.x);
        Assert.True(piece.rotation.z < 0);

        play(Mode.arcade, 0, 0, 0, Scenes.T);
        piece = active();
        frame(KeyCode.UpArrow);
        frame(KeyCode.UpArrow);
        // Two turns of the T make a half turn, whose quaternion has a z component of magnitude 1.
        Assert.Equal(1f, System.Math.Abs(piece.rotation.z), 3);

        play(Mode.arcade, 0, 0, 0, Scenes.O);
        piece = active();
        frame(KeyCode.UpArrow);
        Assert.Equal(Quaternion.identity, piece.rotation);
    }

    [Fact]
    public void fullRowsAreErasedRowsAboveDropAndScoreGrowsWithTheSquare()
    {
        gameManager game = play(Mode.arcade, 0, 0, 0, Scenes.O);
        KeyCode left = KeyCode.LeftArrow;
        KeyCode right = KeyCode.RightArrow;
        // The O is two columns wide and spawns at 5. Five lefts put it at 0, twice, stacking rows
        // 0 to 3 at the wall. Then three lefts cover columns 2 and 3, one left covers 4 and 5, one
        // right covers 6 and 7, and three rights cover 8 and 9, filling rows 0 and 1.
        land(left, left, left, left, left);
        land(left, left, left, left, left);
        land(left, left, left);
        land(left);
        land(right);
        frame(right);
        frame(right);
        frame(right);
        int before = game.score;
        land();

        // Two rows cleared at once score 400, and the upper O drops two rows into rows 0 and 1 at
        // the wall.
        Assert.Equal(before + 400, game.score);
        Assert.True(gameManager.grid[0, 0] != null && gameManager.grid[1, 1] != null);
        Assert.True(gameManager.grid[0, 2] == null && gameManager.grid[2, 0] == null);
        Assert.Equal(1f, gameManager.grid[0, 1].position.y);
        // Emptied pieces are removed: the upper one at the wall, the one in play and the preview stay.
        Assert.Equal(3, Object.FindObjectsOfType<movement>().Length);
        frame();
        Assert.Equal("Lines: 2", game.linesText.text);
        Assert.Equal(2, game.level);
        // A restart after the level up starts again at the first level's speed.
        frame(KeyCode.F2);
        Assert.Equal(1f, game.getInterval());
    }

    [Fact]
    public void goalsWinAtTheGoalAndLoseOnTimeOrAtTheTop()
    {
        foreach (Mode mode in new[] { Mode.score, Mode.timeAttack })
        {
            gameManager game = play(mode, 5000, mode == Mode.timeAttack ? 60 : 0, 0, Scenes.O);
            // An O dropped at once scores too little for 5000. Backspace, the developer key that
            // sets the score to 10000, makes the next landing win, and no piece is left in play.
            land(KeyCode.DownArrow);
            Assert.False(game.isGameOver);
            frame(KeyCode.Backspace);
            land(KeyCode.DownArrow);
            Assert.True(game.winOverlay.enabled);
            Assert.Null(active());
        }

        // With two pieces, both must land, and the win shows after one more frame.
        gameManager survival = play(Mode.survival, 0, 0, 2, Scenes.O);
        land(KeyCode.DownArrow);
        Assert.False(survival.isGameOver);
        land(KeyCode.DownArrow);
        frame();
        Assert.True(survival.winOverlay.enabled);
        Assert.Equal("Remaining pieces: 0", survival.goalText.text);

        // The time limit is two seconds: eight frames leave one second, and eight more run it out.
        gameManager timed = play(Mode.timeAttack, 5000, 2, 0, Scenes.O);
        Scenes.wait(1);
        Assert.False(timed.isGameOver);
        Scenes.wait(1);
        Assert.True(timed.lostOverlay.enabled);

        gameManager stacked = play(Mode.arcade, 0, 0, 0, Scenes.O);
        // Every O dropped in the middle adds two rows. 15 is only a cap; the loop stops when the
        // stack reaches the top.
        for (int i = 0; i < 15 && !stacked.isGameOver; i++)
        {
            land(KeyCode.DownArrow);
        }
        Assert.True(stacked.lostOverlay.enabled);
        Assert.False(stacked.winOverlay.enabled);
    }

    [Fact]
    public void pauseStopsPiecesAndTheCountdown()
    {
        gameManager game = play(Mode.timeAttack, 5000, 60, 0, Scenes.O);
        Transform piece = active();
        frame(KeyCode.P);
        Assert.True(game.pauseOverlay.enabled);
        // 24 paused frames bring no fall and no countdown.
        Scenes.wait(3);
        Assert.Equal(19f, piece.position.y);
        Assert.Equal("Remaining time: 60", game.goalText.text);
        frame(KeyCode.P);
        Assert.False(game.pauseOverlay.enabled);
        // 16 frames after unpausing take two seconds off and let the piece fall.
        Scenes.wait(2);
        Assert.True(piece.position.y < 19f);
        Assert.Equal("Remaining time: 58", game.goalText.text);
    }

    [Fact]
    public void restartClearsTheBoardAndResetsTheGame()
    {
        gameManager game = play(Mode.timeAttack, 5000, 60, 0, Scenes.O);
        land();
        frame(KeyCode.Backspace);
        frame(KeyCode.UpArrow);
        // R while not paused changes nothing, so the score is still the 10000 that Backspace set.
        frame(KeyCode.R);
        Assert.Equal(10000, game.score);
        frame(KeyCode.P);
        // Paused, R resets everything, including the level that UpArrow raised.
        frame(KeyCode.R);
        Assert.Equal(0, game.score);
        Assert.Equal(1, game.level);
        Assert.Equal(0, filledCells());
        Assert.Equal(2, Object.FindObjectsOfType<movement>().Length);
        frame();
        Assert.Equal("Remaining time: 60", game.goalText.text);

        frame(KeyCode.P);
        frame(KeyCode.Backspace);
        frame(KeyCode.F2);
        Assert.Equal(0, game.score);
    }

    [Fact]
    public void backToMenuOnlyWhenPausedAndTheNextGameStartsOnAnEmptyBoard()
    {
        play(Mode.arcade, 0, 0, 0, Scenes.O);
        land(KeyCode.DownArrow);
        frame(KeyCode.M);
        Assert.NotNull(Object.FindObjectOfType<gameManager>());
        frame(KeyCode.P);
        frame(KeyCode.M);
        Assert.Null(Object.FindObjectOfType<gameManager>());
        // A frame lets the menu start before startGame, and a frame later the new game's first
        // piece is dropped. Its lowest block reaching row 0, with only four cells filled, shows
        // the old board's blocks are gone from the static grid.
        frame();
        Object.FindObjectOfType<appManager>().startGame();
        frame();
        frame(KeyCode.DownArrow);
        Assert.Equal(0f, active().Cast<Transform>().Min(block => Mathf.Round(block.position.y)));
        Assert.Equal(4, filledCells());
    }

    [Fact]
    public void developerKeysChangeLevelAndScore()
    {
        gameManager game = play(Mode.arcade, 0, 0, 0, Scenes.O);
        frame(KeyCode.UpArrow);
        Assert.Equal(2, game.level);
        frame(KeyCode.DownArrow);
        Assert.Equal(1, game.level);
        frame(KeyCode.RightArrow);
        Assert.Equal(1000, game.score);
        frame(KeyCode.LeftArrow);
        Assert.Equal(0, game.score);
        frame(KeyCode.Backspace);
        Assert.Equal(10000, game.score);
    }
}
