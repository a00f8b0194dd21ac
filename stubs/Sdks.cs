// Stand-ins for the SDKs and native plugins that the game calls: Facebook, GameAnalytics and Tenjin
// (they print what they are told), the ironSource ads SDK (every ad is loaded, showing one ends at
// once and a rewarded video is watched to the end), the iOS dialog plugin (prints the question and
// reads the answer from standard input), the haptic plugin's feedback types, and the store
// namespace "Stores" that Game.cs names.
using System;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void Init()
        {
            Console.WriteLine("Facebook: Init");
        }
    }
}

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }

    public static class GameAnalytics
    {
        public static void Initialize()
        {
            Console.WriteLine("GameAnalytics: Initialize");
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score = 0)
        {
            Console.WriteLine("GameAnalytics: " + progressionStatus + " " + progression01 + (progressionStatus == GAProgressionStatus.Start ? "" : " " + score));
        }
    }
}

namespace Stores
{
    /// <summary>Nothing of this namespace is called; this type only makes it exist.</summary>
    class Empty
    {
    }
}

public class BaseTenjin
{
    readonly string _apiKey;

    public BaseTenjin(string apiKey)
    {
        _apiKey = apiKey;
    }

    public void Connect()
    {
        Console.WriteLine("Tenjin: Connect " + _apiKey);
    }
}

public static class Tenjin
{
    public static BaseTenjin getInstance(string apiKey)
    {
        return new BaseTenjin(apiKey);
    }
}

public class IronSource
{
    public static readonly IronSource Agent = new IronSource();

    public void onApplicationPause(bool isPaused)
    {
        Console.WriteLine("IronSource: onApplicationPause " + isPaused);
    }

    public bool isInterstitialReady()
    {
        return true;
    }

    public void showInterstitial()
    {
        Console.WriteLine("IronSource: interstitial shown");
        IronSourceEvents.onInterstitialAdClosedEvent?.Invoke();
    }

    public bool isRewardedVideoAvailable()
    {
        return true;
    }

    public void showRewardedVideo()
    {
        Console.WriteLine("IronSource: rewarded video shown");
        IronSourceEvents.onRewardedVideoAdRewardedEvent?.Invoke();
        IronSourceEvents.onRewardedVideoAdClosedEvent?.Invoke();
    }
}

public static class IronSourceEvents
{
    public static Action onInterstitialAdClosedEvent;
    public static Action onRewardedVideoAdRewardedEvent;
    public static Action onRewardedVideoAdClosedEvent;
}

public enum MessageState
{
    YES,
    NO
}

public static class IOSDialog
{
    public static event Action<MessageState> onDialogPopupComplete;

    /// <summary>Prints the dialog; a line "y" or "yes" on standard input answers YES, anything else NO.</summary>
    public static void Create(string title, string message, string yes, string no)
    {
        Console.WriteLine("Dialog: " + title + " / " + message + " [" + yes + "/" + no + "]");
        string answer = Console.ReadLine()?.Trim().ToLowerInvariant();
        onDialogPopupComplete?.Invoke(answer == "y" || answer == "yes" ? MessageState.YES : MessageState.NO);
    }
}

public enum UIFeedbackType
{
    ImpactLight,
    ImpactHeavy
}
