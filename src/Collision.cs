/*
 * Controls one colored player piece that reacts when an obstacle enters its trigger. A matching
 * type destroys the obstacle and publishes DestroyLineEvent. A different type publishes KillEvent
 * and destroys the piece, unless the game is already over. Every piece subscribes to KillEvent, so
 * when one dies the others follow a quarter second later. SetSkinSetting loads the skin sprite and
 * tints the particles, body and glow with the current level's color for m_type.
 */
using System;
using UnityEngine;
using UnityEngine.U2D;

public class KillEvent
{
}

public class DestroyLineEvent
{
    public int m_type;

    public DestroyLineEvent(int p_type)
    {
        m_type = p_type;
    }
}

public class Collision : MonoBehaviour
{
    public SpriteRenderer m_body;
    public SpriteRenderer m_glow;
    public GameObject m_fxCollision;
    public GameObject m_fxDeath;
    public Animator m_animator;
    public ParticleSystem m_particle;

    SkinSetting _skinSetting;
    Sprite _spriteBody;
    int _id;
    float _blink;

    public int m_type;

    public void Awake()
    {
        NotificationSystem.Subscribe(this);
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        Obstacle obj = collision.GetComponent<Obstacle>();
        
        // The entered collider must carry an Obstacle, because its Type is read without a null
        // check; a matching type counts as a hit on the obstacle.
        if (m_type == obj.Type)
        {
            DestroyObstacle(collision);
        }
        else
        {
            // Once the game is over, a mismatch no longer kills the piece; it only clears the
            // obstacle.
            if (GameController.IsGameOver)
            {
                DestroyObstacle(collision);
            }
            else
            {
                NotificationSystem.Publish(new KillEvent());
                Destroy();
            }
        }
    }

    private void DestroyObstacle(Collider2D collision)
    {
        GameObject fx = Instantiate(m_fxCollision, transform.position, transform.rotation);
        fx.GetComponent<SkinColorDisplay>().SetType(m_type);
        m_animator.CrossFade("Collide", 0, 1);

        NotificationSystem.Publish(new DestroyLineEvent(m_type));

        // The Destroyable may sit on the collider itself or on one of its parent objects.
        Destroyable destroyable = collision.GetComponent<Destroyable>();
        
        if (destroyable == null)
        {
            destroyable = collision.GetComponentInParent<Destroyable>();
        }

        destroyable.TriggerDestroy();

        AudioSystem.PlaySFX("LaserHit");
        AudioSystem.Vibrate(false);
    }

    public void SetSkinSetting(int p_id)
    {
        _id = p_id;
        // The id is padded to two digits, so id 3 looks up skin_03 and id 12 looks up skin_12.
        _spriteBody = Bloop.Game.Data.m_skinAtlas.GetSprite(string.Format("skin_{0:00}", _id));

        if (m_particle != null)
        {
            ParticleSystem.ColorOverLifetimeModule col = m_particle.colorOverLifetime;
            col.enabled = true;

            //Fill a gradient with the initial color
            Gradient grad = new Gradient();

            // Color goes from white at birth to the type color at mid-life; alpha stays at 1 until
            // mid-life and then fades to 0 at the end.
            grad.SetKeys(new[] {
                new GradientColorKey(Color.white, 0f),
                new GradientColorKey(GameController.SkinColor(m_type), 0.5f) },
                new[] {
                new GradientAlphaKey(1.0f, 0.5f),
                new GradientAlphaKey(0.0f, 1f) });

            col.color = grad;
        }

        UpdateDisplay();
    }

    public void UpdateDisplay()
    {
        m_body.sprite = _spriteBody;
        m_body.color = GameController.SkinColor(m_type);
        m_glow.color = m_body.color;
    }

    public void HandleEvent(KillEvent p_event)
    {
            // Delayed with Invoke so the surviving pieces break apart 0.25 seconds after the kill.
            Invoke("Destroy", 0.25f);
    }

    public void Destroy()
    {
        GameObject fx = Instantiate(m_fxDeath, transform.position, transform.rotation);
        fx.GetComponent<SkinColorDisplay>().SetType(m_type);

        Destroy(gameObject);

        AudioSystem.PlaySFX("LaserHit");
        // Vibrate gets true here, whereas an obstacle hit passes false.
        AudioSystem.Vibrate(true);
    }
}
