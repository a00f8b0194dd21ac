/*
 * Moves an object in a straight line opposite to its facing. An optional turn-back time reverses
 * it and destroys it after 10 seconds.
 */
using UnityEngine;

public class Move : MonoBehaviour
{
    public float m_speed;

    private Transform _transform;
    private Vector3 _direction;
    private float _reverse;
    private float _time;

    /// <summary>
    /// Needs Awake to have cached _transform, so call it after the component is awake.
    /// </summary>
    public void Init(float p_speed, float p_reverse = 0.0f)
    {
        _reverse = p_reverse;
        m_speed = p_speed;

        var _rotation = _transform.eulerAngles.z;
        // Points against the Z rotation: 0 degrees gives (-1, 0, 0) and 90 degrees gives (0, -1,
        // 0).
        _direction = new Vector3 (-Mathf.Cos(_rotation * Mathf.Deg2Rad), -Mathf.Sin(_rotation * Mathf.Deg2Rad), 0.0f);
    }

    void Awake()
    {
        _transform = transform;
    }

    void Update()
    {
        int _sign = 1;
        // With no reverse time the object moves forever and is never destroyed here.
        if(_reverse > 0)
        {
            _time += Time.deltaTime;
            if (_time > _reverse)
            {
                _sign = -1;
            }
            // With a reverse time of 3, the object moves out for 3 seconds, moves back until 10
            // seconds, and is then destroyed.
            if (_time > 10.0f)
            {
                Destroy(gameObject);
            }
        }


        _transform.position += _direction * m_speed * Time.deltaTime * _sign;
    }
}
