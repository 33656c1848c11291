/// <summary>
/// Java's Runnable, named by the Android-era pages.
/// </summary>
public interface Runnable
{
    void run();
}
