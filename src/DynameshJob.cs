/// <summary>
/// A job that Sculpter keeps a field of and never starts.
/// </summary>
public class DynameshJob : ThreadedJob
{
    protected override void ThreadFunction()
    {
    }
}
