/*
 * Serves as the editor and desktop implementation of IPrineVikHelper. Every recognition method
 * forwards its arguments unchanged to a same-named export of the native PrineVik-Plugin library,
 * and results come back through the same ref parameters and arrays, so the class keeps no state of
 * its own and all engine state lives in the plugin. The video player, video capture and AppKey
 * members are virtual methods that do nothing and give zero, null or false, so a platform helper
 * can override just those; VoidARiOSHelper overrides none.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/**
 * PrineVik辅助类(编辑器与桌面)
 * 说明: 图像追踪在PrineVik.cs类中实现; 播放器、录像与AppKey接口由平台辅助类提供
 **/
public class PrineVikDefaultHelper : IPrineVikHelper
{
    /// <summary>
    /// The library is loaded on the first call into any of these imports, not when the class is
    /// loaded, so a missing PrineVik-Plugin shows up as DllNotFoundException at that call.
    /// </summary>
    [DllImport("PrineVik-Plugin")]
    private static extern void _setDebugLog(IntPtr fp);
    [DllImport("PrineVik-Plugin")]
    private static extern void _initEngine(int markerType, bool extensionTracking, int trackMax);
    [DllImport("PrineVik-Plugin")]
    private static extern void _setShapeMatchLevel(int level);
    [DllImport("PrineVik-Plugin")]
    private static extern void _getFOV(int screenWidth, int screenHeight, ref float fov, ref float fovX, ref float fovY);

    [DllImport("PrineVik-Plugin")]
    private static extern bool _openCamera(int cameraIndex, int width, int height, int format);
    [DllImport("PrineVik-Plugin")]
    private static extern void _closeCamera();
    [DllImport("PrineVik-Plugin")]
    private static extern void _startCapture();
    [DllImport("PrineVik-Plugin")]
    private static extern void _stopCapture();
    [DllImport("PrineVik-Plugin")]
    private static extern bool _hasNetworkConnection();
    [DllImport("PrineVik-Plugin")]
    private static extern void _unloadResource();

    [DllImport("PrineVik-Plugin")]
    private static extern void _match();
    [DllImport("PrineVik-Plugin")]
    private static extern void _reset();
    [DllImport("PrineVik-Plugin")]
    private static extern int _getTrackingStatus();
    [DllImport("PrineVik-Plugin")]
    private static extern void _addShapeImageTarget(ref int success, byte[] name, int tracking);
    [DllImport("PrineVik-Plugin")]
    private static extern void _initBGTexture(ref int tex1, ref int tex2, ref int width, ref int height);
    [DllImport("PrineVik-Plugin")]
    private static extern void _getMatchResult(IntPtr pixels, ref int width, ref int height, ref int camMatIdx, double[] matrix, byte[] names, ref int isMatched, int[] matrixIndex);

    [DllImport("PrineVik-Plugin")]
    private static extern void _getNewCloudTarget(ref int cloudTargetEnable, byte[] url, byte[] name, byte[] metadata);
    /// <summary>
    /// Strings without a CharSet go as null-terminated narrow strings and are read-only on the
    /// native side.
    /// </summary>
    [DllImport("PrineVik-Plugin")]
    private static extern void _setUser(string accessKey, string secretKey, int useCloud);
    [DllImport("PrineVik-Plugin")]
    private static extern void _enabledExtensionTracking(bool use);

    [DllImport("PrineVik-Plugin")]
    private static extern void _addImageTarget(string url, byte[] data, int width, int height);
    [DllImport("PrineVik-Plugin")]
    private static extern void _addImageBinaryTarget(string url, byte[] data, int size);
    [DllImport("PrineVik-Plugin")]
    private static extern void _finishAddImageTargets();
    [DllImport("PrineVik-Plugin")]
    private static extern void _saveImageTargetDescriptor(string path);
    [DllImport("PrineVik-Plugin")]
    private static extern void _removeImageTarget(string name);

    [DllImport("PrineVik-Plugin")]
    private static extern void _startMarkerlessTracking(ref int errorCode);
    [DllImport("PrineVik-Plugin")]
    private static extern void _resetMarkerless(ref int errorCode);

    [DllImport("PrineVik-Plugin")]
    private static extern void _startProfile();
    [DllImport("PrineVik-Plugin")]
    private static extern void _stopProfile();
    [DllImport("PrineVik-Plugin")]
    private static extern void _getCameraImage(byte[] pixel, ref int width, ref int height, ref int stride, ref int pixelFormat);
    [DllImport("PrineVik-Plugin")]
    private static extern void _saveScreenshot(string path);

    /**
     * 插件日志输出到Unity控制台
     * @param fp 日志回调函数指针
     */
    public void SetDebugLog(IntPtr fp)
    {
        _setDebugLog(fp);
    }

    #region 识别接口

    public void Init(int markerType, bool extensionTracking, int trackMax)
    {
        _initEngine(markerType, extensionTracking, trackMax);
    }

    public void SetShapeMatchLevel(int level)
    {
        _setShapeMatchLevel(level);
    }

