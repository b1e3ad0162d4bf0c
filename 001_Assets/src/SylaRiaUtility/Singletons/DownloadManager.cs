/// <summary>
/// Holds one shared instance, created when the class is first used, and has no other members.
/// </summary>
public class DownloadManager
{
    public static DownloadManager instance = new DownloadManager();
}
