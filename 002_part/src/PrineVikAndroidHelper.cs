/*
 * Serves as the Android platform helper: each override of the player, recording and AppKey calls
 * passes straight to the PrineVik-Plugin native library through P/Invoke. The constructor
 * registers a PrineVikCallBack with the Java engine. The helper keeps three pieces of state. The
 * last video URL lets GetVideoPlayURL answer without a native call. A lazily made shared texture
 * is returned by VideoPlayInit. The DCIM directory that VideoCaptureInit reads from Java is used
 * as the default recording location.
 */
using System.Runtime.InteropServices;
using UnityEngine;

/**
 * VoidAR辅助类(Android)
 * 说明: 图像追踪在VoidAR.cs类中实现
 **/
public class PrineVikAndroidHelper : PrineVikDefaultHelper
{
    public PrineVikAndroidHelper()
    {
        // Native messages come back through the Java engine to PrineVikBase.NativeMessage.
        using (AndroidJavaClass engine = new AndroidJavaClass("cn.prinevik.engine.PrineVikEngine"))
        {
            engine.CallStatic("setCallBack", new PrineVikCallBack());
        }
    }

    [DllImport("PrineVik-Plugin")]
    private static extern void _videoSetVideoURL(string path);

    [DllImport("PrineVik-Plugin")]
    private static extern void _videoPlay();
    [DllImport("PrineVik-Plugin")]
    private static extern void _videoPause();
    [DllImport("PrineVik-Plugin")]
    private static extern void _videoOnExit();
    [DllImport("PrineVik-Plugin")]
    private static extern void _vedioSeekTo(float pos);

    [DllImport("PrineVik-Plugin")]
    private static extern int _videoGetVideoHeight();
    [DllImport("PrineVik-Plugin")]
    private static extern int _videoGetVideoWidth();
    [DllImport("PrineVik-Plugin")]
    private static extern bool _videoUpdateVideoTexture(int nativeTextureID);
    [DllImport("PrineVik-Plugin")]
    private static extern int _videoGetStatus();

    [DllImport("PrineVik-Plugin")]
    private static extern void _initCapturing(int width, int height, int rate, int textureId);
    [DllImport("PrineVik-Plugin")]
    private static extern void _startCapturing(string name);
    [DllImport("PrineVik-Plugin")]
    private static extern void _captureFrame(int textureID);
    [DllImport("PrineVik-Plugin")]
    private static extern void _stopCapturing();

    [DllImport("PrineVik-Plugin")]
    private static extern void _getDirectoryDCIM(byte[] path, ref int len);

    [DllImport("PrineVik-Plugin")]
    private static extern void _startMarkerlessTracking(ref int errorCode);

    [DllImport("PrineVik-Plugin")]
    private static extern void _resetMarkerless(ref int errorCode);

    [DllImport("PrineVik-Plugin")]
    private static extern void _setAPPKey(string appkey, ref int result);

    private string lastVideoPlayURL;
    private string videoFileSavePath = "";
    private Texture2D videoPlayShareTexture;

    #region 播放器接口

    /**
	 * 设置视频播放路径
	 * @see IPrineVikHelper
	 * @param url 视频文件的路径或者远程的URL
	 */
    public override void SetVideoPlayURL(string url)
    {
        // Cached before the native call so that GetVideoPlayURL reports it; VideoPlayerExit resets
        // it to null.
        lastVideoPlayURL = url;
        _videoSetVideoURL(url);
    }

    public override void VideoPlay()
    {
        _videoPlay();
    }

    public override void VideoPause()
    {
        _videoPause();
    }

    public override void VideoPlayerExit()
    {
        _videoOnExit();
        lastVideoPlayURL = null;
    }

    public override void VideoPlaySeekTo(float position)
    {
        _vedioSeekTo(position);
    }

    public override Texture2D VideoPlayInit()
    {
        if (videoPlayShareTexture == null)
        {
            //创建一个空的Texture2D, 不分配内存, 之后SetVideoPlayTexture的时候分配内存避免后面一直需要分类贴图内存提高效率
            videoPlayShareTexture = new Texture2D(0, 0, TextureFormat.RGBA32, false);
            videoPlayShareTexture.filterMode = FilterMode.Bilinear;
            videoPlayShareTexture.wrapMode = TextureWrapMode.Clamp;
        }
        return videoPlayShareTexture;
    }

    public override int GetVideoHeight()
    {
        return _videoGetVideoHeight();
    }

    public override int GetVideoWidth()
    {
        return _videoGetVideoWidth();
    }

    public override bool UpdateVideoTexture(int nativeTextureID)
    {
        return _videoUpdateVideoTexture(nativeTextureID);
    }

    public override int GetVideoPlayStatus()
    {
        return _videoGetStatus();
    }

    public override string GetVideoPlayURL()
    {
        return lastVideoPlayURL;
    }

    #endregion

    #region 录像接口

    public override void VideoCaptureInit()
    {
        using (AndroidJavaObject javaObject = new AndroidJavaObject("cn.prinevik.engine.VideoCapture"))
        {
            // Filled only here; until this runs, the path stays "" and a default-path recording
            // uses the bare file name.
            videoFileSavePath = javaObject.CallStatic<string>("getDirectoryDCIM");
        }
    }

    public override void StartVideoCapturing(MediaPath path, string videoFileName, int frameWidth, int frameHeight, int frameRate, int textureId)
    {
        // The native recorder is set up with the frame size, rate and texture before the file name
        // starts it.
        _initCapturing(frameWidth, frameHeight, frameRate, textureId);
        string fullFileName = string.Empty;
        switch (path)
        {
            case MediaPath.persistentDataPath:
                fullFileName = Application.persistentDataPath + "/" + videoFileName;
                break;
            case MediaPath.temporaryCachePath:
                fullFileName = Application.temporaryCachePath + "/" + videoFileName;
                break;
            default:
                //调用VideoCapture类的保存DCIM目录
                fullFileName = videoFileSavePath + videoFileName;
                break;
        }
        Debug.Log("VideoCapturing fullFileName = " + fullFileName);

        _startCapturing(fullFileName);
    }

    public override void StopVideoCapturing()
    {
        _stopCapturing();
    }

    public override void VideoCaptureFrame(int textureID)
    {
        _captureFrame(textureID);
    }

    #endregion

    #region 无标识识别接口

    /// <summary>
    /// Not an override; the native side writes its result into errorCode.
    /// </summary>
    public void StartMarkerlessTracking(ref int errorCode)
    {
        _startMarkerlessTracking(ref errorCode);
    }

    public void ResetMarkerless(ref int errorcode)
    {
        _resetMarkerless(ref errorcode);
    }
    #endregion

    #region AppKey校验接口
    public override void SetAPPKey(string appkey, ref int result)
    {
        // The native side reports the check's result through result.
        _setAPPKey(appkey, ref result);
    }
    #endregion
}
