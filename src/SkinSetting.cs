/// <summary>
/// Published when the player picks a skin; the choice is in Game.User.m_skinSelected.
/// </summary>
public class SelectSkinEvent
{
}

[System.Serializable]
public class SkinSetting
{
    public int m_id;
}
