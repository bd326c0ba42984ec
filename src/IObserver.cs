/// <summary>
/// Anything that takes a single string message through Notify.
/// </summary>
public interface IObserver
{
    void Notify(string message);
}
