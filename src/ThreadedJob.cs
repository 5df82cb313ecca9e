using System.Threading;

/// <summary>
/// Runs ThreadFunction on its own thread; isDone is set once it returns.
/// </summary>
public abstract class ThreadedJob
{
    public Thread m_Thread;
    public volatile bool isDone;

    public virtual void Start()
    {
        isDone = false;
        m_Thread = new Thread(Run);
        m_Thread.Start();
    }

    protected abstract void ThreadFunction();

    void Run()
    {
        ThreadFunction();
        isDone = true;
    }
}
