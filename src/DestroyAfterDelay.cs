using UnityEngine;

public class DestroyAfterDelay : MonoBehaviour {
    public float m_delay;
    float _time;
	
	// Update is called once per frame
	void Update ()
    {
        _time += Time.deltaTime;

        if (_time >= m_delay)
        {
            Destroy(gameObject);
        }
	}
}
