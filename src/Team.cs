/// <summary>
/// Side of a character; characters only hurt and target the other side.
/// </summary>
public enum Team
{
    Player,
    Enemy
}
