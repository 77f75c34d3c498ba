/// <summary>
/// A value in a box, so listeners can change it in place.
/// </summary>
public class RefWrap<T>
{
    public T Value;
}
