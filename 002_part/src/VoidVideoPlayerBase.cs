using UnityEngine;

/**
 * 视频播放器基类: 通过平台辅助类的播放器接口播放url
 */
public class VoidVideoPlayerBase : PrineVikEventBehaviour
{
    public string url; //视频文件的路径或者远程的URL

    private IPrineVikHelper helper;
    private Texture2D videoTexture;
    private bool prepared = false;

    public int videoWidth
    {
        get { return helper.GetVideoWidth(); }
    }

    public int videoHeight
    {
        get { return helper.GetVideoHeight(); }
    }

    public bool isPrepared
    {
        get { return prepared; }
    }

    public Texture texture
    {
        get { return videoTexture; }
    }

    void Awake()
    {
        // Taken in Awake, so a tracker may pause the player before its Start has run.
        helper = PrineVik.GetInstance().helper;
    }

    void Start()
    {
        // url is set after AddComponent, so the player is opened here rather than in Awake.
        videoTexture = helper.VideoPlayInit();
        helper.SetVideoPlayURL(url);
    }

    void Update()
    {
        // Native status: 0 not ready, 1 prepared, 2 playing. READY is sent once, and from then on the
        // texture is updated every frame.
        if (!prepared)
        {
            if (helper.GetVideoPlayStatus() > 0)
            {
                prepared = true;
                DispatchEvent(PrineVikEvent.READY);
            }
        }
        else
        {
            helper.UpdateVideoTexture(videoTexture.GetNativeTexturePtr().ToInt32());
        }
    }

    public void Play()
    {
        helper.VideoPlay();
    }

    public void Pause()
    {
        helper.VideoPause();
    }

    void OnDestroy()
    {
        helper.VideoPlayerExit();
    }
}
