/**
 * 图像追踪目标接口
 */
public interface IMarker
{
    /// <summary>
    /// Program passes an image path here, such as "Markers/card.png".
    /// </summary>
    void SetPath(string path);
    string GetPath();
    void SetActive(bool value);
    bool GetActive();
}
