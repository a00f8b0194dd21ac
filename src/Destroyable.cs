/*
 * Marks an object that can be blown apart with an effect colored by its type, either on a direct
 * call or when a level ends through EndLevelEvent. Each destruction publishes
 * DestroyableCountUpdateEvent so GameController can track how many remain.
 */
using UnityEngine;

public class DestroyableCountUpdateEvent
{
}

public class Destroyable : MonoBehaviour
{
    public GameObject m_fx;
    public int m_type;

    public void Start()
    {
        NotificationSystem.Subscribe(this);
    }

    /// <summary>
    /// Ending a level clears every remaining line through this handler.
    /// </summary>
    public void HandleEvent(EndLevelEvent p_event)
    {
        TriggerDestroy();
    }

    public void SetType(int p_type)
    {
        m_type = p_type;
    }

    public void TriggerDestroy()
    {
        GameObject fx = Instantiate(m_fx, transform.position, transform.rotation);
        SkinColorDisplay display = fx.GetComponent<SkinColorDisplay>();
        display.SetType(m_type);

        Destroy(gameObject);
    }

    /// <summary>
    /// Unity calls this on any destruction of the object, not only through TriggerDestroy, and each
    /// call lowers the controller's count once.
    /// </summary>
    public void OnDestroy()
    {
        NotificationSystem.Publish(new DestroyableCountUpdateEvent());
    }
}
