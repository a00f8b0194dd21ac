/*
 * Plays sound effects loaded by name from Resources through one AudioSource made in Awake, and
 * maps vibration to a heavy or light haptic impact.
 */
using UnityEngine;

public class AudioSystem : Singleton<AudioSystem>
{
    private AudioSource _source;

    void Awake()
    {
        _source = gameObject.AddComponent<AudioSource>();
    }

    public static void PlaySFX(string p_name)
    {
        Instance._source.PlayOneShot(Resources.Load<AudioClip>(p_name));
    }

    public static void Vibrate(bool p_heavy)
    {
        HapticFeedback.Generate(p_heavy ? UIFeedbackType.ImpactHeavy : UIFeedbackType.ImpactLight);
    }
}
