/*
 * Runs one level: it plans a sequence of patterns up front, spawns their lines as time passes,
 * tracks progress and decides win or loss. Start plans the level with GenerateLevel, whose
 * objective is the number of plain destroyable lines. Update then waits for StartGame, called
 * through AutoStart or StartGameStatic, before it spawns anything. Each DestroyLineEvent adds one
 * to progress and each DestroyableCountUpdateEvent lowers the live count; reaching the objective
 * with nothing live wins, while a KillEvent loses. GameOver leads to EndLevel, which clears
 * leftover lines, and HidePlayer passes the result and percentage to the user data.
 */
using System.Collections.Generic;
using GameAnalyticsSDK;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndLevelEvent
{
}

public class GameController : MonoBehaviour
{
    /// <summary>
    /// The static accessors below dereference this, so they require Start to have run.
    /// </summary>
    static GameController Instance;

    public static bool IsGameControllerNotNull
    {
      get { return Instance != null; }
    }

    /// <summary>
    /// Subtracted from each pattern's duration, both when planning the level and when timing the
    /// next spawn, so the next pattern starts before the previous one's full duration has passed.
    /// </summary>
    static float OffsetBetweenPattern = 5f;

    /// <summary>
    /// Destroyable lines currently alive: GenerateLine adds one for each plain, non-reversing line,
    /// and every destroyed Destroyable takes one off.
    /// </summary>
    public int DestroyableCount;

    public static bool ContinueAvailable
    {
        get { return !Instance._disableContinue; }
    }

    public static bool IsBurst
    {
        get { return Instance._burstTime > 0f; }
    }

    public static bool IsGameOver
    {
        get { return Instance._gameOver; }
    }

    public static bool Success
    {
        get { return Instance._success; }
    }

    public static bool IsGameStarted
    {
        get { return Instance._started; }
    }

    public Animation m_animation;

    public GameObject m_burstEffect;
    public Animator m_animatorBackground;

    public SpriteRenderer m_grid;
    public TextMeshProUGUI m_score;
    public List<Collision> m_characters;

    public GameObject m_menuUI;
    public GameObject m_gameUI;
    public GameObject m_collectionUI;
    public Animator m_animatorTuto;

    public GameObject m_player;

    public AnimationCurve m_levelObjective;
    public Text m_levelCurrent;
    public Text m_levelNext;
    public Slider m_levelProgression;
    public Image m_levelProgressionBackground;
    public Image m_levelProgressionCircleNext;
    public Animation m_levelCompleteAnimation;
    public TextMeshProUGUI m_levelCompleteText;
    float _levelProgression;
    float _levelObjective;

    public static Color SkinColor(int p_id)
    {
        // Level colors cycle through the list: user level 7 with 5 entries uses index (7-1)%5 = 1,
        // and the user level must be at least 1 for the index to stay valid.
        var level = Bloop.Game.Data.m_level[(Bloop.Game.User.m_level - 1) % Bloop.Game.Data.m_level.Count];
        if (p_id == 0)
        {
            return level.m_color1;
        }
        else if (p_id == 1)
        {
            return level.m_color2;
        }
        // Any type other than 0 and 1, such as the type 2 given to holes, gets the indestructible
        // color.
        return level.m_colorIndestructible;
    }

    bool _gameOver;
    bool _started;
    float _delay;
    float _time;

    public static int Percent
    {
        // The ratio is capped at 100 and truncated by the cast, so 7 of 9 gives 77.
        get { return (int)Mathf.Min(((Instance._levelProgression / Instance._levelObjective) * 100), 100); }
    }

    Vector3 _pos;
    List<int> _levelPatternID;
    int _indexPattern;

