/*
 * Controls one falling piece: arrow keys shift, hard-drop and rotate it, and gravity moves it down
 * every interval seconds taken from gameManager. Each move is applied to the transform first and
 * tested with validatePosition against the shared grid. The move is then either undone or recorded
 * through updateGrid. When gravity can't move the piece, it locks: lines are cleared, the script
 * disables itself, the game checks for goal or loss, and the next piece spawns. The script sits
 * disabled on the preview, and its Start runs only when gameManager enables it.
 */
using UnityEngine;

public class movement : MonoBehaviour
{
    /// <summary>
    /// When false, the piece never rotates; rotate360 chooses between cycling four orientations and
    /// toggling between two.
    /// </summary>
    public bool shouldRotate;
    public bool rotate360 = false;
    /// <summary>
    /// Set by a hard drop, so further Down presses do nothing until a gravity step succeeds.
    /// </summary>
    private bool fell;

    private gameManager gameManager;

    //Timepo entre caídas de pieza
    private float fall;
    private float interval;

    void Start()
    {
        gameManager = FindObjectOfType<gameManager>();
        // With fall at 0, the first gravity step comes on the first Update once the game clock has
        // passed interval.
        fall = 0;
        interval = gameManager.getInterval();

        // Probes one row below the spawn point. If that spot collides or leaves the grid the board
        // is full, so the round ends as a loss and the piece is destroyed; otherwise the piece
        // moves back up.
        transform.position += new Vector3(0, -1, 0);
        if (!validatePosition())
        {
            enabled = false;
            gameManager.gameOver();
            Destroy(this.gameObject);
        }
        else
        {
            transform.position += new Vector3(0, 1, 0);
        }
    }

    void Update()
    {
        if(!gameManager.isPaused && !gameManager.isGameOver)
        {
            //Movimientos laterales
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                transform.position += new Vector3(1, 0, 0);
                if (!validatePosition())
                {
                    transform.position += new Vector3(-1, 0, 0);
                }
                else
                {
                    gameManager.updateGrid(this);
                }
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                transform.position += new Vector3(-1, 0, 0);
                if (!validatePosition())
                {
                    transform.position += new Vector3(1, 0, 0);
                }
                else
                {
                    gameManager.updateGrid(this);
                }
            }
            if (Input.GetKeyDown(KeyCode.DownArrow) && !fell)
            {
                bool shouldFall = true;
                // Steps down one row at a time until the next step would collide, recording each
                // step in the grid.
                while (validatePosition() && shouldFall)
                {
                    transform.position += new Vector3(0, -1, 0);
                    if (!validatePosition())
                    {
                        transform.position += new Vector3(0, 1, 0);
                        shouldFall = false;
                    }
                    else
                    {
                        gameManager.updateGrid(this);
                    }
                }

                fell = true;
                // Restarts the gravity timer, so the piece locks one interval after the drop and
                // can still be shifted sideways meanwhile.
                fall = Time.time;
            }
            //Rotación
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                rotation();
            }
            if (Time.time - fall >= interval)
            {
                transform.position += new Vector3(0, -1, 0);
                if (!validatePosition())
                {
                    transform.position += new Vector3(0, 1, 0);

                    // Lines are cleared before checkGameOver so this lock's score counts toward
                    // the goal, and the piece disables itself before the next one spawns.
                    gameManager.eraseLines();
                    enabled = false;
                    gameManager.checkGameOver();
                    gameManager.nextPiece();
                }
                else
                {
                    gameManager.updateGrid(this);
                    // A successful fall allows another hard drop.
                    fell = false;
                }

                fall = Time.time;
            }
        }
    }

    void rotation()
    {
        if(shouldRotate)
        {
            if(!rotate360)
            {
                // rotation.z is a quaternion component, not an angle. From identity it is 0, so
                // the piece turns -90 degrees, which makes z about -0.707; the next press turns it
                // +90 back. Pieces here alternate between two orientations, while rotate360 pieces
                // always turn -90 and cycle through four.
                if(transform.rotation.z < 0)
                    rotate(false);
                else
                    rotate(true);
            }
            else
            {
                rotate(true);
            }
        }
    }

    void rotate(bool reverse)
    {
        int angle = 90;
        int negAngle = -90;

        if (reverse)
        {
            // reverse turns the piece by -90 and undoes with +90.
            angle *= -1;
            negAngle *= -1;
        }
        
        transform.Rotate(0, 0, angle);
        if (!validatePosition())
        {
            transform.Rotate(0, 0, negAngle);

        }
        else
        {
            foreach (Transform children in transform)
            {
                // Each block is turned back by the opposite angle, so blocks follow the piece's
                // new layout but keep their own on-screen orientation.
                children.Rotate(0, 0, negAngle);
            }
            gameManager.updateGrid(this);
        }
    }

    bool validatePosition()
    {
        // A block past the side or bottom edges, or on a cell held by another piece's block,
        // rejects the position. Cells held by this piece's own blocks are ignored because their
        // parent is this transform.
        foreach (Transform children in transform)
        {
            Vector2 pos = gameManager.roundPos(children.position);
            if (!gameManager.insideGrid(pos))
            {
                return false;
            }
            if (gameManager.positionTransformGrid(pos) != null && gameManager.positionTransformGrid(pos).parent != transform)
            {

                return false;
            }
        }
        return true;
    }
}
