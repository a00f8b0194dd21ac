// Starts the game at its splash scene, runs frames of 1/60 s, and turns each line typed on standard
// input into what a person does. End of input, or the app quitting, ends it.
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

// Prefabs and scene builders must be registered before the Splash scene is asked for; the single
// Step then runs the first frame.
GameScenes.Register();
SceneManager.LoadScene("Splash");
Engine.Step();

string line;
while (!Engine.Quit && (line = System.Console.ReadLine()) != null)
{
    // An empty line yields the word "" and prints the usage list; only wait and play read
    // words[1].
    string[] words = line.Trim().Split(' ');
    GameOverController panel = GameObject.FindObjectOfType<GameOverController>();
    bool panelShown = panel != null && panel.m_root.activeSelf;

    switch (words[0])
    {
        case "wait":
            // The invariant culture makes "0.5" parse the same under any locale; Engine.Run steps
            // 60 frames per second given.
            Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
            break;
        case "play":
            GameScenes.Play(float.Parse(words[1], CultureInfo.InvariantCulture));
            break;
        case "tap":
            GameController.StartGameStatic();
            break;
        case "close":
            if (panelShown)
            {
                panel.Close(true);
            }
            break;
        case "bonus":
            // The bonus acts only while both the game-over panel and its bonus object are active.
            if (panelShown && panel.m_bonus.activeSelf)
            {
                panel.GetBonus();
            }
            break;
        case "buy":
            IAPSystem.BuyProduct("noads");
            break;
        case "price":
            System.Console.WriteLine("Price: " + IAPSystem.Price("noads"));
            break;
        case "restore":
            IAPSystem.RestorePurchases();
            break;
        case "back":
            // Press sets the key and runs one frame, so Input.GetKeyDown(Escape) is true only
            // during that frame.
            Engine.Press(KeyCode.Escape);
            break;
        case "pause":
        case "resume":
            Engine.Pause(words[0] == "pause");
            break;
        default:
            System.Console.WriteLine("Words: wait S, play S, tap, close, bonus, buy, price, restore, back, pause, resume");
            break;
    }
}