    public void GetFOV(int screenWidth, int screenHeight, ref float fov, ref float fovX, ref float fovY)
    {
        _getFOV(screenWidth, screenHeight, ref fov, ref fovX, ref fovY);
    }

    public bool OpenCamera(int cameraIndex, int width, int height, int format)
    {
        return _openCamera(cameraIndex, width, height, format);
    }

    public void CloseCamera()
    {
        _closeCamera();
    }

    public void StartCapture()
    {
        _startCapture();
    }

    public void StopCapture()
    {
        _stopCapture();
    }

    public bool HasNetworkConnection()
    {
        return _hasNetworkConnection();
    }

    public void UnloadResource()
    {
        _unloadResource();
    }

    public void Match()
    {
        _match();
    }

    public void Reset()
    {
        _reset();
    }

    public int GetTrackingStatus()
    {
        return _getTrackingStatus();
    }

    public void AddShapeImageTarget(ref int success, byte[] name, int tracking)
    {
        _addShapeImageTarget(ref success, name, tracking);
    }

    public void InitBGTexture(ref int tex1, ref int tex2, ref int width, ref int height)
    {
        _initBGTexture(ref tex1, ref tex2, ref width, ref height);
    }

    public void GetMatchResult(IntPtr pixels, ref int width, ref int height, ref int camMatIdx, double[] matrix, byte[] names, ref int isMatched, int[] matrixIndex)
    {
        _getMatchResult(pixels, ref width, ref height, ref camMatIdx, matrix, names, ref isMatched, matrixIndex);
    }

    public void GetNewCloudTarget(ref int cloudTargetEnable, byte[] url, byte[] name, byte[] metadata)
    {
        _getNewCloudTarget(ref cloudTargetEnable, url, name, metadata);
    }

    public void SetUser(string accessKey, string secretKey, int useCloud)
    {
        _setUser(accessKey, secretKey, useCloud);
    }

    public void EnabledExtensionTracking(bool use)
    {
        _enabledExtensionTracking(use);
    }

    public void AddImageTarget(string url, byte[] data, int width, int height)
    {
        _addImageTarget(url, data, width, height);
    }

    public void AddImageBinaryTarget(string url, byte[] data, int size)
    {
        _addImageBinaryTarget(url, data, size);
    }

    public void FinishAddImageTargets()
    {
        _finishAddImageTargets();
    }

    public void saveImageTargetDescriptor(string path)
    {
        _saveImageTargetDescriptor(path);
    }

    public void RemoveImageTarget(string name)
    {
        _removeImageTarget(name);
    }

    public void StartMarkerlessTracking(ref int errorCode)
    {
        _startMarkerlessTracking(ref errorCode);
    }

    public void ResetMarkerless(ref int errorCode)
    {
        _resetMarkerless(ref errorCode);
    }

    public void StartProfile()
    {
        _startProfile();
    }

    public void StopProfile()
    {
        _stopProfile();
    }

    public void GetCameraImage(byte[] pixel, ref int width, ref int height, ref int stride, ref int pixelFormat)
    {
        _getCameraImage(pixel, ref width, ref height, ref stride, ref pixelFormat);
    }

    public void SaveScreenshot(string path)
    {
        _saveScreenshot(path);
    }

    #endregion

    #region 平台接口: 桌面上没有播放器、录像与AppKey校验, 不做任何事

    /// <summary>
    /// Each member below is virtual so a platform helper can replace it; this one ignores the url.
    /// </summary>
    public virtual void SetVideoPlayURL(string url)
    {
    }

    public virtual void VideoPlay()
    {
    }

    public virtual void VideoPause()
    {
    }

    public virtual void VideoPlayerExit()
    {
    }

    /// <summary>
    /// VideoPlaySeekTo and GetVideoPlayURL are not in IPrineVikHelper, so callers holding only the
    /// interface cannot reach them.
    /// </summary>
    public virtual void VideoPlaySeekTo(float position)
    {
    }

    public virtual Texture2D VideoPlayInit()
    {
        // With GetVideoPlayStatus stuck at 0, VoidVideoPlayerBase never becomes prepared, so it
        // never sends READY and never touches this null texture.
        return null;
    }

    public virtual int GetVideoHeight()
    {
        return 0;
    }

    public virtual int GetVideoWidth()
    {
        return 0;
    }

    public virtual bool UpdateVideoTexture(int nativeTextureID)
    {
        return false;
    }

    public virtual int GetVideoPlayStatus()
    {
        return 0;
    }

    public virtual string GetVideoPlayURL()
    {
        return null;
    }

    public virtual void VideoCaptureInit()
    {
    }

    /// <summary>
    /// Takes the save location, file name, size, frame rate and texture and records nothing, so no
    /// video file is written.
    /// </summary>
    public virtual void StartVideoCapturing(MediaPath path, string videoFileName, int frameWidth, int frameHeight, int frameRate, int textureId)
    {
    }

    public virtual void StopVideoCapturing()
    {
    }

    public virtual void VideoCaptureFrame(int textureID)
    {
    }

    public virtual void SetAPPKey(string appkey, ref int result)
    {
        // result is written whatever appkey holds, so a caller always reads 0 here.
        result = 0;
    }

    #endregion
}