    void GenerateLevel()
    {
        _levelPatternID = new List<int>();

        // Mathf.Lerp clamps its factor, so the base speed climbs from 3.5 at level 0 to 10 at
        // level 50 and stays there; a coefficient of 1 at level 10 gives 3.5 + 6.5 * 0.2 = 4.8.
        float diff = Bloop.Game.User.m_coefDifficulty * Mathf.Lerp(3.5f, 10f, Bloop.Game.User.m_level / 50f);
        float totalDurationOfLevel = m_levelObjective.Evaluate(Bloop.Game.User.m_level);

        float time = 0f;
        _levelObjective = 0f;
        // Every Duration is at least 14, so each pattern moves time forward by at least 9 / diff,
        // and the loop ends whenever diff is positive.
        while (time < totalDurationOfLevel)
        {
            // Only the first 10 + 3 * level patterns can be picked, for example 13 at level 1, and
            // never more than the list holds.
            int random = Random.Range(0, Mathf.Min(10 + Bloop.Game.User.m_level * 3, Bloop.Game.Data.m_patterns.Count));
            Pattern p = Bloop.Game.Data.m_patterns[random];
            time += p.Duration / diff - OffsetBetweenPattern / diff;

            _levelPatternID.Add(random);

            for (int i = 0; i < p.m_elements.Count; i++)
            {
                // Uses the same test GenerateLine uses to add to DestroyableCount, so the
                // objective counts exactly the lines that count as destroyable.
                if (p.m_elements[i].m_reverse <= 0f && p.m_elements[i].m_laserShape == LaserShape.Normal)
                {
                    _levelObjective += 1f;
                }
            }
        }

        // Continue
        if (Bloop.Game.User.m_continue > 0f)
        {
            // A continue restores its saved fraction, so 0.4 of an objective of 50 starts progress
            // at 20; zeroing it and setting _disableContinue makes it apply once only.
            _levelProgression = Bloop.Game.User.m_continue * _levelObjective;
            m_animation.Play();
            UpdateScore();
            Bloop.Game.User.m_continue = 0f;

            _disableContinue = true;
        }
    }

    /// <summary>
    /// Seconds over which the burst branch of Update adds half the objective.
    /// </summary>
    float _burstTotalTime = 4f;
    float _burstTime;
    bool _success;
    bool _disableContinue;

    void BurstEffect()
    {
        Instantiate(m_burstEffect);
        m_animatorBackground.CrossFade("Burst", 0f);

        m_animation.Play();
    }

    void Start()
    {
        _burstTime = 0f;

        // level
        Instance = this;
        // Instance must be set before GenerateLevel, because its continue path calls UpdateScore,
        // which reads Percent through Instance.
        NotificationSystem.Subscribe(this);

        DestroyableCount = 0;
        GenerateLevel();
        

        // update display
        m_levelCurrent.text = Bloop.Game.User.m_level.ToString();
        m_levelNext.text = (Bloop.Game.User.m_level + 1).ToString();

        Color barColor = SkinColor(0);
        m_levelProgressionBackground.color = barColor;
        m_levelCurrent.color = barColor;
        m_levelNext.color = barColor;

        m_characters[0].SetSkinSetting(Bloop.Game.User.m_skinSelected);
        m_characters[1].SetSkinSetting(Bloop.Game.User.m_skinSelected);

        // With AutoStart set, the menu is skipped, the level title animates and play begins after
        // one second; the flag is cleared so it applies to this load only.
        if (Bloop.Game.AutoStart)
        {
            Invoke("StartGame", 1f);
            Bloop.Game.AutoStart = false;

            DisableUIMenu();

            m_levelCompleteText.gameObject.SetActive(true);
            m_levelCompleteText.gameObject.transform.localEulerAngles = Vector3.zero;
            m_levelCompleteText.text = LanguageManager.GetStringForKey("title.level") + " " + Bloop.Game.User.m_level;

            m_levelCompleteAnimation.Rewind();
            m_levelCompleteAnimation.Play();
        }
    }

    void DisableUIMenu()
    {
        m_animatorTuto.enabled = false;
        m_menuUI.SetActive(false);
        m_gameUI.SetActive(true);
    }

    public void HandleEvent(SelectSkinEvent p_event)
    {
        m_collectionUI.SetActive(false);

        m_characters[0].SetSkinSetting(Bloop.Game.User.m_skinSelected);
        m_characters[1].SetSkinSetting(Bloop.Game.User.m_skinSelected);
    }

    public void HandleEvent(KillEvent p_event)
    {
        GameOver(false);
    }

