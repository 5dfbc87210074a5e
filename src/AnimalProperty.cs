/// <summary>
/// Animal property kinds; Normal is 0, the default of any unset field.
/// </summary>
public enum AnimalProperty
{
    Normal,
    BOMB,
    POISON,
    CHERRY,
    MoreDamage,
}
