/*
 * Acts as an image marker that shows or hides everything under it as recognition state changes. At
 * play time, Start hides the marker's own mesh and disables all of its content. SetActive acts
 * only when the state really changes. It then switches child renderers, colliders and ITricking
 * listeners together and dispatches FIND or LOST.
 */
using UnityEngine;

/**
* 图像追踪目标基类(Image target base class)
*/
public class ImageTargetBase : PrineVikEventBehaviour, IMarker
{
    public string imageFilePath; //图像文件名称(含路径), 例如: StreamingAssets/Markers/prinevik-marker.jpg

    private bool markerActive; //true: 识别到图像, false: 未识别到图像

    /**
    * 开始运行
    **/
    void Start()
    {
        if (Application.isPlaying)
        {
            MeshRenderer myMesh = GetComponent<MeshRenderer>();
            if (myMesh != null)
            {
                // The marker's own mesh stays hidden while the game runs, and EnableTargets never
                // turns it back on.
                myMesh.enabled = false;
            }
        }
        markerActive = false;
        EnableTargets(false);
    }

    /**
    * 设置图像遮罩状态
    * @see IMarker接口
    * @param value true:识别到图像, false:无法识别图像
    **/
    public void SetActive(bool value)
    {
        // Repeated calls with the same state do nothing, so FIND and LOST are sent once per
        // transition.
        if (value != markerActive)
        {
            EnableTargets(value);

            var eventName = value ? PrineVikEvent.FIND : PrineVikEvent.LOST;
            DispatchEvent(eventName);

            markerActive = value;
        }
    }

    /**
    * 设置所有子对象的状态
    * @param enabled true:启用, false:禁用
    **/
    private void EnableTargets(bool enabled)
    {
        // Passing true also collects components on inactive children.
        Renderer[] childRenderers = GetComponentsInChildren<Renderer>(true);
        Collider[] childColliders = GetComponentsInChildren<Collider>(true);
        Component[] childTrickingListeners = GetComponentsInChildren(typeof(ITricking), true);
        foreach (Renderer child in childRenderers)
        {
            // Renderers on the marker object itself are skipped, but colliders below include its
            // own.
            if (child.gameObject != gameObject)
            {
                child.enabled = enabled;
            }
        }

        foreach (Collider child in childColliders)
        {
            child.enabled = enabled;
        }

        foreach (ITricking child in childTrickingListeners)
        {
            child.SetActive(enabled);
        }
    }

    /**
    * 设置图像文件名称(含路径)
    * @see IMarker接口
    * @param path 图像文件名称(含路径)
    **/
    public void SetPath(string path)
    {
        imageFilePath = path;
    }

    /**
    * 获取图像文件名称(含路径)
    * @see IMarker接口
    * @return 图像文件名称(含路径)
    **/
    public string GetPath()
    {
        return imageFilePath;
    }

    /**
    * 获取图像追踪状态
    * @see IMarker接口
    * @return true:识别到图像, false:未识别到图像
    **/
    public bool GetActive()
    {
        return markerActive;
    }
}
