// The engine's part of the game: the scenes and prefabs that the Unity project would hold.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bloop;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class GameScenes
{
    public const string SaveKey = "k3Y7pQ9zW2xL5vB8nM4cR6tJ1hF0dS2a";

    /// <summary>
    /// Must run before any scene loads: Engine.Prefab stores each object in Engine.Assets under the
    /// name given, and all three line prefabs and the Game scene share the one effect prefab built
    /// first.
    /// </summary>
    public static void Register()
    {
        GameObject fx = Engine.Prefab(() => Effect());
        Engine.Prefab(() => Line("LineNormal", 0.6f, fx));
        Engine.Prefab(() => Line("LineHole", 0.3f, fx));
        Engine.Prefab(() => Line("LineTiny", 0.3f, fx));

        // Each builder runs when its scene loads; Splash holds only a LoadScene aimed at the Game
        // scene.
        Engine.Scenes["Splash"] = () =>
        {
            LoadScene splash = new GameObject("Splash").AddComponent<LoadScene>();
            splash.m_sceneName = "Game";
            splash.m_autoLoad = 1f;
        };
        Engine.Scenes["Game"] = () => BuildGame(fx);
    }

    /// <summary>
    /// The person's thumb, which no script of the game holds: runs frames while turning the player so
    /// that the ball of the nearest line's colour faces it, and a nearer hole passes between the balls.
    /// </summary>
    public static void Play(float seconds)
    {
        // One frame per sixtieth of a second, so 2.5 seconds gives 150 frames.
        for (int i = 0; i < seconds * 60 && !Engine.Quit; i++)
        {
            GameController game = Object.FindObjectOfType<GameController>();
            Obstacle[] lines = Object.FindObjectsOfType<Obstacle>().OrderBy(o => Vector3.Distance(o.transform.position, Vector3.zero)).ToArray();
            // Lines are sorted nearest the origin first; the target is the nearest line of type 0
            // or 1, else the nearest hole.
            Obstacle line = lines.FirstOrDefault(o => o.Type < 2) ?? lines.FirstOrDefault();
            if (game != null && line != null)
            {
                Vector3 toward = Direction(line);
                Obstacle hole = lines.FirstOrDefault(o => o.Type == 2);
                // Only a hole no farther out than the target is dodged; when the target is itself
                // a hole, the two indexes match and the branch is taken.
                if (hole != null && System.Array.IndexOf(lines, hole) <= System.Array.IndexOf(lines, line))
                {
                    Vector3 across = Direction(hole);
                    Vector3 side = new Vector3(-across.y, across.x, 0f);
                    // side is the hole's direction turned 90 degrees, flipped to lie on toward's
                    // side: a hole at (1,0) gives (0,1), and toward (0.6,-0.8) has dot -0.8, so
                    // the balls take (0,-1).
                    toward = side.x * toward.x + side.y * toward.y >= 0f ? side : side * -1f;
                }
                // The m_characters index equals the ball type, as BuildGame orders them; any type
                // but 1 steers ball 0.
                int type = line.Type == 1 ? 1 : 0;
                game.m_characters[type].transform.localPosition = toward;
                game.m_characters[1 - type].transform.localPosition = toward * -1f;
            }
            Engine.Step();
        }
    }

    static Vector3 Direction(Obstacle line)
    {
        Vector3 p = line.transform.position;
        return p * (1f / Vector3.Distance(p, Vector3.zero));
    }

    static GameObject Effect()
    {
        var fx = new GameObject("Effect");
        fx.AddComponent<SpriteRenderer>();
        fx.AddComponent<SkinColorDisplay>();
        fx.AddComponent<DestroyAfterDelay>().m_delay = 1f;
        return fx;
    }

    static GameObject Line(string name, float radius, GameObject fx)
    {
        var line = new GameObject(name);
        line.AddComponent<SpriteRenderer>();
        line.AddComponent<Move>();
        line.AddComponent<SkinColorDisplay>();
        line.AddComponent<Destroyable>().m_fx = fx;
        line.AddComponent<Obstacle>();
        // Colliders meet when their centres are closer than the sum of radii: against a ball's
        // default 0.5, a normal line hits within 1.1, a hole or tiny line within 0.8.
        line.AddComponent<Collider2D>().radius = radius;
        return line;
    }

    /// <summary>
    /// Runs as the Game scene builder while the engine's building flag is set, so no script here
    /// gets Awake or OnEnable until the builder returns, and fields can be set in any order.
    /// </summary>
    static void BuildGame(GameObject fx)
    {
        new GameObject("Game").AddComponent<Game>();
        new GameObject("CryptoSystem").AddComponent<CryptoSystem>().m_keyLocal = SaveKey;

        GameController game = new GameObject("GameController").AddComponent<GameController>();
        game.m_player = new GameObject("player");
        game.m_characters = new List<Collision> { Ball(game.m_player, 0, -1f, fx), Ball(game.m_player, 1, 1f, fx) };
        // Under this engine's curve the value rises in a straight line from 20 at 1 to 150 at 50
        // and is clamped outside; 25 gives about 83.7.
        game.m_levelObjective = new AnimationCurve(new Keyframe(1f, 20f), new Keyframe(50f, 150f));
        game.m_burstEffect = fx;

        GameOverController over = new GameObject("GameOverController").AddComponent<GameOverController>();
        over.m_root = new GameObject("panel");
        over.m_root.SetActive(false);
        over.m_closeButtons = new List<Animation>();
        game.m_levelCompleteText = over.m_levelCompleteText = new GameObject("levelCompleteText").AddComponent<TextMeshProUGUI>();
        // Fill runs after the assignments above, so it only creates placeholders for fields still
        // null.
        Fill(game);
        Fill(over);

        new GameObject("IAPSystem").AddComponent<IAPSystem>();
        new GameObject("PopupView").AddComponent<PopupView>();
        Localize label = new GameObject("tapToPlay").AddComponent<Localize>();
        label.m_text = label.gameObject.AddComponent<Text>();
        label.m_key = "title.taptoplay";
    }

    static Collision Ball(GameObject player, int type, float x, GameObject fx)
    {
        var ball = new GameObject("ball" + type);
        ball.transform.parent = player.transform;
        ball.transform.localPosition = new Vector3(x, 0f, 0f);
        ball.AddComponent<Collider2D>();
        Collision collision = ball.AddComponent<Collision>();
        collision.m_type = type;
        collision.m_fxCollision = collision.m_fxDeath = fx;
        Fill(collision);
        return collision;
    }

    /// <summary>Fills each empty object or component field with a new object named after the field.</summary>
    static void Fill(MonoBehaviour script)
    {
        foreach (FieldInfo field in script.GetType().GetFields())
        {
            if (field.GetValue(script) == null && field.FieldType == typeof(GameObject))
            {
                field.SetValue(script, new GameObject(field.Name.Substring(2)));
            }
            else if (field.GetValue(script) == null && typeof(Component).IsAssignableFrom(field.FieldType))
            {
                field.SetValue(script, new GameObject(field.Name.Substring(2)).AddComponent(field.FieldType));
            }
        }
    }
}
