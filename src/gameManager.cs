/*
 * Runs one round of the falling-block game for the mode copied from appManager.GlobalInfo in
 * Start. It keeps a static 10 by 21 grid of block Transforms, spawns pieces, clears full rows,
 * scores, tracks time and decides win or loss. The active piece (movement) calls updateGrid after
 * each move. When that piece can fall no further, it calls eraseLines, checkGameOver and nextPiece
 * in that order. createPiece builds the next piece as a frozen preview, and nextPiece moves that
 * preview into play and builds a new one. Update refreshes the labels, raises the level and
 * handles keys and elapsed time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;



public class gameManager : MonoBehaviour
{
    // Dimensiones de la grilla
    public static int height = 21;
    /// <summary>
    /// The grid array is sized from these values when the class initializes. Row height-1 (20) is
    /// the top row: a block there ends the round in checkGameOver, and pieces spawn with their
    /// pivot at y 20.
    /// </summary>
    public static int width = 10;

    //Array para controlar la grilla
    public static Transform[,] grid = new Transform[width, height];

    //Score
    public int score;
    /// <summary>
    /// Counts pieces moved to the spawn point, including the one now falling; survival mode
    /// compares it with quantityOfPieces.
    /// </summary>
    private int totalLines;
    private int totalPieces;
    public int level = 1;
    /// <summary>
    /// Seconds between gravity steps. Each piece copies it in its own Start, so a change affects
    /// only pieces spawned afterwards.
    /// </summary>
    private float interval = 1;

    /// <summary>
    /// Seconds played while neither paused nor over; this drives the time limit.
    /// </summary>
    private float elapsedTime;
    private float initialTime;

    public Transform[] pieces;
    private Transform forecast;

    //Consola
    public Text scoreText;
    public Text levelText;
    public Text linesText;
    public Text goalText;
    private string goalString;

    /// <summary>
    /// Holds every piece created, preview included, so cleanGameBoard can destroy them all and
    /// cleanEmptyObjects can drop pieces that have no blocks left.
    /// </summary>
    private ArrayList listOfCreatedPieces = new ArrayList();

    //Game Over
    public bool isGameOver;
    public bool isPaused;

    //Canvas
    public Canvas lostOverlay;
    public Canvas winOverlay;
    public Canvas pauseOverlay;

    private appManager.GlobalInfo.GameMode gameMode;
    private int goal;
    private int timeLimit;
    private int quantityOfPieces;

    void Start()
    {
        // A preview must exist before nextPiece, which moves it into play.
        createPiece();
        nextPiece();
        lostOverlay.enabled = false;
        winOverlay.enabled = false;
        pauseOverlay.enabled = false;

        gameMode = appManager.GlobalInfo.getGameMode();
        goal = appManager.GlobalInfo.getGoal();
        timeLimit = appManager.GlobalInfo.getTimeLimit();
        quantityOfPieces = appManager.GlobalInfo.getPiecesQuantity();
        Debug.Log("gameMode: " + gameMode);
        Debug.Log("goal: " + goal);
        initialTime = Time.deltaTime;
    }

    void Update()
    {
        scoreText.text = "Score: " + score;
        levelText.text = "Level: " + level;
        linesText.text = "Lines: " + totalLines;

        switch (gameMode)
        {
            case appManager.GlobalInfo.GameMode.arcade:
                goalText.text = "ARCADE MODE";
                break;
            case appManager.GlobalInfo.GameMode.score:
                // Clamped at 0: with goal 5000 and score 5400 the label shows 0.
                goalText.text = "Needed score: " + Mathf.Max(goal - score, 0);
                break;
            case appManager.GlobalInfo.GameMode.survival:
                goalText.text = "Remaining pieces: " + (quantityOfPieces - totalPieces);
                break;
            case appManager.GlobalInfo.GameMode.timeAttack:
                // The cast truncates: with a 60 second limit and 12.7 seconds elapsed, the label
                // shows 48.
                goalText.text = "Remaining time: " + (timeLimit - (int)elapsedTime);
                break;
        }


        //If an arbitrary number of lines is erased, the dificulty increases
        if (totalLines > level * level)
        {
            // The threshold grows as level squared, so level 1 rises after 2 lines, level 2 after
            // 5 and level 3 after 10. At most one level is gained per frame, and each gain
            // shortens the gravity interval by 0.05 seconds.
            level++;

            //Decrease the interval between lines
            interval -= 0.05f;
        }

        //Desarrollador
        //Levels
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            // These keys are also read by the active piece. Up also rotates it, Right and Left
            // also shift it, and Down also triggers a hard drop, so each press changes the level
            // or score as well.
            level++;
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            level--;
        }

        //Score
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            score += 1000;
        }
        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            score += 10000;
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            score -= 1000;
        }

        //Menu buttons
        if (Input.GetKeyDown(KeyCode.F2))
        {
            // F2 restarts at any time; R and M act only while the round is over or paused.
            restart();
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            if (isGameOver || isPaused)
            {
                restart();
            }
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            if (isGameOver || isPaused)
            {
                backToMenu();
            }
        }

        if (Input.GetKeyDown(KeyCode.P) && !isGameOver)
        {
            pause();
        }

        if (!isPaused && !isGameOver)
        {
            // Stops while paused and after the round ends, so the countdown freezes there.
            elapsedTime += Time.deltaTime;
        }
        //Timelimit
        if (timeLimit > 0 && elapsedTime >= timeLimit)
        {
            // Any mode with a positive limit loses when time runs out, while score and survival
            // challenges store 0 and skip this. Once the round is over the condition stays true,
            // and each frame only re-enables the loss overlay.
            gameOver(false);
        }

        Debug.Log(elapsedTime);
    }

    public void nextPiece()
    {
        // Once the round is over, nothing spawns and the preview stays frozen.
        if (!isGameOver)
        {
            spawnPiece();
            createPiece();
            totalPieces++;
        }
    }
    public void createPiece()
    {
        // Random.Range with ints excludes its upper bound, so the index is 0 to 6 and pieces needs
        // at least seven prefabs. The preview sits at x 12, right of the 10-wide grid, and its
        // movement is disabled so it neither falls nor reads input.
        forecast = Instantiate(pieces[Random.Range(0, 7)], new Vector3(12, 14, 0), Quaternion.identity);
        listOfCreatedPieces.Add(forecast);
        forecast.gameObject.GetComponent<movement>().enabled = false;
    }
    public void spawnPiece()
    {
        // Enabling movement here makes its Start run for the first time, reading the current
        // interval and checking the spawn spot.
        forecast.position = new Vector3(5, 20, 0);
        forecast.gameObject.GetComponent<movement>().enabled = true;
    }

    public bool insideGrid(Vector2 pos)
    {
        // There is no upper bound on y, so blocks above the top row count as inside. This lets a
        // fresh or rotated piece stick out above the board; callers pass rounded positions.
        return (int)pos.x >= 0 && (int)pos.x < width && (int)pos.y >= 0;
    }
    public Vector2 roundPos(Vector2 pos)
    {
        return new Vector2(Mathf.Round(pos.x), Mathf.Round(pos.y));
    }
    /// <summary>
    /// Works in two passes: first it empties every cell owned by this piece, then it writes each
    /// child at its rounded position. Children at y 21 or higher are left out, because the array
    /// has no row for them.
    /// </summary>
    public void updateGrid(movement piece)
    {
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                if (grid[x, y] != null)
                {
                    if (grid[x, y].parent == piece.transform)
                    {
                        grid[x, y] = null;
                    }
                }
            }
        }
        foreach (Transform children in piece.transform)
        {
            Vector2 pos = roundPos(children.position);
            if (pos.y < height)
            {
                grid[(int)pos.x, (int)pos.y] = children;
            }
        }
    }

    public Transform positionTransformGrid(Vector2 pos)
    {
        // Positions above the top row have no cell and read as empty.
        if (pos.y > height - 1)
        {
            return null;
        }
        return grid[(int)pos.x, (int)pos.y];
    }

    public bool checkLine(int y)
    {
        for (int x = 0; x < width; x++)
        {
            if (grid[x, y] == null)
            {
                return false;
            }
        }
        return true;
    }

    public void eraseLine(int y)
    {
        for (int x = 0; x < width; x++)
        {
            Destroy(grid[x, y].gameObject);
            grid[x, y] = null;
        }
    }
    public void eraseLines()
    {
        int linesCounter = 0;

        // Scans bottom to top. After a full row is cleared the rows above drop by one, so y--
        // makes the loop test the same index again; full rows at 0 and 1 are therefore both
        // cleared at y 0.
        for (int y = 0; y < height; y++)
        {
            if (checkLine(y))
            {
                eraseLine(y);
                moveBoardDown(y + 1);
                y--;
                linesCounter++;
            }
        }

        cleanEmptyObjects();

        // Quadratic bonus: 1 line gives 100, 2 give 400 and 4 give 1600.
        score += 100 * linesCounter * linesCounter;
        totalLines += linesCounter;
    }

    public void cleanEmptyObjects()
    {
        // After RemoveAt the next entry shifts into slot i, so i -= 1 keeps it from being skipped.
        for (int i = 0; i < listOfCreatedPieces.Count; i++)
        {
            if (((Transform)listOfCreatedPieces[i]).childCount == 0)
            {
                Destroy(((Transform)listOfCreatedPieces[i]).gameObject);
                listOfCreatedPieces.RemoveAt(i);
                i -= 1;
            }
        }
    }

    public void cleanGameBoard()
    {
        for (int i = 0; i < listOfCreatedPieces.Count; i++)
        {
            Transform piece = (Transform)listOfCreatedPieces[i];
            // Unity's null check is also true for objects that have already been destroyed.
            if (piece != null)
            {
                Destroy(piece.gameObject);
            }
        }
        listOfCreatedPieces.Clear();
        Destroy(forecast);
    }

    public void cleanGrid()
    {
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                grid[x, y] = null;
            }
        }
    }

    public void moveLineDown(int y)
    {
        for (int x = 0; x < width; x++)
        {
            if (grid[x, y] != null)
            {
                // Needs y of at least 1, which holds because moveBoardDown starts one row above
                // the cleared one. The array slot and the block's world position both move down
                // one, so they stay matched.
                grid[x, y - 1] = grid[x, y];
                grid[x, y] = null;

                grid[x, y - 1].position += new Vector3(0, -1, 0);
            }
        }
    }

    public void moveBoardDown(int y)
    {
        // Works upward, so each row moves into the one just emptied below it.
        for (int i = y; i < height; i++)
        {
            moveLineDown(i);
        }
    }

    public void checkGameOver()
    {
        // The goal is checked first. If the last lock both meets the goal and reaches the top row,
        // isGameOver is already true and the loop below can't turn the win into a loss.
        checkForGoal();
        for (int x = 0; x < width; x++)
        {
            if (!isGameOver && grid[x, height - 1] != null)
            {
                gameOver(false);
            }
        }
    }

    public float getInterval()
    {
        return interval;
    }

    public void gameOver(bool win)
    {
        isGameOver = true;
        if (win)
        {
            winOverlay.enabled = true;
        }
        else
        {
            lostOverlay.enabled = true;
        }
    }
    /// <summary>
    /// Called without an argument by a piece that can't enter the board, so it always counts as a
    /// loss.
    /// </summary>
    public void gameOver()
    {
        gameOver(false);
    }

    public void restart()
    {
        // isGameOver must be false again before nextPiece, which otherwise refuses to spawn. Mode,
        // goal and limits are kept, so the same challenge replays.
        cleanGameBoard();
        cleanGrid();
        resetCanvas();
        resetScore();
        isGameOver = false;
        isPaused = false;
        createPiece();
        nextPiece();
    }

    public void backToMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void resetCanvas()
    {
        lostOverlay.enabled = false;
        winOverlay.enabled = false;
        pauseOverlay.enabled = false;
    }
    public void resetScore()
    {
        score = 0;
        level = 1;
        interval = 1;
        totalLines = 0;
        totalPieces = 0;
        elapsedTime = 0;
    }

    public void pause()
    {
        // Toggles the flag, and the overlay mirrors it.
        isPaused = !isPaused;
        pauseOverlay.enabled = isPaused;
    }

    public void checkForGoal()
    {
        switch (gameMode)
        {
            case appManager.GlobalInfo.GameMode.arcade:
                break;
            case appManager.GlobalInfo.GameMode.score:
                if (score >= goal)
                {
                    gameOver(true);
                }
                break;
            case appManager.GlobalInfo.GameMode.survival:
                // totalPieces already counts the piece that just locked, since nextPiece runs
                // after this check. With a target of 50, the win comes when the 50th piece locks.
                if (totalPieces >= quantityOfPieces)
                {
                    gameOver(true);
                }
                break;
            // Time attack wins on score just as score mode does; only the time limit checked in
            // Update sets it apart.
            case appManager.GlobalInfo.GameMode.timeAttack:
                if (score >= goal)
                {
                    gameOver(true);
                }
                break;

            default:

                break;
        }
    }
}
