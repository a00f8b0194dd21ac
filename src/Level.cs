/*
 * Holds the serialized data that shapes levels: the colors for each level, the shape, offset and
 * timing of each line in a pattern, and the GameData asset that lists prefabs, skins, level colors
 * and patterns.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Level
{
    public int m_levelThreshold;
    public Color m_color1;
    public Color m_color2;
    public Color m_colorIndestructible;
}

public enum LaserShape
{
    Normal,
    Hole,
    Tiny
}

[System.Serializable]
public class PatternElement
{
    public LaserShape m_laserShape;
    [Range(0f, 360f)]
    public float m_offset;
    /// <summary>
    /// The Range attribute makes this int a 0 to 1 slider in the inspector; type 2 is assigned only
    /// at spawn time, for holes.
    /// </summary>
    [Range(0f, 1f)]
    public int m_type;
    public float m_distanceOffset;
    public float m_speedModifier;
    public float m_reverse;
}

[System.Serializable]
public class Pattern
{
    /// <summary>
    /// The result is the farthest distance divided by the slowest speed factor, starting from 14
    /// and 1, so an element with distanceOffset 6 and speedModifier 0.5 gives 20 / 0.5 = 40. A
    /// factor of 0 is skipped and one above 1 does not raise speed past 1, and an empty list gives
    /// 14.
    /// </summary>
    public float Duration
    {
        get
        {
            float duration = 14f;
            float speed = 1f;

            for (int i = 0; i < m_elements.Count; i++)
            {
                PatternElement e = m_elements[i];

                duration = System.Math.Max(duration, 14f + e.m_distanceOffset);
                if (e.m_speedModifier > 0f)
                {
                    speed = Mathf.Min(speed, e.m_speedModifier);
                }
            }

            return duration / speed;
        }
    }

    public List<PatternElement> m_elements;
}

[CreateAssetMenu]
public class GameData : ScriptableObject
{
    public GameObject m_lineNormal;
    public GameObject m_lineHole;
    public GameObject m_lineTiny;
    public UnityEngine.U2D.SpriteAtlas m_skinAtlas;
    public List<SkinSetting> m_skins;
    public List<Level> m_level;
    public List<Pattern> m_patterns;
}
