/*
 * Records the camera's rendered frames to an MP4 through the platform helper. Start sets up a
 * screen-sized RenderTexture and its native pointer, a capture rectangle from the camera viewport
 * and the helper's capture state. It also forwards native command 310 as a SUCCESS event. REC
 * toggles recording. While recording, OnRenderImage copies each frame into the shared texture and
 * passes its id to the helper. OnGUI draws the button and the elapsed time.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

/**
 * 视频录制基类
 */
public class VideoRECBase : PrineVikEventBehaviour
{
    public bool enableGUI = true; //是否启用GUI
    [HideInInspector]
    public MediaPath savePath;
    public string MP4FileName = "PrineVik_";

    private bool isRecording = false;
    private RenderTexture shareTexture = null;
    private int shareTextureId;
    private IPrineVikHelper _helper;
    private TimeSpan startTime;
    private Rect captureRect;

    //PrineVikEngine默认输出尺寸 1280*720
    private int frameWidth = 1280;
    private int frameHeight = 720;
    private int frameRate = 30;

    void Start()
    {
        shareTexture = new RenderTexture(Screen.width, Screen.height, 24);//创建一个RenderTexture
        shareTexture.Create();
        // The native texture pointer is cut to an int and given to the helper both when recording
        // starts and for every frame.
        shareTextureId = shareTexture.GetNativeTexturePtr().ToInt32();

        Rect viewport = GetComponent<Camera>().rect;  // Camera的viewport
        // The viewport is stored as fractions, so it is scaled to pixels; a full-screen camera on
        // a 1920x1080 screen gives (0, 0, 1920, 1080).
        captureRect.x = viewport.x * shareTexture.width;
        captureRect.y = viewport.y * shareTexture.height;
        captureRect.width = viewport.width * shareTexture.width;
        captureRect.height = viewport.height * shareTexture.height;

        _helper = PrineVik.GetInstance().helper;
        _helper.VideoCaptureInit();
        // Native command 310 is passed on from this component as a SUCCESS event that carries the
        // native data.
        PrineVik.GetInstance().ARCore.AddEventListener(PrineVikEvent.NATIVE_COMMAND + 310, OnSuccess);
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        if (isRecording && shareTexture != null)
        {
            RenderTexture.active = shareTexture;  //RenderTexture激活  
            GL.PushMatrix();
            GL.LoadPixelMatrix();
            GL.Viewport(captureRect); //设置渲染区域
            Graphics.Blit(src, shareTexture);//把数据存储到RenderTexture
            GL.PopMatrix();
            RenderTexture.active = null;//RenderTexture失活 
            // The helper receives the texture id after the blit so it reads the finished frame.
            _helper.VideoCaptureFrame(shareTextureId);
            shareTexture.DiscardContents();
        }
        
        // Runs whether or not recording is on, so the camera image still reaches the screen.
        Graphics.Blit(src, dest);
    }

    /**
    * 录像按键
    **/
    public void REC()
    {
        isRecording = !isRecording;
        if (isRecording)
        {
            startTime = new TimeSpan(DateTime.Now.Ticks);
            // With the default prefix this gives "PrineVik__" followed by yyMMdd-HHmmss and
            // ".mp4", because another '_' is added after the prefix.
            string fileName = MP4FileName + "_" + DateTime.Now.ToString("yyMMdd-HHmmss") + ".mp4";
            // A landscape screen records 1280x720 and a portrait or square screen records
            // 720x1280.
            int width = Screen.width > Screen.height ? frameWidth : frameHeight;
            int height = Screen.width > Screen.height ? frameHeight : frameWidth;
            _helper.StartVideoCapturing(savePath, fileName, width, height, frameRate, shareTextureId);
        }
        else
        {
            _helper.StopVideoCapturing();
        }
    }

    void OnApplicationQuit()
    {
        // A running recording is stopped so the native side finishes its file.
        if (isRecording)
        {
            _helper.StopVideoCapturing();
        }
        isRecording = false;
        // The RenderTexture made in Start is freed here.
        Destroy(shareTexture);
        shareTexture = null;
    }

    /**
    * 绘制GUI
    **/
    protected virtual void OnGUI()
    {
        if (!enableGUI)
        {
            return;
        }

        // The button is 10% of screen height tall, 1.2 times as wide and sits at the bottom-left.
        float recBtnSize = Screen.height * 0.1f;
        GUI.skin.button.fontSize = (int)(recBtnSize * 0.4f);
        if (GUI.Button(new Rect(5, Screen.height - recBtnSize - 10, recBtnSize * 1.2f, recBtnSize), isRecording ? "Stop" : "REC"))
        {
            REC();
        }

        if (isRecording)
        {
            TimeSpan useTime = new TimeSpan(DateTime.Now.Ticks) - startTime;
            GUI.skin.label.fontSize = 32;
            GUI.color = Color.red;
            // The dot shows on even seconds and is blank on odd ones, so it blinks once every two
            // seconds.
            GUI.Label(new Rect(10, 2, 100, 60), (useTime.Seconds % 2 == 0 ? "●" : "  ") + " REC");
            GUI.color = Color.black;
            // Only the TimeSpan minute and second components are shown as mm:ss, e.g. 75 seconds
            // gives 01:15.
            string time = (useTime.Minutes < 10 ? "0" : "") + useTime.Minutes + ":" + (useTime.Seconds < 10 ? "0" : "") + useTime.Seconds;
            GUI.Label(new Rect(10, 32, 100, 60), time);
        }
    }

    protected void OnSuccess(PrineVikEvent evt)
    {
        DispatchEvent(PrineVikEvent.SUCCESS, evt.data);
    }
}
