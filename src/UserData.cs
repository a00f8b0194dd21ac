/*
 * Player progress is kept as public fields, and Path names the user.save file in the persistent
 * data folder. EndLevel reports the current level to GameAnalytics as completed or failed, raises
 * the level only on success, then saves through Game.SaveUser.
 */
using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;

/// <summary>
/// The player's progress, saved encrypted by Game.SaveUser.
/// </summary>
[System.Serializable]
public class UserData
{
    public static string Path
    {
        get { return System.IO.Path.Combine(Application.persistentDataPath, "user.save"); }
    }

    public int m_level = 1;
    public float m_coefDifficulty = 1f;
    public List<int> m_skins = new List<int> { 1 };
    public int m_skinSelected = 1;
    public bool m_vip;
    public float m_continue;
    public int m_forcedAd;
    public int m_forcedAdGameCount;
    public bool m_like;
    public int m_askLike;

    public void EndLevel(bool p_success, int p_percent)
    {
        GameAnalytics.NewProgressionEvent(p_success ? GAProgressionStatus.Complete : GAProgressionStatus.Fail, "Level " + m_level, p_percent);

        if (p_success)
        {
            m_level++;
        }

        Bloop.Game.SaveUser();
    }
}
