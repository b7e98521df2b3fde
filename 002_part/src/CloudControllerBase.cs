/*
 * Polls the cloud-recognition result every frame and turns each hit into a tracked scene object.
 * Update reads a status code, URL, name and metadata from the PrineVik singleton. OnResponse
 * reports connection or key errors once per change of code, and a code of 0 goes to OnSuccess. A
 * URL and name lead to a coroutine that downloads an asset bundle and registers its IMarker.
 * Otherwise, metadata builds a video plane through CreateCloudVideoPlayObject, which keeps at most
 * one such plane alive through lastVideoPlayerTarget.
 */
using UnityEngine;
using System;
using System.Collections;

/**
* 云识别控制器基类
**/
public class CloudControllerBase : PrineVikEventBehaviour
{
	/// <summary>
	/// Starts at -1 so the first code read differs from it and is checked.
	/// </summary>
	protected int lastCloudCode = -1;
    protected GameObject lastVideoPlayerTarget;
		
	private void OnResponse(int cloudCode)
	{
		// Errors are dispatched only when the code changes, so a code that repeats every frame,
		// such as 999, raises one ERROR until some other code arrives. Codes other than 999 and
		// 401 only update the stored value.
		if (lastCloudCode != cloudCode)
		{
			if (cloudCode == 999)
			{
				DispatchEvent(PrineVikEvent.ERROR, PrineVikErrorCode.CONNECT_FAIL);
			}
			else if (cloudCode == 401)
			{
				DispatchEvent(PrineVikEvent.ERROR, PrineVikErrorCode.KEY_FAIL);
			}
			lastCloudCode = cloudCode;
		}
	}

    protected virtual void OnSuccess(string url, string name, string metadata)
    {
        // An asset bundle needs both a URL and a name; with either one empty, the metadata path is
        // tried instead.
        if (url != "" && !url.Equals("") && name != "" && !name.Equals(""))
        {
            StartCoroutine(LoadAssetsbundleObject(url, name));
        }
        else
        {
            // The video path is skipped when metadata is empty or the marker name is already
            // registered.
            if (metadata != "" && PrineVik.GetInstance().isMarkerExist(name) == false)
            {
                CreateCloudVideoPlayObject(name, metadata);
            }
        }
    }

    void Update()
    {
        string url = "";
        string name = "";
        string metadata = "";

        // Called every frame; the three strings are filled through ref, and only code 0 counts as
        // a result.
        int cloudCode = PrineVik.GetInstance().getCloudInfo(ref url, ref name, ref metadata);

        OnResponse(cloudCode);
        switch (cloudCode)
        {
            case 0:
                OnSuccess(url, name, metadata);
                break;

            default:
                break;
        }
    }

    /**
     * 生成云识别视频播放器对象
     * @param markerName 标识名称
     * @param videoInfoStr 视频信息字符串
     */
    protected void CreateCloudVideoPlayObject(string markerName, string videoInfoStr)
    {
        // Only the latest cloud video target is kept; the previous one is destroyed before the new
        // one is built.
        if (lastVideoPlayerTarget)
        {
            Destroy(lastVideoPlayerTarget);
            lastVideoPlayerTarget = null;
        }

        GameObject trackerObj = new GameObject("VideoPlay_" + markerName);
        trackerObj.transform.localScale = Vector3.one;
        trackerObj.transform.localPosition = Vector3.zero;
        trackerObj.transform.localEulerAngles = Vector3.zero;
        GameObject planeObj = GameObject.CreatePrimitive(PrimitiveType.Plane);
        planeObj.name = markerName;
        planeObj.transform.parent = trackerObj.transform;
        planeObj.transform.localPosition = Vector3.zero;
        // The plane is turned 180 degrees about Y under an unrotated parent.
        planeObj.transform.localEulerAngles = new Vector3(0, 180, 0);
        planeObj.GetComponent<Renderer>().sharedMaterial = (Material)Resources.Load("videoplay_material", typeof(Material));
        int width = 640; //默认默认视频尺寸 (4:3)
        int height = 480;

        // Split always returns at least one element, so splitedInfo[0] is used below as the video
        // path even without any '|'. For "clip.mp4|1280|720" the path is "clip.mp4" and the size
        // is 1280x720; "clip.mp4" alone keeps 640x480. Fields 1 and 2 must parse as integers.
        string[] splitedInfo = videoInfoStr.Split('|'); //[出错或播放完毕后跳转URL]|[视频宽度]|[视频高度]
        if (splitedInfo.Length >= 3)
        {
            width = int.Parse(splitedInfo[1]); //视频宽度
            height = int.Parse(splitedInfo[2]); //视频高度
        }

        //按长宽比例设置视频Plane尺寸
        float ratio = (float)height / (float)width;
        // Sets the plane to the video's aspect ratio, with the longer side at 0.1. For 640x480,
        // ratio = 0.75 and the scale is (0.1, 0.1, 0.075). For 480x640, ratio is about 1.333 and
        // the scale is (0.075, 0.1, 0.1).
        if (ratio <= 1.0f)
        {
            planeObj.transform.localScale = new Vector3(0.1f, 0.1f, ratio / 10);
        }
        else
        {
            planeObj.transform.localScale = new Vector3(1.0f / ratio / 10, 0.1f, 0.1f);
        }
        //设置云识别视频播放控件
        IMarker marker = SetCloudVideoComponent(trackerObj, planeObj, markerName, splitedInfo[0]);

        PrineVik.GetInstance().addCloudTarget(marker, trackerObj);
        DispatchEvent(PrineVikEvent.COMPLETE, trackerObj);

        lastVideoPlayerTarget = trackerObj;
    }

