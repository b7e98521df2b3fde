/*
 * Declares the seam between the tracking code and each platform: calls into the native recognition
 * engine, plus platform services for video playback, video capture and AppKey checks.
 * PrineVikDefaultHelper implements it by forwarding every recognition call to the native plugin
 * and leaving the platform services as empty virtual methods, which VoidARiOSHelper inherits
 * unchanged. Results come back through ref parameters and caller-allocated arrays rather than
 * through return values.
 */
using System;
using UnityEngine;

/**
 * 平台辅助类接口
 * 说明: 图像追踪在PrineVik.cs类中实现
 **/
public interface IPrineVikHelper
{
    void Init(int markerType, bool extensionTracking, int trackMax);
    void SetShapeMatchLevel(int level);
    void GetFOV(int screenWidth, int screenHeight, ref float fov, ref float fovX, ref float fovY);
    bool OpenCamera(int cameraIndex, int width, int height, int format);
    void CloseCamera();
    void StartCapture();
    void StopCapture();
    bool HasNetworkConnection();
    void UnloadResource();
    void Match();
    void Reset();
    int GetTrackingStatus();
    void AddShapeImageTarget(ref int success, byte[] name, int tracking);
    void InitBGTexture(ref int tex1, ref int tex2, ref int width, ref int height);
    void GetMatchResult(IntPtr pixels, ref int width, ref int height, ref int camMatIdx, double[] matrix, byte[] names, ref int isMatched, int[] matrixIndex);
    void GetNewCloudTarget(ref int cloudTargetEnable, byte[] url, byte[] name, byte[] metadata);
    void SetUser(string accessKey, string secretKey, int useCloud);
    void EnabledExtensionTracking(bool use);
    void AddImageTarget(string url, byte[] data, int width, int height);
    void AddImageBinaryTarget(string url, byte[] data, int size);
    void FinishAddImageTargets();
    void saveImageTargetDescriptor(string path);
    void RemoveImageTarget(string name);
    void StartMarkerlessTracking(ref int errorCode);
    void ResetMarkerless(ref int errorCode);
    void StartProfile();
    void StopProfile();
    void SetAPPKey(string appkey, ref int result);
    void GetCameraImage(byte[] pixel, ref int width, ref int height, ref int stride, ref int pixelFormat);
    void SaveScreenshot(string path);

    /// <summary>
    /// VoidVideoPlayerBase calls VideoPlayInit and then SetVideoPlayURL once in Start, polls
    /// GetVideoPlayStatus every frame, and calls UpdateVideoTexture each frame once that status has
    /// been above zero.
    /// </summary>
    void SetVideoPlayURL(string url);
    void VideoPlay();
    void VideoPause();
    void VideoPlayerExit();
    Texture2D VideoPlayInit();
    int GetVideoWidth();
    int GetVideoHeight();
    bool UpdateVideoTexture(int nativeTextureID);
    int GetVideoPlayStatus();

    /// <summary>
    /// The default helper implements these capture members as empty methods.
    /// </summary>
    void VideoCaptureInit();
    void StartVideoCapturing(MediaPath path, string videoFileName, int frameWidth, int frameHeight, int frameRate, int textureId);
    void StopVideoCapturing();
    void VideoCaptureFrame(int textureID);
}
