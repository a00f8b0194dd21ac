/*
 * Stores an integer type for an obstacle, set through SetType and read through Type.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    private int _type;

    public int Type
    {
        get { return _type; }
    }

    public void SetType(int p_type)
    {
        _type = p_type;
    }
}
