/*
 * Shows the video of a VoidVideoPlayerBase on the same object's renderer and follows the tracking
 * state set by a marker through ITricking. Start finds the player and listens for READY. The
 * renderer stays hidden until the object is active and the video is prepared. SetActive plays or
 * pauses. OnPlayerReady puts the texture on the material and sets shader scale values, which come
 * from the video size, the plane's X/Z scale and scaleMode.
 */
using UnityEngine;

/**
* 视频播放基类
*/
public class VideoPlayBase : PrineVikEventBehaviour, ITricking
{
    public bool autoScale = true; //为保持原有原有比例，根据视频尺寸自动调整对象大小(Adjust the size of the object automatically according to the video size to preserve the original ratio)
    public ScaleMode scaleMode;

    //基本属性
    private bool isActive = false;
    protected VoidVideoPlayerBase vplayer;

    /**
	 * 视频画布初始化
	 */
    protected virtual void Start()
    {
        VideoPlayerInit();
        // Stays hidden at start; SetActive or OnPlayerReady shows it.
        GetComponent<Renderer>().enabled = false;
    }

    /**
	 * 设置视频追踪器状态
	 * @see ITricking
	 * @param value 追踪状态.true:显示, false:隐藏
	 */
    public void SetActive(bool value)
    {
        isActive = value;
        if (value)
        {
            VideoPlay();
            // Playing does not mean frames exist yet; if the video is not prepared, the renderer
            // stays off until READY arrives.
            GetComponent<Renderer>().enabled = isPrepared();
        }
        else
        {
            VideoPause();
            GetComponent<Renderer>().enabled = false;
        }
    }

    /**
	 * 获取视频追踪器状态
	 * @see ITricking
	 * @return 追踪状态.true:显示, false:隐藏
	 */
    public bool GetActive()
    {
        return isActive;
    }

    /**
	 * 更新追踪信息
	 * @see ITricking
	 * @param stateCode 追踪状态码
	 **/
    public void UpdateTracking(int stateCode)
    {
        return;
    }

    /**
	 * 获取追踪状态码
	 * @see ITricking
	 * @return 追踪状态码
	 */
    public int GetTrackingState()
    {
        return 0;
    }

    /**
    * 获取视频宽度
    **/
    protected virtual int GetVideoWidth()
    {
        return vplayer.videoWidth;
    }

    /**
    * 获取视频高度
    **/
    protected virtual int GetVideoHeight()
    {
        return vplayer.videoHeight;
    }

    /**
	 * 控制视频播放上层接口
	 */
    protected virtual void VideoPlay()
    {
        vplayer.Play();
    }

    protected virtual void VideoPause()
    {
        vplayer.Pause();
    }

    /**
    * 判断视频是否已成功解码,可以播放
    **/
    protected virtual bool isPrepared()
    {
        return vplayer.isPrepared;
    }

    /**
     * 获取视频播放的纹理对象
     **/
    protected virtual Texture GetTexture()
    {
        return vplayer.texture;
    }

    /**
	 * 视频播放画布初始化
	 */
    protected virtual void VideoPlayerInit()
    {
        vplayer = GetComponent<VoidVideoPlayerBase>();
        // The READY listener is what brings texture and shader setup; without it the plane never
        // gets the video texture.
        vplayer.AddEventListener(PrineVikEvent.READY, OnPlayerReady);
    }

    protected void OnPlayerReady(PrineVikEvent evt)
    {
        // sharedMaterial is the material asset itself, so the texture and the values set below
        // reach every renderer that uses it.
        GetComponent<Renderer>().sharedMaterial.mainTexture = GetTexture();
        updateShaderProperties();
        // READY can come while tracking is lost; in that case the texture is set but the plane
        // stays hidden.
        if (isActive)
        {
            GetComponent<Renderer>().enabled = true;
        }
    }

    protected void updateShaderProperties()
    {
        int videoWidth = GetVideoWidth();
        int videoHeight = GetVideoHeight();
        float planeWidth = gameObject.transform.localScale.x;
        float planeHeigth = gameObject.transform.localScale.z;
        Material material = gameObject.GetComponent<Renderer>().sharedMaterial;
        if (scaleMode == ScaleMode.FILL)
        {
            material.SetInt("_FillMode", (int)ScaleMode.FILL);
        }
        else if (scaleMode == ScaleMode.FIT)
        {
            material.SetInt("_FillMode", (int)ScaleMode.FIT);
            // Compares the video aspect with the plane's X/Z aspect. For 1280x720 on a 0.1 by
            // 0.075 plane, x = 1280 / (720 * 0.1 / 0.075) = 1.333 and y = 720 / (1280 * 0.075 /
            // 0.1) = 0.75. Since x is not below 1, ScaleX is 1 and ScaleY is 0.75.
            float x = (float)videoWidth / ((float)videoHeight * planeWidth / planeHeigth);
            float y = (float)videoHeight / ((float)videoWidth * planeHeigth / planeWidth);
            if (x < 1.0f)
            {
                material.SetFloat("_ScaleX", x);
                material.SetFloat("_ScaleY", 1.0f);
            }
            else
            {
                material.SetFloat("_ScaleX", 1.0f);
                material.SetFloat("_ScaleY", y);
            }
        }
        else if (scaleMode == ScaleMode.FIT_WIDTH)
        {
            material.SetInt("_FillMode", (int)ScaleMode.FIT_WIDTH);
            // Width is always kept at 1 and height takes the relative ratio, which can exceed 1.
            float y = (float)videoHeight / ((float)videoWidth * planeHeigth / planeWidth);
            material.SetFloat("_ScaleX", 1.0f);
            material.SetFloat("_ScaleY", y);
        }
        else if (scaleMode == ScaleMode.FIT_HEIGHT)
        {
            material.SetInt("_FillMode", (int)ScaleMode.FIT_HEIGHT);
            float x = (float)videoWidth / ((float)videoHeight * planeWidth / planeHeigth);
            material.SetFloat("_ScaleX", x);
            material.SetFloat("_ScaleY", 1.0f);
        }
    }

    public enum ScaleMode
    {
        /**
         * 填满屏幕，可能会裁剪视频
         **/
        FILL,
        /**
         * 完整展示视频，可能无法填满屏幕
         **/
        FIT,
        /**
         * 视频横向填充，纵向可能无法填充
         **/
        FIT_WIDTH,
        /**
         * 视频纵向填充，横向可能无法填充
         **/
        FIT_HEIGHT
    }
}
