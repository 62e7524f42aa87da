/// <summary>
/// Mutable holder that lets coroutines return results, since iterators cannot have out parameters.
/// </summary>
public class SimpleContainer<T>
{
    public T Value;
}