    void GameOver(bool p_success)
    {
        // Only the first call has any effect, so later kills or wins are ignored.
        if (!_gameOver)
        {
            _gameOver = true;
            _success = p_success;

            // Elapsed play seconds, truncated to a whole number, are added to the forced-ad total,
            // and the game count goes up by one.
            Bloop.Game.User.m_forcedAd += (int)_time;
            Bloop.Game.User.m_forcedAdGameCount++;

            m_levelProgressionCircleNext.enabled = _success;
            Invoke("EndLevel", 0.5f);
        }
    }

    void EndLevel()
    {
        // Every Destroyable destroys itself on this event; their count updates arrive with
        // _gameOver already set, so they cannot trigger a second ending.
        NotificationSystem.Publish(new EndLevelEvent());
        m_gameUI.SetActive(false);

        if (_success)
        {
            // A win sets _burstTime, which IsBurst reports, plays the burst after 0.5 s and hides
            // the player after 3.5 s; a loss hides the player after 0.5 s.
            _burstTime = 3.5f;
            Invoke("BurstEffect", 0.5f);
            Invoke("HidePlayer", 3.5f);
        }
        else
        {
            Invoke("HidePlayer", 0.5f);
        }
    }

    public void HidePlayer()
    {
        m_player.SetActive(false);
        // Percent is read at this point, after the delay, and handed over together with the
        // result.
        Bloop.Game.User.EndLevel(_success, Percent);
    }

    public void HandleEvent(DestroyLineEvent p_event)
    {
        Color c = SkinColor(p_event.m_type);

        // fontSharedMaterial is the shared material, so the glow color changes on every text that
        // uses it.
        m_score.fontSharedMaterial.EnableKeyword("GLOW_ON");
        m_score.fontSharedMaterial.SetColor(TMPro.ShaderUtilities.ID_GlowColor, c);

        m_levelProgressionBackground.color = c;
        m_levelCurrent.color = c;
        m_levelNext.color = c;

        // The grid takes the new hue but keeps its own alpha.
        c.a = m_grid.color.a;
        m_grid.color = c;

        // Hits that land after the game has ended still recolor the display but no longer add
        // progress.
        if (!_gameOver)
        {
            _levelProgression += 1f;
            UpdateScore();

            m_animatorBackground.CrossFade("Flash", 0f);

            m_animation.Rewind();
            m_animation.Play();
        }
    }

    private void UpdateScore()
    {
        m_score.text = Percent + "%";
        m_levelProgression.value = _levelProgression / _levelObjective;
    }

    public void HandleEvent(DestroyableCountUpdateEvent p_event)
    {
        DestroyableCount--;
        // A win needs the objective reached and no destroyable line still alive; a count at or
        // below zero counts as none left.
        if(!_gameOver && _levelProgression >= _levelObjective && DestroyableCount <= 0)
        {
            GameOver(true);
        }
    }

    public static void StartGameStatic()
    {
        if (Instance != null)
        {
            Instance.StartGame();
        }
    }

