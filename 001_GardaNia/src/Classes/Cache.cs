namespace GardaNia.Classes
{
    /// <summary>
    /// Process-wide static lists shared by all windows; unset until the main window loads
    /// successfully.
    /// </summary>
    internal class Cache
    {
        public readonly static string CacheDirectory;
        public static List<Waregroup> Waregroups { get; set; }
        public static List<Article> Articles { get; set; }
    }
}
