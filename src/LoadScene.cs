/*
 * Loads a named scene behind a SceneSystem fade, either when Load is called or automatically after
 * m_autoLoad seconds when that is positive.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScene : MonoBehaviour
{
    public string m_sceneName;
    public float m_autoLoad;

    public void Start()
    {
        if (m_autoLoad > 0.0f)
        {
            this.Invoke("Load", m_autoLoad);
        }
    }

    public void Load()
    {
        SceneSystem.StartFadeInOut(delegate ()
        {
            // The scene switch runs inside the fade callback, so it waits for SceneSystem to
            // invoke it.
            SceneManager.LoadScene(m_sceneName);
        });
    }
}
