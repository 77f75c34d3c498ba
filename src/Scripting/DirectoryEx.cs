using System.IO;

public static class DirectoryEx
{
    /// <summary>
    /// toPath relative to the folder fromPath, with '/' separators.
    /// </summary>
    public static string MakeRelativePath(string fromPath, string toPath)
    {
        return Path.GetRelativePath(fromPath, toPath).Replace('\\', '/');
    }
}