    /**
	 * 设置云识别视频播放控件
	 * @param markerTarget 标识对象
	 * @param videoPlayTarget 视频播放对象
	 * @param markerName 标识名称
	 * @param videoPath 视频路径
	 */
    protected virtual IMarker SetCloudVideoComponent(GameObject markerTarget, GameObject videoPlayTarget, string markerName, string videoPath)
    {
        //设置Marker
        ImageTargetBase imageTarget = markerTarget.AddComponent<ImageTargetBase>();
        imageTarget.SetPath(markerName);

        //设置视频播放器
        VoidVideoPlayerBase videoPlayer = videoPlayTarget.AddComponent<VoidVideoPlayerBase>();
        videoPlayer.url = videoPath;

        //设置VideoPlayControl
        videoPlayTarget.AddComponent<VideoPlayBase>();

        return imageTarget;
    }

    /**
     * 下载AssetsbundleObject
     * @param path 下载路径
     * @param name 模型名称
     **/
    IEnumerator LoadAssetsbundleObject(string path, string name)
    {
        WWW bundle = new WWW(path);
        int progress = 0;
        // One PROGRESS event is sent per frame, as a whole percentage from 0 to 100.
        while (!bundle.isDone)
        {
            progress = (int)(bundle.progress * 100);
            DispatchEvent(PrineVikEvent.PROGRESS, progress); //下载进度
            yield return new WaitForEndOfFrame();
        }
        // The last reported value can stay below 100, for example 0 when the request finishes
        // before the first loop check, so a final 100 is sent.
        if (progress < 100)
        {
            DispatchEvent(PrineVikEvent.PROGRESS, 100); //进度为99%, 但下载完成后需更新为100%
        }
        yield return bundle;
        if (!string.IsNullOrEmpty(bundle.error))
        {
            DispatchEvent(PrineVikEvent.ERROR, PrineVikErrorCode.WWW_FAIL);
        }
        else
        {
            // A name that is already registered produces neither COMPLETE nor ERROR, and the
            // bundle is only disposed.
            if (PrineVik.GetInstance().isMarkerExist(name) == false)
            {
                GameObject myBundle = (GameObject)Instantiate(bundle.assetBundle.mainAsset);
                IMarker myTemplate = (IMarker)myBundle.GetComponent(typeof(IMarker));
                myTemplate.SetPath(name);
                yield return myBundle;
                // Unload(false) frees the bundle and keeps the object just instantiated from it.
                bundle.assetBundle.Unload(false);
                PrineVik.GetInstance().addCloudTarget(myTemplate, myBundle);
                DispatchEvent(PrineVikEvent.COMPLETE, myBundle);
            }
        }
        // Runs after both the error path and the success path.
        bundle.Dispose();
    }

}
