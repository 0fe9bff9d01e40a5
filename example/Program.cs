// Plays the scenes from typed lines: a key, `click N`, `wait S` or a public method of the scene's
// script; after each line it prints what the screen would show.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Printed instead of the screen whenever run turns a line down.
    /// </summary>
    const string usage = "usage: a key (LeftArrow, RightArrow, UpArrow, DownArrow, P, R, M, F2, Backspace), "
        + "click N, wait S, or a public method of the scene's script with an optional whole number";

    public static void Main()
    {
        // The builders must be registered before LoadScene looks them up by name. The one frame
        // after loading lets the menu's scripts start before the first screen is printed.
        Scenes.register();
        SceneManager.LoadScene("MainMenu");
        Host.frame(Scenes.frameTime);
        Console.Write(screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            // Words are split on spaces with empty entries dropped, so "click  3" still gives two
            // words.
            Console.Write(run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)) ? screen() : usage + "\n");
        }
    }

    static bool run(string[] words)
    {
        int number = 0;
        // One or two words are accepted, and a second word must be a whole number: "wait 1.5"
        // fails int.TryParse, so the usage line is printed and no frame runs.
        if (words.Length == 0 || words.Length > 2 || (words.Length == 2 && !int.TryParse(words[1], out number)))
        {
            return false;
        }
        MonoBehaviour script = sceneScript();
        appManager menu = script as appManager;
        // Only public instance methods declared on the script's own class qualify, with as many
        // int parameters as numbers typed. The lookup is used last, so a key name, wait or click
        // wins over a method of the same name.
        MethodInfo method = script.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .FirstOrDefault(m => m.Name == words[0] && m.GetParameters().Length == words.Length - 1
                && m.GetParameters().All(p => p.ParameterType == typeof(int)));
        // Enum.TryParse also accepts digits, so a word like 42 parses to a value with no name;
        // IsDefined turns it away.
        if (words.Length == 1 && Enum.TryParse(words[0], out KeyCode key) && Enum.IsDefined(key))
        {
            Host.frame(Scenes.frameTime, key);
        }
        else if (words[0] == "wait" && words.Length == 2)
        {
            // Scenes.wait runs at least one frame, so wait 0 still advances the game.
            Scenes.wait(number);
        }
        else if (words[0] == "click" && words.Length == 2 && menu != null
            && number >= 0 && number < menu.challengePanel.transform.childCount)
        {
            menu.challengePanel.transform.GetChild(number).GetComponent<Button>().onClick.Invoke();
            Host.frame(Scenes.frameTime);
        }
        else if (method != null)
        {
            // A method without parameters is invoked with null arguments; its effects show after
            // the frame that follows.
            method.Invoke(script, words.Length == 2 ? new object[] { number } : null);
            Host.frame(Scenes.frameTime);
        }
        else
        {
            return false;
        }
        // A scene loaded during the frame starts its scripts in the next one.
        if (sceneScript() != script)
        {
            Host.frame(Scenes.frameTime);
        }
        return true;
    }

    static MonoBehaviour sceneScript()
    {
        // The menu script is preferred; with neither script in the scene the result is null.
        return Object.FindObjectOfType<appManager>() ?? (MonoBehaviour)Object.FindObjectOfType<gameManager>();
    }

    static string screen()
    {
        StringBuilder text = new StringBuilder();
        appManager menu = Object.FindObjectOfType<appManager>();
        gameManager game = Object.FindObjectOfType<gameManager>();
        for (int i = 0; menu != null && i < menu.challengePanel.transform.childCount; i++)
        {
            text.AppendLine(i + ": " + menu.challengePanel.transform.GetChild(i).GetComponentInChildren<Text>().text);
        }
        if (game != null)
        {
            text.AppendLine(string.Join(" | ", game.scoreText.text, game.levelText.text, game.linesText.text, game.goalText.text));
            string overlays = (game.pauseOverlay.enabled ? " pause" : "") + (game.lostOverlay.enabled ? " lost" : "")
                + (game.winOverlay.enabled ? " win" : "");
            text.AppendLine("Overlays:" + (overlays == "" ? " none" : overlays));
            // Columns 0 to 9 are the board; the preview piece sits beside it, past the bar.
            char[,] cells = new char[15, gameManager.height];
            // The board is drawn from the blocks of every piece, locked ones included, at rounded
            // world positions. Blocks outside the 15 columns or the grid's height are left out.
            foreach (movement piece in Object.FindObjectsOfType<movement>())
            {
                foreach (Transform block in piece.transform)
                {
                    int x = (int)Mathf.Round(block.position.x);
                    int y = (int)Mathf.Round(block.position.y);
                    if (x >= 0 && x < 15 && y >= 0 && y < gameManager.height)
                    {
                        cells[x, y] = '#';
                    }
                }
            }
            // Rows print top first. An empty cell shows a dot on the board and a space beside it,
            // and a bar follows the board's last column.
            for (int y = gameManager.height - 1; y >= 0; y--)
            {
                for (int x = 0; x < 15; x++)
                {
                    text.Append(cells[x, y] == '#' ? '#' : x < gameManager.width ? '.' : ' ');
                    text.Append(x == gameManager.width - 1 ? "|" : "");
                }
                text.AppendLine();
            }
        }
        return text.ToString();
    }
}
