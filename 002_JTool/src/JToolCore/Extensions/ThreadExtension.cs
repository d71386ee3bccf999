/*
 * Gives a thread a display name: its managed id when unnamed, "Worker <id>" for the two
 * thread-pool worker names, otherwise its own name.
 */
namespace System.Threading;

public static class ThreadExtension
{
    public static string GetName(this Thread t)
    {
        if (string.IsNullOrEmpty(t.Name))
        {
            return t.ManagedThreadId.ToString();
        }
        if (t.Name == ".NET ThreadPool Worker" || t.Name == ".NET TP Worker")
        {
            return $"Worker {t.ManagedThreadId}";
        }
        return t.Name;
    }
}
