/*
 * Shows ironSource interstitials and rewarded videos and turns the SDK's close events into
 * SkippableAdCompleteEvent or VideoAdCompleteEvent on NotificationSystem. Events reach the object
 * only while it is enabled, through the handlers hooked in OnEnable. For a rewarded video,
 * DisplayAdVideo stores the sender and clears the reward flag, the rewarded event sets the flag,
 * and the closed event publishes both.
 */
using Bloop;
using UnityEngine;

public class SkippableAdCompleteEvent
{
}

public class VideoAdCompleteEvent
{
    public bool m_complete;
    public Object m_sender;

    public VideoAdCompleteEvent(bool p_complete, Object p_sender)
    {
        m_complete = p_complete;
        m_sender = p_sender;
    }
}

/// <summary>
/// Skippable (forced) and rewarded videos over the ads SDK. Kept across scenes.
/// </summary>
public class AdSystem : Singleton<AdSystem>
{
    private Object _sender;
    private bool _rewarded;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        IronSourceEvents.onInterstitialAdClosedEvent += OnSkippableVideoClosed;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += OnVideoRewarded;
        IronSourceEvents.onRewardedVideoAdClosedEvent += OnVideoClosed;
    }

    void OnDisable()
    {
        IronSourceEvents.onInterstitialAdClosedEvent -= OnSkippableVideoClosed;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnVideoRewarded;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= OnVideoClosed;
    }

    public static bool IsReadySkippableVideo()
    {
        return IronSource.Agent.isInterstitialReady();
    }

    public static void DisplayAdSkippableVideo()
    {
        // Showing a forced ad resets both forced-ad counters in Game.User.
        Game.User.m_forcedAd = 0;
        Game.User.m_forcedAdGameCount = 0;
        Instance._sender = null;
        IronSource.Agent.showInterstitial();
    }

    public static bool IsReadyAdVideo()
    {
        return IronSource.Agent.isRewardedVideoAvailable();
    }

    public static void DisplayAdVideo(Object p_sender)
    {
        Instance._sender = p_sender;
        // Cleared for each video, so a close without a reward event reports m_complete false and a
        // reward from an earlier video cannot carry over.
        Instance._rewarded = false;
        IronSource.Agent.showRewardedVideo();
    }

    private void OnSkippableVideoClosed()
    {
        NotificationSystem.Publish(new SkippableAdCompleteEvent());
    }

    private void OnVideoRewarded()
    {
        _rewarded = true;
    }

    private void OnVideoClosed()
    {
        NotificationSystem.Publish(new VideoAdCompleteEvent(_rewarded, _sender));
    }
}
