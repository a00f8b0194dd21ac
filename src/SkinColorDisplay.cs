using UnityEngine;

/// <summary>
/// Colours the sprites of its object and children with the level's colour for a type.
/// </summary>
public class SkinColorDisplay : MonoBehaviour
{
    public void SetType(int p_type)
    {
        Color color = GameController.SkinColor(p_type);
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();

        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].color = color;
        }
    }
}
