/*
 * Drives the game's scenes through GameTest's helpers and checks what they lead to, frame by
 * frame. Most tests call Boot for a fresh Game scene with the save deleted, then use Until, Hit or
 * FailAt to advance play, and assert on the controllers, the user save and the console. The
 * console serves as the screen, so Printed captures texts, SDK calls and ads as strings. The tests
 * share static state such as Game.User, the NotificationSystem subscribers, the UI culture and
 * Application.platform, which is why the assembly turns off parallel runs and why several tests
 * restore the globals they change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Bloop;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class GameplayTests : GameTest
{
    [Fact]
    public void BootStartsANewUserAndTheNextBootReadsTheEncryptedSaveBack()
    {
        // Printed wraps the whole boot, so the start-up lines of each SDK land in the captured
        // string instead of on the console.
        string printed = Printed(() => Boot());
        Assert.Contains("Tenjin: Connect", printed);
        Assert.Contains("GameAnalytics: Initialize", printed);
        Assert.Contains("Facebook: Init", printed);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(1, Game.User.m_level);
        Assert.Equal(new List<int> { 1 }, Game.User.m_skins);

        // The file read just after these calls must already hold level 7, so one of them has to
        // write the save.
        Game.User.m_level = 7;
        Game.AddSkin(3);
        Game.AddSkin(new SkinSetting { m_id = 4 });
        string saved = File.ReadAllText(UserData.Path);
        // Field names are absent from the raw file but present after decryption, so the save is
        // stored as encrypted JSON.
        Assert.DoesNotContain("m_level", saved);
        Assert.Contains("\"m_level\":7", CryptoSystem.Decryption(saved));

        // keepSave leaves UserData.Path in place, so this boot reads back what was written above.
        Boot(keepSave: true);
        Assert.Equal(7, Game.User.m_level);
        Assert.True(Game.HasSkin(3) && Game.HasSkin(4));
        // A boot that keeps the save still starts at level 1 after ResetUser, so the reset has to
        // reach the file as well.
        Game.ResetUser();
        Boot(keepSave: true);
        Assert.Equal(1, Game.User.m_level);
    }

    [Fact]
    public void EncryptionRoundTripsWithAFreshIvEachTime()
    {
        Boot();
        string secret = CryptoSystem.Encryption("hello");
        // Two encryptions of the same text differ, yet both decrypt, so each call adds fresh
        // randomness that Decryption recovers from the cipher text.
        Assert.NotEqual(secret, CryptoSystem.Encryption("hello"));
        Assert.Equal("hello", CryptoSystem.Decryption(secret));
        // Decryption without a key must read text encrypted with GameScenes.SaveKey, so that is
        // the key it uses by default.
        Assert.Equal("hello", CryptoSystem.Decryption(CryptoSystem.EncryptionWithKey("hello", GameScenes.SaveKey)));
    }

    [Fact]
    public void SplashFadesIntoTheGameAfterItsDelay()
    {
        // Boot has already run 2/60 s. At about 1.233 s the splash is still active, and by about
        // 1.733 s the game scene has loaded.
        Boot(scene: "Splash");
        Engine.Run(1.2f);
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);
        Engine.Run(0.5f);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TextsComeFromTheDeviceLanguageElseEnglish()
    {
        Boot();
        Assert.Equal("Tap to play", Object.FindObjectOfType<Localize>().m_text.text);
        // A missing key comes back as the key itself, and an empty key comes back empty.
        Assert.Equal("title.missing", LanguageManager.GetStringForKey("title.missing"));
        Assert.Equal("", LanguageManager.GetStringForKey(""));
        Assert.Null(Resources.Load<LanguageSettings>("Localization").LoadLanguageXML("Klingon"));

        // A French XML is written beside the test binaries so that SetLanguage(Unknown) can pick
        // it from the fr-FR culture. The finally block deletes the file and resets the culture so
        // later tests see English.
        string french = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", "French.xml");
        File.WriteAllText(french, "<Language><String Key=\"title.level\">Niveau</String></Language>");
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            LanguageManager.SetLanguage(SystemLanguage.Unknown);
            Assert.Equal("Niveau", LanguageManager.GetStringForKey("title.level"));

            // No German XML exists, so the lookup falls back to English and CurrentLanguage
            // reports English.
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            LanguageManager.SetLanguage(SystemLanguage.Unknown);
            Assert.Equal("Level", LanguageManager.GetStringForKey("title.level"));
            Assert.Equal(SystemLanguage.English, LanguageManager.CurrentLanguage);
        }
        finally
        {
            File.Delete(french);
            CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
        }
    }

    [Fact]
    public void LevelSetUpShowsTheLevelColoursAndSkinsAndAutoStartsAfterAReload()
    {
        Boot();
        GameController game = Controller;
        // Level 1 shows 1 and its next level 2, its colours come from index 0 of
        // Game.Data.m_level, and ball 1 wears skin_01, the only skin a new user owns.
        Assert.Equal("1", game.m_levelCurrent.text);
        Assert.Equal("2", game.m_levelNext.text);
        Assert.Equal(Game.Data.m_level[0].m_color1, game.m_levelCurrent.color);
        Assert.Equal(Game.Data.m_level[0].m_color2, game.m_characters[1].m_body.color);
        Assert.Equal("skin_01", game.m_characters[1].m_body.sprite.name);
        Assert.False(GameController.IsGameStarted);

        // With AutoStart set before a reload, the new controller must start the game by itself
        // within 1.2 s.
        Game.AutoStart = true;
        SceneManager.LoadScene("Game");
        Engine.Run(1.2f);
        Assert.True(GameController.IsGameStarted);
        Assert.Equal("Level 1", Controller.m_levelCompleteText.text);
    }

    [Fact]
    public void TappedLinesFlyInAndTheBallOfTheirColourDestroysThem()
    {
        Boot();
        // StartGameStatic reports the level start to analytics through the console.
        Assert.Contains("GameAnalytics: Start Level 1", Printed(GameController.StartGameStatic));
        // FirstLine waits for an Obstacle whose Type is below 2, a line coloured like one of the
        // balls.
        Obstacle line = FirstLine();
        Assert.Equal(GameController.SkinColor(line.Type), line.GetComponent<SpriteRenderer>().color);
        // Each frame must bring the line closer to the origin.
        float distance = Vector3.Distance(line.transform.position, Vector3.zero);
        Engine.Step();
        Assert.True(Vector3.Distance(line.transform.position, Vector3.zero) < distance);

        Hit(line, line.Type);
        // The == null checks use the engine's object equality, which is true for destroyed
        // objects, so they test destruction rather than a null reference.
        Assert.True(line == null);
        Assert.InRange(GameController.Percent, 1, 99);
        Assert.False(GameController.IsGameOver);
    }

    [Fact]
    public void ALineMeetingTheOtherBallKillsBothAndAfterThatEveryHitDestroys()
    {
        Boot();
        GameController.StartGameStatic();
        Obstacle line = FirstLine();
        // hit is the ball of the other colour, which this line kills; other is the ball of the
        // line's own colour.
        Collision hit = Controller.m_characters[1 - line.Type], other = Controller.m_characters[line.Type];
        Hit(line, hit.m_type);
        Assert.True(GameController.IsGameOver);
        Assert.False(GameController.Success);
        Assert.True(hit == null);

        // After game over, a type-2 hole placed on the surviving ball is gone after one frame, and
        // the ball follows within 0.25 s.
        GameObject hole = Object.Instantiate(Game.Data.m_lineHole, other.transform.position, Quaternion.Euler(0f, 0f, 0f));
        hole.GetComponent<Obstacle>().SetType(2);
        Engine.Step();
        Assert.True(hole == null);
        Assert.True(other != null);
        Engine.Run(0.25f);
        Assert.True(other == null);
        Until(() => Object.FindObjectsOfType<Obstacle>().Length == 0);
    }

    [Fact]
    public void ALevelPlayedThroughSucceedsSavesTheNextLevelAndGoesOnByItself()
    {
        Boot();
        // A count update published before the game starts must not end it.
        NotificationSystem.Publish(new DestroyableCountUpdateEvent());
        Assert.False(GameController.IsGameOver);

        GameController.StartGameStatic();
        // With play set, Until turns the balls every frame, so the lines meet their own colour
        // until the level succeeds at 100 percent.
        Until(() => GameController.IsGameOver, true);
        Assert.True(GameController.Success);
        Assert.Equal(100, GameController.Percent);
        Until(() => Panel.m_levelCompleteText.text == "Level 1 completed");
        Assert.Empty(Object.FindObjectsOfType<Obstacle>());
        // The level increment and the save are awaited separately, because they are not yet in
        // place when the panel text appears.
        Until(() => Game.User.m_level == 2);
        Assert.Contains("\"m_level\":2", CryptoSystem.Decryption(File.ReadAllText(UserData.Path)));

        GameController done = Controller;
        Restarted(done);
        Assert.Equal("2", Controller.m_levelCurrent.text);
    }

    /// <summary>
    /// Each row gives the typed answer, the starting m_askLike, and the expected m_like and
    /// m_askLike. With askLike 0 the popup asks: y sets like and leaves 2, n leaves 5. With askLike
    /// 5 nothing changes.
    /// </summary>
    [Theory]
    [InlineData("y", 0, true, 2)]
    [InlineData("n", 0, false, 5)]
    [InlineData("y", 5, false, 5)]
    public void ANewSkinIsShownAndTheLikePopupAsksOnceTheLevelIsReached(string answer, int askLike, bool like, int askLikeAfter)
    {
        Boot();
        // Finishing level 3 is expected to unlock skin 2 and select it.
        Game.User.m_level = 3;
        Game.User.m_askLike = askLike;
        // The answer to the like popup is fed through Console.In.
        Console.SetIn(new StringReader(answer + "\n"));
        GameController.StartGameStatic();
        Until(() => Panel.m_root.activeSelf, true);

        Assert.True(Panel.m_skin.activeSelf);
        Assert.Equal("skin_02", Panel.m_skinUnlocked.sprite.name);
        Assert.True(Game.HasSkin(2));
        Assert.Equal(2, Game.User.m_skinSelected);
        Assert.Equal(like, Game.User.m_like);
        Assert.Equal(askLikeAfter, Game.User.m_askLike);
    }

    [Fact]
    public void AFailedLevelShowsTheRestartPanelAndCloseStartsItAgain()
    {
        Boot();
        GameController.StartGameStatic();
        // FailAt(0) fails on the first line. The panel shows 0%, offers only Restart with no
        // bonus, and the level stays at 1.
        FailAt(0);
        Assert.Equal("Level 1\n0%", Panel.m_scoreGameOver.text);
        Assert.Equal("Restart", Panel.m_closeText.text);
        Assert.False(Panel.m_bonus.activeSelf);
        Assert.Equal(1, Game.User.m_level);
        Assert.True(File.Exists(UserData.Path));

        GameController failed = Controller;
        // Close(true) must reload the scene into a new, started game.
        Panel.Close(true);
        Restarted(failed);
    }

    [Fact]
    public void PastHalfTheContinueOfferCountsDownAndAWatchedVideoResumesTheLevelOnce()
    {
        Boot();
        GameController.StartGameStatic();
        FailAt(50);
        Assert.Equal("Continue", Panel.m_bonusText.text);
        // After 2 s the continue fill is about half spent, and the scene then reloads by itself
        // with the continue still available.
        Engine.Run(2f);
        Assert.InRange(Panel.m_continueCounter.fillAmount, 0.4f, 0.6f);
        GameController offered = Controller;
        Restarted(offered);
        Assert.True(GameController.ContinueAvailable);

        FailAt(50);
        // Publishing a finished video with false as its first argument while the root is hidden
        // must bring the panel and its bonus back.
        Panel.m_root.SetActive(false);
        NotificationSystem.Publish(new VideoAdCompleteEvent(false, Panel));
        Assert.True(Panel.m_root.activeSelf && Panel.m_bonus.activeSelf);

        int percent = GameController.Percent;
        offered = Controller;
        // GetBonus resumes at the failed percent, or one below it, and uses up the only continue,
        // so a later fail offers just Restart.
        Panel.GetBonus();
        Restarted(offered);
        Assert.InRange(GameController.Percent, percent - 1, percent);
        Assert.False(GameController.ContinueAvailable);

        FailAt(0);
        Assert.False(Panel.m_bonus.activeSelf);
        Assert.Equal("Restart", Panel.m_closeText.text);
    }

    [Fact]
    public void NoForcedAdForVipsLevelTwoOrBelowBothThresholds()
    {
        // None of these three cases may show an ad: a VIP at level 3, level 2, and a first game.
        // Each still raises m_forcedAdGameCount from games - 1 to games.
        foreach ((int level, bool vip, int games) in new[] { (3, true, 3), (2, false, 3), (3, false, 1) })
        {
            Boot();
            Game.User.m_level = level;
            Game.User.m_vip = vip;
            Game.User.m_forcedAdGameCount = games - 1;
            GameController.StartGameStatic();
            Assert.DoesNotContain("interstitial", Printed(() => FailAt(0)));
            Assert.Equal(games, Game.User.m_forcedAdGameCount);
        }
    }

    [Fact]
    public void AtAThresholdOneForcedAdPlaysAndReloadsOnlyWhenClosePressed()
    {
        Boot();
        Game.User.m_level = 3;
        // A count of 2 plus this fail triggers one interstitial, and the count drops to 0.
        Game.User.m_forcedAdGameCount = 2;
        GameController.StartGameStatic();
        Assert.Contains("interstitial", Printed(() => FailAt(0)));
        Assert.Equal(0, Game.User.m_forcedAdGameCount);
        GameController failed = Controller;
        // The failed scene stays for 1 s without reloading, and Close then reloads without another
        // interstitial.
        Engine.Run(1f);
        Assert.True(Controller == failed);
        Assert.DoesNotContain("interstitial", Printed(() => Panel.Close(true)));
        Restarted(failed);

        FailAt(0);
        // With m_forcedAd at 25, the same Close does show an interstitial before reloading.
        Game.User.m_forcedAd = 25;
        failed = Controller;
        Assert.Contains("interstitial", Printed(() => Panel.Close(true)));
        Restarted(failed);
    }

    [Fact]
    public void TheStoreAnswersUnpaidAndOnlyAPaidPurchaseGivesVip()
    {
        Boot();
        Assert.Equal("$0.99", IAPSystem.Price("noads"));
        // An unknown product prices as an empty string.
        Assert.Equal("", IAPSystem.Price("gold"));
        // Buying without a paying store fails and leaves VIP off.
        Assert.Contains("OnPurchaseFailed", Printed(() => IAPSystem.BuyProduct("noads")));
        Assert.False(Game.User.m_vip);
        Assert.Contains("Not supported on this platform", Printed(IAPSystem.RestorePurchases));
        // Restore goes on only on iPhone, and the platform is set back to LinuxPlayer for the
        // tests that follow.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Assert.Contains("RestorePurchases continuing", Printed(IAPSystem.RestorePurchases));
        Application.platform = RuntimePlatform.LinuxPlayer;

        var vip = new VipListener();
        NotificationSystem.Subscribe(vip);
        IAPSystem iap = Object.FindObjectOfType<IAPSystem>();
        // OnInitialized hands PaidStore to IAPSystem, so BuyProduct reaches ProcessPurchase
        // through InitiatePurchase. That purchase must set VIP and publish a VIPUpdateEvent, heard
        // exactly once even after Initialize.
        var store = new PaidStore(iap);
        iap.OnInitialized(store, store);
        IAPSystem.BuyProduct("noads");
        iap.Initialize();
        Assert.True(Game.User.m_vip);
        Assert.Equal(1, vip.Heard);
    }

    [Fact]
    public void ChoosingASkinHidesTheCollectionAndReskinsBothBalls()
    {
        Boot();
        Game.User.m_skinSelected = 5;
        // The event applies the already chosen m_skinSelected, 5, to both balls.
        NotificationSystem.Publish(new SelectSkinEvent());
        Assert.False(Controller.m_collectionUI.activeSelf);
        Assert.All(Controller.m_characters, c => Assert.Equal("skin_05", c.m_body.sprite.name));
    }

    [Fact]
    public void PauseTellsTheAdsAndResumeReconnectsAndInitializesTheStoreAgain()
    {
        Boot();
        // A pause is passed to the ads SDK, and a resume also reconnects Tenjin and initializes
        // the store again.
        Assert.Contains("onApplicationPause True", Printed(() => Engine.Pause(true)));
        string resumed = Printed(() => Engine.Pause(false));
        Assert.Contains("Tenjin: Connect", resumed);
        Assert.Contains("onApplicationPause False", resumed);
        Assert.Contains("OnInitialized: PASS", resumed);
    }

    [Fact]
    public void TheBackKeyEndsTheApp()
    {
        Boot();
        // Escape prints an exit call and sets Engine.Quit, which Boot clears for the next test.
        Assert.Contains(".exit(", Printed(() => Engine.Press(KeyCode.Escape)));
        Assert.True(Engine.Quit);
    }

    [Fact]
    public void TheBusCallsTheExactTypeNewestFirstAndSkipsDestroyedSubscribers()
    {
        var heard = new List<object>();
        var results = new List<object>();
        // HandlerResultProcessing receives each handler's return value. It is reset to an empty
        // delegate after publishing so later tests are not recorded.
        NotificationSystem.HandlerResultProcessing = (target, result) => results.Add(result);
        var first = new Listener { Heard = heard };
        var second = new Listener { Heard = heard };
        NotificationSystem.Subscribe(first);
        NotificationSystem.Subscribe(second);
        Listener dead = new GameObject("dead").AddComponent<Listener>();
        NotificationSystem.Subscribe(dead);
        // Destruction takes effect only at the end of the frame, so Step runs before publishing.
        Object.Destroy(dead.gameObject);
        Engine.Step();

        // Ping reaches second before first, newest subscription first. LoudPing, though derived
        // from Ping, reaches nobody because handlers match the exact type, which is why only two
        // results arrive.
        NotificationSystem.Publish(new Ping());
        NotificationSystem.Publish(new LoudPing());
        NotificationSystem.HandlerResultProcessing = delegate { };
        Assert.Equal(new object[] { second, first }, heard);
        Assert.Empty(dead.Heard);
        Assert.Equal(new object[] { "pong", "pong" }, results);
    }

    [Fact]
    public void EffectsVanishAfterTheirDelay()
    {
        Boot();
        GameObject fx = Object.Instantiate(Game.Data.m_lineNormal.GetComponent<Destroyable>().m_fx);
        // The effect must live past 0.9 s and be gone by 1.1 s.
        Engine.Run(0.9f);
        Assert.True(fx != null);
        Engine.Run(0.2f);
        Assert.True(fx == null);
    }

    [Fact]
    public void LinesMoveAgainstTheirAngleAndReverseLinesTurnBackThenVanish()
    {
        Boot();
        // Turned 90 degrees at speed 6, the line goes from y 14 to about 8 in 1 s with x
        // unchanged, moving opposite to its angle.
        GameObject line = Object.Instantiate(Game.Data.m_lineNormal, new Vector3(50f, 14f, 0f), Quaternion.Euler(0f, 0f, 90f));
        line.GetComponent<Move>().Init(6f);
        GameObject back = Object.Instantiate(Game.Data.m_lineNormal, new Vector3(64f, 0f, 0f), Quaternion.Euler(0f, 0f, 0f));
        // The second argument makes this line turn back: after 2 s it is again near x 64, and it
        // is destroyed within 8.1 s more while the plain line remains.
        back.GetComponent<Move>().Init(6f, 1f);
        Engine.Run(1f);
        Assert.InRange(line.transform.position.y, 7.9f, 8.1f);
        Assert.InRange(line.transform.position.x, 49.9f, 50.1f);
        Engine.Run(1f);
        Assert.InRange(back.transform.position.x, 63.8f, 64.2f);
        Engine.Run(8.1f);
        Assert.True(back == null);
        Assert.True(line != null);
    }

    public class Ping
    {
    }

    public class LoudPing : Ping
    {
    }

    public class Listener : MonoBehaviour
    {
        public List<object> Heard = new List<object>();

        /// <summary>
        /// The returned string is what HandlerResultProcessing records.
        /// </summary>
        public string HandleEvent(Ping p_event)
        {
            Heard.Add(this);
            return "pong";
        }
    }

    public class VipListener
    {
        public int Heard;

        public void HandleEvent(VIPUpdateEvent p_event)
        {
            Heard++;
        }
    }

    class PaidStore : IStoreController, IExtensionProvider
    {
        readonly IStoreListener _listener;

        public PaidStore(IStoreListener listener)
        {
            _listener = listener;
        }

        /// <summary>
        /// Only noads is offered, as a non-consumable.
        /// </summary>
        public ProductCollection products { get; } = new ProductCollection(new[] { new Product("noads", ProductType.NonConsumable) });

        public void InitiatePurchase(Product product)
        {
            // Any purchase completes at once by going straight to the listener, which counts as
            // paid.
            _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            // No extensions are provided; for a reference type this returns null.
            return default(T);
        }
    }
}
