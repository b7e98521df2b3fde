/**
 * 追踪状态监听接口
 */
public interface ITricking
{
    void SetActive(bool value);
    bool GetActive();
    /// <summary>
    /// The state code is a plain int; its values are not named here.
    /// </summary>
    void UpdateTracking(int stateCode);
    int GetTrackingState();
}
