/// <summary>
/// Damage elements. Images are ordered Fire, Water, Holy, Unholy, so (int)type - 1 indexes them;
/// Count means "none" and stays last. Holy is Earth in the players' text.
/// </summary>
public enum DamageType
{
    Physical = 0,
    Fire = 1,
    Water = 2,
    Holy = 3,
    Unholy = 4,
    Count
}
