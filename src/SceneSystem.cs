/*
 * Drives a fade value between 0 and 1 in Update. While a callback is stored, the value rises by
 * deltaTime/m_fadeDuration each frame, about 30 frames at 60 fps and 0.5 s. At 1 the callback runs
 * once, and the value then falls back to 0.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Fades the screen out, calls back once it is dark, then fades back in. Kept across scenes.
/// </summary>
public class SceneSystem : Singleton<SceneSystem>
{
    public float m_fadeDuration = 0.5f;

    private UnityAction _onDark;
    private float _fade;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public static void StartFadeInOut(UnityAction p_onDark)
    {
        Instance._onDark = p_onDark;
    }

    public static void Load(string p_scene)
    {
        StartFadeInOut(delegate ()
        {
            SceneManager.LoadScene(p_scene);
        });
    }

    void Update()
    {
        if (_onDark != null)
        {
            _fade += Time.deltaTime / m_fadeDuration;
            if (_fade >= 1f)
            {
                // Cleared before the call, so a callback that starts another fade keeps that fade.
                UnityAction onDark = _onDark;
                _onDark = null;
                onDark();
            }
        }
        else if (_fade > 0f)
        {
            _fade -= Time.deltaTime / m_fadeDuration;
        }
    }
}
