/*
 * Builds the challenge menu and hands the chosen settings to the game scene. Start turns each
 * entry of a fixed challenge list into a button under challengePanel. A click copies that
 * challenge's mode, goal, time limit and piece count into the static GlobalInfo, then loads
 * GameScene. GlobalInfo keeps these in static fields, so they outlive the scene change and the
 * game scene reads them once in its Start. A value no click has set keeps what was stored last,
 * and the mode reads as arcade (enum value 0) until something sets it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class appManager : MonoBehaviour
{
    public static int goal;
    public static GlobalInfo.GameMode gameMode;

    public GameObject challengePanel;
    public GameObject prefabButton;

    private void Awake()
    {
        // Forces a 360 by 640 portrait window rather than full screen; Awake runs before Start
        // builds the buttons.
        Screen.SetResolution(360, 640, false);
        Screen.fullScreen = false;
    }

    /// <summary>
    /// Constructor order is name, text, mode, goal, timeLimit, pieces. Score entries use only goal,
    /// survival entries only pieces, and time attack entries use goal plus a limit in seconds. A
    /// timeLimit of 0 turns the limit off, since the game scene checks it only when it is above 0.
    /// Array order is button order.
    /// </summary>
    Challenge[] challenges =
    {
        // Score
        new Challenge("Score 1", "Score 1",     GlobalInfo.GameMode.score,      5000,   0,     0),
        // Survival
        new Challenge("Survival 1", "Survival 1",   GlobalInfo.GameMode.survival,   0,      0,     50),
        // Time Attack
        new Challenge("Time Attack 1", "Time Attack 1", GlobalInfo.GameMode.timeAttack, 1000,   60,    0),
        // Score
        new Challenge("Score 2", "Score 2",     GlobalInfo.GameMode.score,      7500,   0,     0),
        // Survival
        new Challenge("Survival 2", "Survival 2",   GlobalInfo.GameMode.survival,   0,      0,     75),
        // Time Attack
        new Challenge("Time Attack 2", "Time Attack 2", GlobalInfo.GameMode.timeAttack, 2000,   60,    0),
        // Score
        new Challenge("Score 3", "Score 3",     GlobalInfo.GameMode.score,      10000,  0,     0),
        // Survival
        new Challenge("Survival 3", "Survival 3",   GlobalInfo.GameMode.survival,   0,      0,     120),
        // Time Attack
        new Challenge("Time Attack 3", "Time Attack 3", GlobalInfo.GameMode.timeAttack, 3000,   75,    0),

        // Score
        new Challenge("Score 4", "Score 4",     GlobalInfo.GameMode.score,      15000,  0,     0),
        // Survival
        new Challenge("Survival 4", "Survival 4",    GlobalInfo.GameMode.survival,   0,      0,     150),
        // Time Attack
        new Challenge("Time Attack 4", "Time Attack 4", GlobalInfo.GameMode.timeAttack, 4000,   75,    0),

        // Score
        new Challenge("Score 5", "Score 5",     GlobalInfo.GameMode.score,     20000,   0,     0),
        // Survival
        new Challenge("Survival 5", "Survival 5",   GlobalInfo.GameMode.survival,  0,       0,     200),
        // Time Attack
        new Challenge("Time Attack 5","Time Attack 5", GlobalInfo.GameMode.timeAttack,5000,   90,    0)
    };

    public void Start()
    {
        for (int i = 0; i < challenges.Length; i++)
        {
            // Parenting with worldPositionStays false and resetting the scale to 1 lets the
            // panel's layout place each button instead of the prefab's world transform.
            GameObject button = Instantiate(prefabButton);

            button.transform.SetParent(challengePanel.transform, false);
            button.transform.localScale = new Vector3(1, 1, 1);

            Button b = button.GetComponent<Button>();

            // The label comes from the challenge text; the prefab needs a Button with a Text
            // child, or GetComponentInChildren returns null here.
            b.GetComponentInChildren<Text>().text = challenges[i].getText();
            // Copies the loop counter because the lambda would otherwise capture i itself. Once
            // the loop ends, i equals challenges.Length, so every click would index past the
            // array.
            int index = i;

            b.onClick.AddListener(() =>
            {
                // All four settings must be stored before startGame, because the game scene copies
                // them only once, when it starts.
                GlobalInfo.setGameMode((int)challenges[index].getType());
                GlobalInfo.setGoal(challenges[index].getGoal());
                GlobalInfo.setTimeLimit(challenges[index].getTimeLimit());
                GlobalInfo.setPiecesQuantity(challenges[index].getPieces());
                startGame();
            });
        }
    }
    public void startGame()
    {
        SceneManager.LoadScene("GameScene");
    }

    /// <summary>
    /// These wrappers forward single values to GlobalInfo. None of them sets the piece quantity, so
    /// that keeps the value from the last stored challenge.
    /// </summary>
    public void setGameMode(int setMode)
    {
        GlobalInfo.setGameMode(setMode);
    }
    public void setGoal(int setGoal)
    {
        GlobalInfo.setGoal(setGoal);
    }
    public void setTimeLimit(int setTime)
    {
        GlobalInfo.setTimeLimit(setTime);
    }

    /// <summary>
    /// Read-only description of one menu entry; only its text is shown on the button.
    /// </summary>
    private class Challenge
    {
        private string name;
        private string text;
        private GlobalInfo.GameMode type;
        private int goal;
        private int timeLimit;
        private int pieces;

        public Challenge(
            string name,
            string text,
            GlobalInfo.GameMode type,
            int goal,
            int timeLimit,
            int pieces)
        {
            this.name = name;
            this.text = text;
            this.type = type;
            this.goal = goal;
            this.timeLimit = timeLimit;
            this.pieces = pieces;
        }

        public string getName()
        {
            return name;
        }
        public string getText()
        {
            return text;
        }
        public GlobalInfo.GameMode getType()
        {
            return type;
        }
        public int getGoal()
        {
            return goal;
        }
        public int getTimeLimit()
        {
            return timeLimit;
        }
        public int getPieces()
        {
            return pieces;
        }
        
    }

    /// <summary>
    /// Static store shared across scenes: the menu writes it and the game scene reads it. GameMode
    /// values are 0 arcade, 1 score, 2 survival and 3 timeAttack. setGameMode casts without a range
    /// check, so any other int is kept as an unnamed enum value that matches none of the named
    /// cases in the game scene.
    /// </summary>
    public static class GlobalInfo
    {
        private static int goal;
        private static GameMode gameMode;
        private static int timeLimit;
        private static int piecesQuantity;

        public enum GameMode { arcade, score, survival, timeAttack };
        public static GameMode getGameMode()
        {
            return gameMode;
        }
        public static void setGameMode(int setMode)
        {
            gameMode = (GameMode)setMode;
        }

        public static int getGoal()
        {
            return goal;
        }
        public static void setGoal(int setGoal)
        {
            goal = setGoal;
        }
        public static int getTimeLimit()
        {
            return timeLimit;
        }
        public static void setTimeLimit(int setTime)
        {
            timeLimit = setTime;
        }
        public static int getPiecesQuantity()
        {
            return piecesQuantity;
        }
        public static void setPiecesQuantity(int setPieces)
        {
            piecesQuantity = setPieces;
        }
    }
}
