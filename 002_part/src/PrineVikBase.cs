/*
 * Unity component that configures and drives the PrineVik singleton for one scene. Awake assigns
 * itself as ARCore, initialises the singleton with the chosen marker mode, starts loading every
 * IMarker target from StreamingAssets and sends the keys each mode needs. Pause and resume close
 * and reopen the camera on mobile, and OnDestroy unloads the singleton. PrineVik calls back into
 * UpdateTracking and Set3DPos to show, hide and place the markerless content.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Scene component that drives the PrineVik singleton: setup in Awake, a tracking step each frame,
/// and teardown on destroy.
/// </summary>
public class PrineVikBase : PrineVikEventBehaviour
{
    public enum EMarkerType
    {
        Shape,
        Image,
        Markerless,
        MarkerSlam
    }

    /// <summary>
    /// Passed to setShapeMatchLevel only in Shape mode.
    /// </summary>
    public int                  shapeMatchAccuracy = 5;
    /// <summary>
    /// Used by setUser when is_use_cloud is set; an empty key logs an error and skips the call.
    /// </summary>
    public string               accessKey = "";
    public string               secretKey = "";
    /// <summary>
    /// Used only in Markerless and MarkerSlam modes without cloud; the helper must report 1 for it
    /// to be accepted.
    /// </summary>
    public string               appKey = "";

    public EMarkerType          markerType;
    public bool                 is_use_cloud = false;
    public bool                 UseExtensionTracking;
    public bool                 tracking = true;
    /// <summary>
    /// Passed to init as trackmax.
    /// </summary>
    public int                  simultaneousTrackingMax = 1;
    /// <summary>
    /// Parent of the markerless content; required in Markerless mode, where its children are
    /// toggled and it is repositioned.
    /// </summary>
    public GameObject markerlessParent;

    /// <summary>
    /// PrineVik treats index 1 on a mobile platform as the front camera.
    /// </summary>
    [HideInInspector]
    public int                  CameraIndex;

    /// <summary>
    /// Looked up on markerlessParent in Markerless mode; stays null in other modes or when the
    /// parent has no ITricking component.
    /// </summary>
    private ITricking           currTracking;

    protected virtual void Awake()
    {
        // PrineVik.init reads ARCamera, so ARCore has to be assigned first.
        Debug.Log ("PRINEVIK SDK Version:0.1.h");

        PrineVik.GetInstance().ARCore = this;
        // The +1 shifts the enum ordinal, so Markerless (2) is sent as 3.
        PrineVik.GetInstance().init(CameraIndex, ((int)markerType) + 1,this.UseExtensionTracking, simultaneousTrackingMax);
        // The coroutine runs synchronously up to its first download yield, so the scene scan
        // happens inside Awake while the targets are added later.
        StartCoroutine(AddTargets());

        if (markerType == EMarkerType.Shape)
        {
            PrineVik.GetInstance().setShapeMatchLevel(shapeMatchAccuracy);
        }
        // match is called for every marker type, after the Shape level is set.
        PrineVik.GetInstance().match();

        if (markerType == EMarkerType.Image && is_use_cloud)
        {
            // Image mode checks for empty strings with Equals, while the branch below also treats
            // null as missing.
            if (accessKey.Equals("") || secretKey.Equals(""))
            {
                Debug.LogError("Key error");
            }
            else
            {
                PrineVik.GetInstance().setUser(accessKey, secretKey, is_use_cloud);
            }
        }

        if (markerType == EMarkerType.Markerless || markerType == EMarkerType.MarkerSlam)
        {
            if (is_use_cloud)
            {
                if (String.IsNullOrEmpty(accessKey) || String.IsNullOrEmpty(secretKey))
                {
                    Debug.LogError("Cloud Key error");
                }
                else
                {
                    PrineVik.GetInstance().setUser(accessKey, secretKey, is_use_cloud);
                }
            }
            else
            {
                if(String.IsNullOrEmpty(appKey))
                {
                    Debug.LogError("APP Key error");
                }
                else
                {
                    int result = 0;
                    PrineVik.GetInstance().setAPPKey(appKey, ref result);
                    if(result != 1)
                    {
                        Debug.LogError("APP Key error");
                    }
                }
            }
        }

        if (markerType == EMarkerType.Markerless)
        {
            if (markerlessParent == null) {
                Debug.LogError ("MarkerlessNode error");
                // Returning here leaves currTracking null, so UpdateTracking only toggles
                // children.
                return;
            }

            currTracking = markerlessParent.GetComponent (typeof(ITricking)) as ITricking;
        }
    }

    private void Update()
    {
        // One tracking step per frame through the singleton.
        PrineVik.GetInstance().update();
    }

    protected virtual void OnDestroy()
    {
        // Drops the singleton, so a later scene builds a new one.
        PrineVik.GetInstance().unloadResource();
    }

    private void OnApplicationPause(bool pause)
    {
        if (Application.isMobilePlatform)
        {
            // On pause capture stops before the camera closes; on resume the camera reopens before
            // capture restarts, and the opened result is not checked.
            if (pause)
            {
                PrineVik.GetInstance().StopCapture();
                PrineVik.GetInstance().CloseCamera();
            }
            else
            {
                int opened = 0;
                PrineVik.GetInstance().OpenCamera(CameraIndex, ref opened);
                PrineVik.GetInstance().StartCapture();
            }
        }
    }

    protected virtual void OnApplicationQuit()
    {

    }

    //添加一个带有IMarker监听的游戏对象列表.
    System.Collections.IEnumerator AddTargets()
    {
        // Scans every active GameObject; each one with an IMarker component yields at most one
        // target.
        GameObject[] gameObjects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        var image2ImageTargetes = new List<PrineVik.Image2ImageTarget>();
        for (int i = 0; i < gameObjects.Length; i++)
        {
            var behaviour = gameObjects[i].GetComponent(typeof(IMarker));
            if (behaviour != null)
            {
                IMarker marker = behaviour as IMarker;

                PrineVik.Image2ImageTarget image2ImageTarget = new PrineVik.Image2ImageTarget();
                image2ImageTarget.isMarkerLocal = true;
                image2ImageTarget.ImageTarget = gameObjects[i];
				if (Application.platform == RuntimePlatform.Android) {
					image2ImageTarget.imageUrl =  Application.streamingAssetsPath + "/" + marker.GetPath() + ".bin";
				} else {
					image2ImageTarget.imageUrl = "file://" + Application.streamingAssetsPath + "/" + marker.GetPath() + ".bin";
				}


                // The .bin file is tried first; if it loads, its bytes go to the helper unchanged
                // as a binary target.
                WWW file = new WWW(image2ImageTarget.imageUrl);
                yield return file;
                if(!string.IsNullOrEmpty(file.error))
                {
                    // On failure the path without .bin is read as an image: LoadImage resizes the
                    // 2 by 2 placeholder to the file's size, and its pixels are converted to
                    // bytes.
                    file.Dispose();
					if (Application.platform == RuntimePlatform.Android) {
						image2ImageTarget.imageUrl = Application.streamingAssetsPath + "/" + marker.GetPath();
					} else {
						image2ImageTarget.imageUrl = "file://" + Application.streamingAssetsPath + "/" +marker.GetPath();
					}
                    file = new WWW(image2ImageTarget.imageUrl);
                    yield return file;
                    // If this second request also fails, the marker is left out of the list.
                    if (string.IsNullOrEmpty(file.error))
                    {
                        //通过外部源读取图像的byte[]
                        Texture2D texture = new Texture2D(2, 2);
                        texture.LoadImage(file.bytes);
                        image2ImageTarget.imagewidth = texture.width;
                        image2ImageTarget.imageheight = texture.height;
                        image2ImageTarget.imagedata = PrineVikUtils.Color32ArrayToByteArray(texture.GetPixels32());
                        Destroy(texture);
                        image2ImageTarget.type = PrineVik.Image2ImageTarget.targetType.ImageType;
                        image2ImageTargetes.Add(image2ImageTarget);
                    }
                }
                else
                {
                    image2ImageTarget.imagedata = file.bytes;
                    image2ImageTarget.type = PrineVik.Image2ImageTarget.targetType.BinaryType;
                    image2ImageTarget.binarySize = file.bytes.Length;
                    image2ImageTargetes.Add(image2ImageTarget);
                }
                file.Dispose();
            }
        }

        // All targets go in one call once every download has finished.
        PrineVik.GetInstance().addTargets(image2ImageTargetes);
    }

    /// <summary>
    /// Acts only on a change of state code, and only with a markerless parent, so toggling children
    /// and logging happen once per transition. The last code is stored in every mode.
    /// </summary>
    public void UpdateTracking(int stateCode)
    {
        if (markerType == EMarkerType.Markerless && markerlessParent && lastTrackingState != stateCode) {
            bool found = stateCode == 1;
             foreach (Transform child in markerlessParent.transform) {
                 child.gameObject.SetActive (found);
             }

            if (currTracking != null) {
                currTracking.UpdateTracking (stateCode);
                currTracking.SetActive (found);
            }

            Debug.Log ("Markerless tracking active:" + found);
        }

        lastTrackingState = stateCode;
    }

    public void Set3DPos(Vector4 newPos) {
        if(markerType == EMarkerType.Markerless && markerlessParent) {
            // The Vector4 is converted to Vector3, dropping w; rotation is reset to zero and scale
            // to one.
            markerlessParent.transform.localPosition = newPos;
            markerlessParent.transform.eulerAngles = new Vector3(0, 0, 0);
            markerlessParent.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Starts at -1, so a first report of -1 changes nothing while a first report of 1 shows the
    /// content.
    /// </summary>
    int lastTrackingState = -1;

    public void NativeMessage(int command, string message)
    {
        // Command 100 is only logged; every other command is dispatched as an event built from
        // PrineVikEvent.NATIVE_COMMAND and the command number, carrying message.
        if (command == 100)
        {
            Debug.Log("[Native]: " + message);
            return;
        }
        DispatchEvent(PrineVikEvent.NATIVE_COMMAND + command, message);
    }
}
