using System;
using System.IO;

/// <summary>
/// 文件路径
/// </summary>
public static class FileUtil
{
    public static string streamingAssetPath
    {
        get { return "file://" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets") + "/"; }
    }
}