    public void StartGame()
    {
        if (!_started)
        {
            m_levelCompleteText.gameObject.SetActive(false);
            DisableUIMenu();

            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "Level " + Bloop.Game.User.m_level);
            _started = true;
        }
    }

    float _blink;

    public void Update()
    {
        // Android Back button
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            using (AndroidJavaClass sharpAct = new AndroidJavaClass("org.roid.sharp.ILBridge"))
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                    sharpAct.CallStatic("exit", jo);
                }
            }
        }

        if (_started && !_gameOver)
        {
            if (_burstTime > 0f)
            {
                _burstTime -= Time.deltaTime;
                // Adds half the objective over _burstTotalTime seconds, so an objective of 40
                // gains 5 per second.
                _levelProgression += (_levelObjective * 0.5f / _burstTotalTime) * Time.deltaTime;
                UpdateScore();
            }
            else
            {
                _time += Time.deltaTime;

                _delay -= Time.deltaTime;

                // Spawns the next planned pattern once the delay has run out and while the bar is
                // not past full; once the plan is used up, nothing more spawns.
                if (_delay <= 0f && m_levelProgression.value <= 1f)
                {
                    // generate pattern
                    if (_indexPattern < _levelPatternID.Count)
                    {
                        int r = _levelPatternID[_indexPattern];
                        Pattern p = Bloop.Game.Data.m_patterns[r];
                        // Next, a coin flip picks which side the pattern's base angle lies on; int
                        // Random.Range excludes its maximum, so the positive side spans 40 to 139
                        // degrees.
                        _indexPattern++;

                        // pattern
                        int pOffset = Random.Range(0, 2) == 0 ? Random.Range(40, 140) : Random.Range(-40, -140);

                        // line
                        float lSpeed = Bloop.Game.User.m_coefDifficulty * Mathf.Lerp(3.5f, 10f, Bloop.Game.User.m_level / 50f) + _time / 20f;
                        // The line speed above uses the planning formula plus _time / 20, so it is
                        // 3 higher after 60 s; this coin flip decides whether the pattern's two
                        // colors swap.
                        bool lReverse = Random.Range(0, 2) == 0;

                        for (int s = 0; s < p.m_elements.Count; s++)
                        {
                            PatternElement e = p.m_elements[s];

                            float fAngle = pOffset + e.m_offset;
                            float fSpeed = e.m_speedModifier > 0f ? lSpeed * e.m_speedModifier : lSpeed;
                            // The base distance of 14 matches the 14 that Pattern.Duration
                            // assumes.
                            float fDist = 14f + e.m_distanceOffset;
                            int fType = e.m_type;
                            if (e.m_laserShape != LaserShape.Hole && lReverse)
                            {
                                // Swaps types 0 and 1, since (0+1)%2 = 1 and (1+1)%2 = 0.
                                fType = (fType + 1) % 2;
                            }

                            if (e.m_laserShape == LaserShape.Hole)
                            {
                                fType = 2;
                            }

                            // Reversing lines and holes always spawn; any other line spawns only
                            // while progress plus live destroyables is below the objective, so no
                            // more lines appear than are needed to finish.
                            if (e.m_reverse > 0f || e.m_laserShape == LaserShape.Hole || _levelProgression + DestroyableCount < _levelObjective)
                            {
                                // do not spawn line if it's a solid parts and destroyed are equal to the total one
                                GenerateLine(fAngle, fSpeed, fDist, fType, e.m_reverse, e.m_laserShape);
                            }
                        }

                        // The next pattern waits its duration minus the offset, both divided by
                        // the current speed, so duration 20 at speed 5 gives 20/5 - 5/5 = 3 s.
                        _delay = p.Duration / lSpeed - OffsetBetweenPattern / lSpeed;
                    }
                }
            }
        }
    }

    void GenerateLine(float p_angle, float p_speed, float p_distance, int p_type, float p_reverseTime, LaserShape p_shape)
    {
        // The same test that GenerateLevel uses when counting the objective.
        if (p_reverseTime <= 0f && p_shape == LaserShape.Normal)
        {
            DestroyableCount++;
        }

        // Places the line on a circle of radius p_distance around the origin, so 90 degrees at
        // distance 14 gives (0, 14); the object is also rotated by p_angle about z.
        _pos.x = Mathf.Cos(p_angle * Mathf.Deg2Rad) * p_distance;
        _pos.y = Mathf.Sin(p_angle * Mathf.Deg2Rad) * p_distance;

        GameObject prefab = Bloop.Game.Data.m_lineNormal;
        if (p_shape == LaserShape.Hole)
        {
            prefab = Bloop.Game.Data.m_lineHole;
        }
        else if (p_shape == LaserShape.Tiny)
        {
            prefab = Bloop.Game.Data.m_lineTiny;
        }

        GameObject obj = Instantiate(prefab, _pos, Quaternion.Euler(0f, 0f, p_angle));
        obj.GetComponent<Move>().Init(p_speed, p_reverseTime);
        obj.GetComponent<SkinColorDisplay>().SetType(p_type);

        // The type is passed to every Destroyable and Obstacle among the children, so Collision
        // can compare it and the effects take its color.
        Destroyable[] destroyables = obj.GetComponentsInChildren<Destroyable>();
        for (int i = 0; i < destroyables.Length; i++)
        {
            destroyables[i].SetType(p_type);
        }

        Obstacle[] obstacles = obj.GetComponentsInChildren<Obstacle>();
        for (int i = 0; i < obstacles.Length; i++)
        {
            obstacles[i].SetType(p_type);
        }
    }
}
