/**
 * 录像文件保存位置
 */
public enum MediaPath
{
    /// <summary>
    /// Given to StartVideoCapturing, which the default helper ignores entirely.
    /// </summary>
    DCIM,               // 相册目录
    persistentDataPath,
    temporaryCachePath
}
