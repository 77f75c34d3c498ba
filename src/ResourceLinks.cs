/// <summary>
/// Resources paths of assets named by pattern.
/// </summary>
public static class ResourceLinks
{
    public static class Sprites
    {
        public static class Profiles
        {
            public static class Players
            {
                public const string Folder = "Sprites/Profiles/Players/";

                /// <summary>
                /// GetFilePath("{0}", 2) returns "Sprites/Profiles/Players/2". format and args
                /// follow string.Format, so a missing argument throws a FormatException.
                /// </summary>
                public static string GetFilePath(string format, params object[] args)
                {
                    return Folder + string.Format(format, args);
                }
            }
        }
    }
}
