/*
 * Drives the end-of-level panel. A subscription made in Start lets NotificationSystem deliver
 * end-of-level, dialog and ad-completion events to the HandleEvent overloads. An EndLevelEvent
 * plays the title animation and then calls UpdateDisplay after a delay. UpdateDisplay shows one of
 * three states: an unlocked skin, a timed continue offer, or a restart. Close reloads the active
 * scene, unless a forced skippable ad is shown first; in that case the reload waits for
 * SkippableAdCompleteEvent. The _autoClose and _adWatched flags carry that hand-off between calls.
 */
using Bloop;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameOverController : MonoBehaviour
{
    public GameObject m_root;

    public Image m_continueCounter;
    public Image m_skinUnlocked;

    public Image m_bonusIcon;
    public Image m_watchAdIcon;

    public GameObject m_skin;
    public GameObject m_bonus;
    public TextMeshProUGUI m_bonusText;
    public TextMeshProUGUI m_closeText;

    public TextMeshProUGUI m_scoreGameOver;

    public List<Animation> m_closeButtons;

    public Animation m_levelCompleteAnimation;
    public TextMeshProUGUI m_levelCompleteText;

    private bool _success;
    /// <summary>
    /// Set true by Close and reset by UpdateDisplay, so the skippable-ad handler can tell whether a
    /// forced ad interrupted a close and the reload is still owed.
    /// </summary>
    private bool _autoClose;

    /// <summary>
    /// Seconds left on the continue countdown; Update only ticks while it is above zero, so setting
    /// it to 0 stops the countdown.
    /// </summary>
    private float _continueTime;

    /// <summary>
    /// Once true, DisplayForcedAd returns false, so this instance shows at most one forced ad and
    /// Close reloads directly.
    /// </summary>
    private bool _adWatched = false;

    void Start()
    {
        NotificationSystem.Subscribe(this);
    }

    public void HandleEvent(EndLevelEvent p_event)
    {
        _success = GameController.Success;

        if (_success)
        {
            m_levelCompleteText.gameObject.SetActive(true);
            // Random.Range with ints excludes its upper bound, so the tilt is -10 or 10 degrees
            // and the key suffix below is 1 to 4.
            m_levelCompleteText.gameObject.transform.localEulerAngles = new Vector3(0.0f,0.0f,Random.Range(0,2) == 0 ? -10 : 10);       
            m_levelCompleteText.text = LanguageManager.GetStringForKey("title.congratulation" + Random.Range(1, 5));
            m_levelCompleteAnimation.Rewind();          
            m_levelCompleteAnimation.Play();

            // The level-complete title replaces the congratulation after 1 second; the result
            // panel follows at 3.5 seconds on success or 1 second on failure.
            this.Invoke("LevelCompleteText",1.0f);
        }
        this.Invoke("UpdateDisplay", _success ? 3.5f : 1f);
    }

    public void LevelCompleteText()
    {        
        m_levelCompleteText.gameObject.transform.localEulerAngles = new Vector3(0.0f,0.0f,Random.Range(0,2) == 0 ? -10 : 10);        

        m_levelCompleteText.text = LanguageManager.GetStringForKey("title.levelcompleted").Replace("[X]",Game.User.m_level.ToString());
        m_levelCompleteAnimation.Rewind();          
        m_levelCompleteAnimation.Play();
    }


    public bool DisplayForcedAd()
    {
        if(_adWatched == false)
        {
            if(AdSystem.IsReadySkippableVideo())
            {
                if(Game.User.m_vip == false)
                {
                    if(Game.User.m_level > 2)
                    {
                        // Either counter passing its threshold is enough; neither counter is
                        // changed here.
                        if(Game.User.m_forcedAd >= 25 || Game.User.m_forcedAdGameCount >= 3)
                        {
                            _adWatched = true;
                            AdSystem.DisplayAdSkippableVideo();
                            
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    public void Close(bool p_autoStart)
    {
        // Must be set before the ad call, so that SkippableAdCompleteEvent can finish this close
        // by calling Close again.
        _autoClose = true;

        if(DisplayForcedAd()==false)
        {
            Game.AutoStart = p_autoStart;
            SceneSystem.Load(SceneManager.GetActiveScene().name);
        }

    }

    void Update()
    {
        if (GameController.IsGameControllerNotNull && GameController.IsGameOver && _continueTime > 0)
        {
            _continueTime -= Time.deltaTime;
            // Fill rises toward 1 as the 4-second window runs out; with 1 second left it is 1 -
            // 1/4 = 0.75.
            m_continueCounter.fillAmount =  (1 - _continueTime / 4.0f);
            if ( _continueTime <= 0)
                Close(true);
        }
    }

    public void DisplayBonus()
    {
        m_levelCompleteText.gameObject.SetActive(false);
        m_skin.SetActive(false);
            
        // Starts the countdown that Update turns into an automatic Close(true) when it reaches
        // zero.
        _continueTime = 4.0f;
        m_continueCounter.fillAmount = 1.0f;  
        m_bonusText.text = LanguageManager.GetStringForKey("button.continue");

        m_bonusIcon.sprite = Game.Data.m_skinAtlas.GetSprite("button_bonus_life");

        m_closeText.text = LanguageManager.GetStringForKey("button.restart");

        m_watchAdIcon.gameObject.SetActive(true);

        for (var i = 0; i < m_closeButtons.Count; i++)
        {
            m_closeButtons[i].Play();
        }

        m_root.SetActive(true);
    }

    public void DisplaySkin(int skinUnlocked)
    {
        Debug.Log("魔窗Skin显示了:" + skinUnlocked);
        m_levelCompleteText.gameObject.SetActive(false);

        Game.AddSkin(skinUnlocked);
        Game.User.m_skinSelected = skinUnlocked;
        // The sprite name is zero-padded to two digits, so skin 3 looks up "skin_03".
        m_skinUnlocked.sprite = Game.Data.m_skinAtlas.GetSprite(string.Format("skin_{0:00}", skinUnlocked));
        m_closeText.text = LanguageManager.GetStringForKey("button.continue");

        m_bonus.SetActive(false);       
        m_skin.SetActive(true);

        m_root.SetActive(true);
    }

    void UpdateDisplay()
    {
        bool display = true;

        _autoClose = false;

        m_scoreGameOver.text = LanguageManager.GetStringForKey("title.level") + " " + Game.User.m_level + "\n" + GameController.Percent + "%";

        if (_success)
        {
            // One skin per three levels, capped at 21; level 7 gives 7/3+1 = 3, and level 63 gives
            // 22, which is capped to 21.
            int skinUnlocked = Mathf.Min(21, Game.User.m_level / 3 + 1);
            if (!Game.HasSkin(skinUnlocked))
            {
                CheckReview();
                m_scoreGameOver.text = LanguageManager.GetStringForKey("title.newskin");
                DisplaySkin(skinUnlocked);
            }
            else
            {
                display= false;
                Close(true);
            }
        }
        else
        {
            // A continue is offered only when a rewarded video is ready, at least half the level
            // was done, and GameController still allows it.
            if(AdSystem.IsReadyAdVideo() && GameController.Percent >= 50 && GameController.ContinueAvailable)           
            {
                display = false;
                DisplayBonus();
            }
            else
            {
                DisplayRestart();
            }
        }


        // A forced ad is tried only for the skin and restart panels; the bonus panel and the
        // direct close skip it.
        if(display)
        {
            DisplayForcedAd();
        }
    }

     public void HandleEvent(SkippableAdCompleteEvent p_event)
    {
        // Only completes a close that a forced ad interrupted; an ad shown from UpdateDisplay
        // leaves the panel open.
        if(_autoClose == true)
        {
            Close(true);
        }
    }
    private void CheckReview()
    {
        // Asks only until the user has said yes, and once the level reaches the stored threshold.
        if (!Game.User.m_like && Game.User.m_level >= Game.User.m_askLike)
        {
            PopupView.CreateDialogPopup(LanguageManager.GetStringForKey("popup.like.title"), LanguageManager.GetStringForKey("popup.like.text"),
                LanguageManager.GetStringForKey("button.yes"), LanguageManager.GetStringForKey("button.no"), gameObject);
        }
    }

    /// <summary>
    /// Reacts to every DialogPopupEvent without checking m_sender. Yes pushes the next ask 2 levels
    /// out; no pushes it 5 levels out.
    /// </summary>
    public void HandleEvent(DialogPopupEvent p_event)
    {
        if(p_event.m_ok)
        {
            Bloop.Game.User.m_like = true;
            Bloop.Game.User.m_askLike+=2;
        }
        else
        {
              Bloop.Game.User.m_askLike+=5;
        }
    }

    private void DisplayRestart()
    {
        m_levelCompleteText.gameObject.SetActive(false);
        m_bonus.SetActive(false);
        m_skin.SetActive(false);

        m_closeText.text = LanguageManager.GetStringForKey("button.restart");
      
        m_root.SetActive(true);
    }

    public void GetBonus()
    {
        if (AdSystem.IsReadyAdVideo())
        {   
            // Zeroing the timer stops the countdown so the video cannot be cut off by an automatic
            // restart.
            _continueTime = 0;
            AdSystem.DisplayAdVideo(this);
            m_root.SetActive(false);
        }
    }

    public void HandleEvent(VideoAdCompleteEvent p_event)
    {
        if (p_event.m_complete)
        {
             _adWatched = true;
            // Stores the continue point as a fraction; 60 percent becomes 0.6.
            Game.User.m_continue = GameController.Percent / 100.0f;
            Close(true);
        }
        else
        {
            m_root.SetActive(true);
            // After a skipped or failed video, the bonus button stays only if another video is
            // ready.
            m_bonus.SetActive(AdSystem.IsReadyAdVideo());
        }
    }
}
