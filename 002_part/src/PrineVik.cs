/*
 * Bridges Unity scenes to a native tracking helper chosen per platform in the constructor, and
 * turns its per-frame results into camera, background and marker poses. The scene component
 * assigns ARCore and then calls init, which opens the camera, configures the helper, sizes the
 * background quad behind the camera, creates its textures and starts capture. Each update call
 * while tracking runs updateTracking, which asks the helper for a match result, reorients the
 * background, and then places the camera and registered markers according to the marker mode.
 * Targets are registered in mMarkers by name, and the names the helper returns are matched against
 * those keys; unloadResource clears them and drops the singleton.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Lazily created singleton wrapper over a platform helper; PrineVikBase sets ARCore and calls init
/// before any per-frame update, because init reads ARCamera and its first child.
/// </summary>
public class PrineVik
{
    /// <summary>
    /// Describes one target before registration: addTarget uses imageUrl as the dictionary key, and
    /// type decides whether imagedata goes to the helper as decoded pixels with imagewidth and
    /// imageheight or as raw bytes with binarySize.
    /// </summary>
    public class Image2ImageTarget
    {
        public enum targetType
        {
            ImageType,
            BinaryType
        }
        public bool                  isMarkerLocal;
        public string				 imageUrl;
        public GameObject			 ImageTarget;
        public byte[]                imagedata;
        public int                   imagewidth;
        public int                   imageheight;
		public int				     binarySize;
        public targetType            type;
    }

    /// <summary>
    /// Pairs a scene object with its IMarker; find is cleared and set again on every frame of the
    /// Image and MarkerSlam modes and then passed to the marker's SetActive.
    /// </summary>
    public class MarkerMap
    {
        public GameObject            gameObject;
        public IMarker               marker;
        public bool                  find;
    }

    /// <summary>
    /// Only E_Init and E_Tracking are ever assigned in this class; update does nothing in the other
    /// states.
    /// </summary>
    public enum EState
    {
        E_Init,                     // 系统初始化
        E_Tracking,                 // 正在工作
        E_Lost,                     // 完全丢失
        E_CameraNotOpened,          // 摄像头未开启
        E_Error                     // 系统错误
    }

    /// <summary>
    /// Filled by the helper in GetCameraImage; pixel holds stride * height bytes, so a row can be
    /// longer than width pixels.
    /// </summary>
    public struct CameraImage
    {
        public int         width;
        public int         height;
        public int         stride;
        public int         pixelFormat;
        public byte[]      pixel;
    }
    /// <summary>
    /// Returned by GetCameraImage; pixel is allocated there on the first call, once the size is known.
    /// </summary>
    private CameraImage cameraImage;
    /// <summary>
    /// True only on a mobile platform when camera index 1 was opened; it mirrors the camera and
    /// Image-mode objects in updateTracking.
    /// </summary>
    private bool isFrontCamera;

	/// <summary>
	/// Sequential layout keeps the field order fixed; tex1 and tex2 hold the native texture handles
	/// wrapped by CreateExternalTexture, and width and height are the sizes reported by the helper.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	private struct ExternalTextureDesc
	{
		public IntPtr tex1;
		public IntPtr tex2;
        public int width;
		public int height;
	}

	//单例模式
	private static PrineVik instance;

    private EState                      state = EState.E_Init;
    /// <summary>
    /// Reported by the helper in radians and converted to degrees for Camera.fieldOfView.
    /// </summary>
    private float                       fov;
    /// <summary>
    /// Written by the helper in GetMatchResult; slot 0 feeds the Markerless and MarkerSlam poses,
    /// and in Markerless mode values 16 to 18 are read as a point.
    /// </summary>
    private double[]                    vmMatrixData;

    /// <summary>
    /// Keyed by target name: imageUrl for image targets, GetPath() for cloud targets;
    /// updateTracking compares the keys, trimmed, with the names the helper reports.
    /// </summary>
    private Dictionary<string, MarkerMap>  mMarkers = new Dictionary<string, MarkerMap>();
    /// <summary>
    /// 1 means the next Markerless match should place markerlessParent; it is cleared after that
    /// placement and set again by startMarkerlessTracking and resetMarkerless.
    /// </summary>
    private int                         isReplaceObject = 1;
    private GameObject					backGround;
    private Texture2D					bgTexture1;
    private Texture2D					bgTexture2;
    /// <summary>
    /// Background scale computed each frame before camMatIdx decides whether to mirror it.
    /// </summary>
    private Vector3                     bgscale;
    /// <summary>
    /// Holds the ordinal of PrineVikBase.EMarkerType: init receives it plus one and subtracts one
    /// again, so 1 = Image, 2 = Markerless, 3 = MarkerSlam.
    /// </summary>
    private int                         markerType;

	private ExternalTextureDesc         externalTexture;

	/// <summary>
	/// Target of debugLogDelegate; prefixes native log text before writing it to the Unity console.
	/// </summary>
	private static void CallBackFunction(string str)
	{
		Debug.Log("PrineVik-Plugin:" + str);
	}

	[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
	public delegate void DebugLogDelegate(string str);
	private static DebugLogDelegate debugLogDelegate;

	[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
	public delegate void MatchingResultDelegate(int result);

	/// <summary>
	/// Logs the outcome of adding a target: 1 counts as success, any other value as failure.
	/// </summary>
	static void ShapeMatchingCallBack(int success)
	{
		if (success == 1)
		{
			Debug.Log("添加目标 识别成功");
		}
		else
		{
			Debug.Log("添加目标 识别失败");
		}
	}

	/// <summary>
	/// Set once per instance in the constructor, so a different helper only comes with a new
	/// instance after unloadResource.
	/// </summary>
	private IPrineVikHelper _helper;
    public IPrineVikHelper helper
        {
            get { return _helper; }
     }

    private PrineVikBase _arCore;
    public PrineVikBase ARCore
    {
        get { return _arCore; }
        set
        {
            // Assigning ARCore also caches its Camera component; ARCamera stays null until this
            // setter runs.
            _arCore = value;
            _arCamera = _arCore.GetComponent<Camera>();
        }
    }

    private Camera _arCamera;
    public Camera ARCamera
    {
        get { return _arCamera; }
    }

    /// <summary>
    /// Error code written by the helper's StartMarkerlessTracking and ResetMarkerless calls.
    /// </summary>
    private int markerlessErrorCode;

    //构造函数
    PrineVik()
        {
            // Android and iOS get their own helpers; the editor and desktop players get
            // PrineVikDefaultHelper, which the editor branch of init depends on.
            if (Application.platform == RuntimePlatform.Android)
            {
                _helper = new PrineVikAndroidHelper();
            }
            else if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _helper = new VoidARiOSHelper ();
            }
            else
            {
                _helper = new PrineVikDefaultHelper();
            }
        }

    //获取单例
		public static PrineVik GetInstance()
		{
			// Creates the instance on first use, and again after unloadResource has set it to
			// null.
			if (instance == null) {
				instance = new PrineVik ();
			}
			return instance;
		}

    //设置识别等级
    public void setShapeMatchLevel(int lvl)
    {
        this.helper.SetShapeMatchLevel(lvl);
    }

    //初始化
    public void init(int cameraIndex, int _markerType, bool extensionTracking, int trackmax)
        {
            // init goes on whatever OpenCamera reports through opened.
            int opened = 0;
            this.OpenCamera(cameraIndex, ref opened);
			
            this.helper.Init(_markerType, extensionTracking, trackmax);
            this.markerType = _markerType - 1;

            float inValueY = 0.0f;
            float inValueX = 0.0f;
            // inValueX and inValueY come back from the same call and size the background quad
            // below.
            this.helper.GetFOV(Screen.width, Screen.height, ref fov, ref inValueX, ref inValueY);
            // Radians to degrees: for example 0.8 rad becomes about 45.8 degrees.
            this.ARCamera.fieldOfView = fov * 180.0f / (float)Math.PI;


            if(Application.isEditor)
            {
                // Only the editor path casts to PrineVikDefaultHelper, so the cast matches the
                // helper chosen in the constructor for non-mobile platforms.
                // Kept in a static field: the native side calls the pointer long after init returns.
                debugLogDelegate = new DebugLogDelegate(CallBackFunction);
                IntPtr delForPointer = Marshal.GetFunctionPointerForDelegate(debugLogDelegate);
                ((PrineVikDefaultHelper)this.helper).SetDebugLog(delForPointer);
            }

            // The camera's first child is taken as the background quad, so ARCamera must have at
            // least one child.
            backGround = this.ARCamera.transform.GetChild(0).gameObject;
            backGround.GetComponent<Renderer>().enabled = true;
            // Placed 10 units inside the far clip plane so it lies behind scene content without
            // being clipped.
            backGround.transform.localPosition = new Vector3(0.0f, 0.0f, this.ARCamera.farClipPlane - 10.0f);
            // Scaling the helper's values by the quad's depth keeps the image filling the view:
            // with farClipPlane 1000 the quad sits at z = 990, so inValueX 0.5 gives a width scale
            // of 495.
            inValueY *= backGround.transform.localPosition.z;
            inValueX *= backGround.transform.localPosition.z;
            // The negative y scale flips the quad vertically.
            backGround.transform.localScale = new Vector3(inValueX, -inValueY, 1.0f);

            // Needs backGround, so it has to follow the lines above.
            initBGTexture();

            // Ten result slots of 16 doubles, matching the index passed to PrineVikUtils.getMatrix
            // in the multi-marker loop.
            vmMatrixData = new double[16 * 10];


            // Only index 1 on a mobile platform counts as the front camera; editor runs are never
            // mirrored.
            if (Application.isMobilePlatform) {
                isFrontCamera = cameraIndex == 1;
            } else {
                isFrontCamera = false;
            }
            // Capture starts only once textures and the matrix buffer exist, and the state change
            // lets the next update call run updateTracking.
            StartCapture();

            state = EState.E_Tracking;
        }

    //初始化渲染场景背景
    void initBGTexture()
        {
            int tex1, tex2;
            // On Android and iOS the helper returns native texture ids that Unity wraps as
            // external textures; elsewhere a plain RGBA32 texture is created and filled from
            // managed pixels in updateTracking.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                tex1 = 0;
                tex2 = 0;
                this.helper.InitBGTexture(ref tex1, ref tex2, ref externalTexture.width, ref externalTexture.height);
                externalTexture.tex1 = (IntPtr)tex1;
                externalTexture.tex2 = (IntPtr)tex2;


                bgTexture1 = Texture2D.CreateExternalTexture(externalTexture.width, externalTexture.height, TextureFormat.RGBA32, false, false, externalTexture.tex1);
                bgTexture1.filterMode = FilterMode.Bilinear;
                bgTexture1.wrapMode = TextureWrapMode.Clamp;

                // The second plane is half the width and height of the first, as in YUV 4:2:0, so
                // 640 by 480 gives 320 by 240.
                bgTexture2 = Texture2D.CreateExternalTexture(externalTexture.width / 2, externalTexture.height / 2, TextureFormat.Alpha8, false, false, externalTexture.tex2);
                bgTexture2.filterMode = FilterMode.Bilinear;
                bgTexture2.wrapMode = TextureWrapMode.Clamp;

                backGround.GetComponent<Renderer>().material.shader = Shader.Find("Unlit/YUV420");
                backGround.GetComponent<Renderer>().material.SetTexture("Yp", bgTexture1);
                backGround.GetComponent<Renderer>().material.SetTexture("CbCr", bgTexture2);
            }
            else
            {
                tex1 = 0;
                tex2 = 0;
                this.helper.InitBGTexture(ref tex1, ref tex2, ref externalTexture.width, ref externalTexture.height);
                // Only bgTexture1 exists on this path; bgTexture2 stays null.
                bgTexture1 = new Texture2D(externalTexture.width, externalTexture.height, TextureFormat.RGBA32, false);
                bgTexture1.filterMode = FilterMode.Bilinear;
                bgTexture1.wrapMode = TextureWrapMode.Clamp;
            }
        }

    //查看离线数据记录中，指定名字标示是否已经存在
    public bool isMarkerExist(string name)
        {
            // Exact key match, unlike updateTracking, which trims both sides before comparing.
            return mMarkers.ContainsKey(name);
        }


    //添加云识别图的配置信息
    public void addCloudTarget(IMarker m, GameObject obj)
        {
            MarkerMap mObj = new MarkerMap();
            mObj.gameObject = obj;
            mObj.marker = m;

            // A second target with the same path is ignored and the first registration stays.
            if (!mMarkers.ContainsKey(m.GetPath()))
            {
                mMarkers.Add(m.GetPath(), mObj);
            }
        }


    //开启相机
    public void OpenCamera(int cameraIndex, ref int opened)
        {
            if (helper.OpenCamera(cameraIndex, 800, 480, 0)) {
                opened = 1;
            } else {
                opened = 0;
            }
        }

    //关闭相机
    public void CloseCamera()
        {
            helper.CloseCamera();
        }
    //开始捕捉
    public void StartCapture()
        {
            helper.StartCapture();
        }
    //停止捕捉
    public void StopCapture()
        {
            helper.StopCapture();
        }

    //时候有可用的网络
    public bool checkNet()
        {
            return helper.HasNetworkConnection();
        }
    
    //停止
    public void stopCapture()
        {
            helper.StopCapture();
        }

    //资源释放
    public void unloadResource()
        {
            // After this the next GetInstance builds a fresh instance and helper, so ARCore has to
            // be assigned and init called again before update is used.
            helper.UnloadResource();
            mMarkers.Clear();
            instance = null;
        }

    //每帧
    public int update()
        {
            // Always returns 0; an E_Init state is promoted to E_Tracking without a tracking step
            // that frame.
            switch (state)
            {
                case EState.E_Init:
                    {
                        state = EState.E_Tracking;
                        break;
                    }
                case EState.E_Tracking:
                    {
                        // Only this state runs the tracking step; E_Lost, E_CameraNotOpened and
                        // E_Error do nothing.
                        updateTracking();

                        break;
                    }
                case EState.E_Lost:
                    {
                        break;
                    }
                case EState.E_CameraNotOpened:
                    {
                        break;
                    }                
                default:
                    break;
            }
            return 0;
        }

    //匹配
    public void match()
        {
            helper.Match();
        }

    //重置跟踪记录
    public void reset()
        {
            helper.Reset ();
        }

    //获取跟踪状态
    public int getTrackStatus()
        {
            return helper.GetTrackingStatus();
        }

    ////加载离线数据记录
    public void addCurrentShapeImageTarget(ref int success, byte[] name, int tracking)
        {
            helper.AddShapeImageTarget(ref success, name, tracking);
        }

    //更新跟踪
    void updateTracking()
        {
            // FOV and background size are re-read each frame, so a change of screen size is picked
            // up.
            float fov_x = 0, fov_y = 0;
            helper.GetFOV(Screen.width, Screen.height, ref fov, ref fov_x, ref fov_y);
            ARCamera.fieldOfView = fov * 180.0f / (float)Math.PI;
            backGround.transform.localPosition = new Vector3(0.0f, 0.0f, this.ARCamera.farClipPlane - 10.0f);

            fov_y *= backGround.transform.localPosition.z;
            fov_x *= backGround.transform.localPosition.z;

            bgscale = new Vector3(fov_x, -fov_y, 1.0f);
            backGround.transform.localScale = bgscale;


            // isMatched and camMatIdx start at -1 and are overwritten by the helper; the
            // Markerless and MarkerSlam branches act only when isMatched is 1, and camMatIdx picks
            // the background orientation.
            int isMatched = -1;
            int[] matrixIndex = new int[10];
            int camMatIdx = -1;
            
            var width = externalTexture.width;
            var height = externalTexture.height;
            // The native side writes a comma-separated list of matched target names into this
            // buffer; Trim() keeps zero bytes, so the unused tail is cut off after decoding.
            var matchedNames = new byte[1024];


                if (Application.isMobilePlatform) {
                    // On mobile no pixel buffer is passed; the background draws from the external
                    // textures created in initBGTexture.
                    helper.GetMatchResult(IntPtr.Zero, ref width, ref height, ref camMatIdx, vmMatrixData, matchedNames , ref isMatched, matrixIndex);
                } else {
                    // PC上运行iOS程序
                    Color32[] colors = new Color32[externalTexture.width * externalTexture.height];
                    // The array is pinned so its address stays fixed while native code writes
                    // pixels into it; the handle is freed only after the upload to bgTexture1.
                    GCHandle pixelsHandle = GCHandle.Alloc (colors, GCHandleType.Pinned);
                    helper.GetMatchResult(pixelsHandle.AddrOfPinnedObject(), ref width, ref height, ref camMatIdx, vmMatrixData,matchedNames, ref isMatched, matrixIndex);
                    bgTexture1.SetPixels32(colors);
                    bgTexture1.Apply(false, false);
                    backGround.GetComponent<Renderer>().material.mainTexture = bgTexture1;
                    pixelsHandle.Free();
                }
            string resultString = Encoding.UTF8.GetString(matchedNames).TrimEnd('\0');
            // An empty result splits into one empty name, which matches no registered key unless
            // that key trims to empty.
            string[] splitStr = resultString.Split(',');

            // camMatIdx -1 hides the background for this frame; any other value shows it.
            if (camMatIdx == -1)
            {
                backGround.GetComponent<Renderer>().enabled = false;
            }
            else
            {
                backGround.GetComponent<Renderer>().enabled = true;
            }

            // camMatIdx 0 and 2 rotate the background by -90 degrees about z and build the same
            // rotation into orientation, while 1 and every other value leave both unrotated; 2 and
            // the fallback also negate both scale axes of the background.
            Matrix4x4 orientation;

           
            // 根据手机方向的不同 进行角度调整
            // 此处因为是竖屏环境因此 调整背景角度
            if (camMatIdx == 0)
            {
                backGround.transform.localScale = bgscale;
                backGround.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));

                Quaternion q;
                q = new Quaternion();
                q.eulerAngles = new Vector3(0, 0, -90);

                // orientation is the first factor of every pose product below, so the tracked
                // camera is turned the same way as the background.
                orientation = Matrix4x4.TRS(new Vector3(0, 0, 0), q, new Vector3(1, 1, 1));
                
            }
            else if (camMatIdx == 2)
            {
                backGround.transform.localScale = new Vector3(-bgscale.x, -bgscale.y, 1.0f);
                backGround.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));

                Quaternion q;
                q = new Quaternion();
                q.eulerAngles = new Vector3(0, 0, -90);

                orientation = Matrix4x4.TRS(new Vector3(0, 0, 0), q, new Vector3(1, 1, 1));
                
            }
            else if (camMatIdx == 1)
            {
                backGround.transform.localScale = bgscale;
                backGround.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                orientation = Matrix4x4.identity;
            }
            else
            {
                backGround.transform.localScale = new Vector3(-bgscale.x, -bgscale.y, 1.0f);
                backGround.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                orientation = Matrix4x4.identity;
            }

            // cw flips the y axis; it sits between orientation and the helper's matrix in every
            // pose product below.
            Matrix4x4 cw = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, new Vector3(1, -1, 1));
            Matrix4x4 mo;
            //场景更新检测到目标,并能正确识别
            #region 1to1 更新
            if (markerType == 2)

            {
                //添加或者更新物体显示
                switch (isMatched)
                {
                    // Markerless mode (markerType 2) moves only the camera: a match builds
                    // orientation * cw * slot-0 matrix * mo and applies its inverse as the camera
                    // pose, so the world stays fixed around it. Other isMatched values leave the
                    // camera where it was.
                    case 1:
                        {
                            Quaternion q;
                            q = new Quaternion();
                            q.eulerAngles = new Vector3(-90, 0, 180);
                            // mo rotates by (-90, 0, 180) degrees and negates z.
                            mo = Matrix4x4.TRS(new Vector3(0.0f, 0.0f, 0.0f), q, new Vector3(1, 1, -1));

                           
                            Matrix4x4 temp = new Matrix4x4();
                            PrineVikUtils.getMatrix(0, vmMatrixData, ref temp);

                            Matrix4x4 mat = orientation * cw * temp * mo;

                            //相机矩阵反转
                            mat = mat.inverse;


                            Vector3 pos = PrineVikUtils.GetPosition(mat);
                            ARCamera.transform.position = pos;
                            ARCamera.transform.rotation = PrineVikUtils.GetRotation(mat);
                            // This scale is replaced by the front or back camera scale at the end
                            // of the method.
                            ARCamera.transform.localScale = PrineVikUtils.GetScale(mat);



                            // Runs after the camera pose is set, so cameraToWorldMatrix below
                            // already uses this frame's pose.
                            if (isReplaceObject == 1)
                            {
                                isReplaceObject = 0;

                                // Values 16 to 18 follow slot 0's sixteen entries and are read
                                // here as a point in camera space.
                                float px = (float)vmMatrixData[16] ;
                                float py = (float)vmMatrixData[17];
                                float pz = (float)vmMatrixData[18];

                                // OpenGL to Unity
                                Vector4 p = new Vector4(px, py, pz, 1.0f);
                                p = ARCamera.cameraToWorldMatrix * p;
                                // w is 1 so the matrix's translation applies; Set3DPos keeps only
                                // x, y and z.
                                ARCore.Set3DPos(p);
                            }

                            break;
                        }
                }
                // Called on every frame, matched or not; PrineVikBase only acts when the code
                // changes.
                ARCore.UpdateTracking(isMatched);
            }
            #endregion
            #region k2m 更新
            else if (markerType == 3)
            {
                // MarkerSlam mode (markerType 3): every marker starts the frame as not found, so
                // one missing from this frame's names is deactivated below.
                foreach (KeyValuePair<string, MarkerMap> markerMap in mMarkers)
                {
                    markerMap.Value.find = false;
                }
                switch (isMatched)
                {
                    case 1:
                        {
                            // Every name uses the slot 0 matrix and each match overwrites the
                            // camera pose, so with several names the last matched one decides
                            // where the camera ends up.
                            for (int k = 0; k < splitStr.Length; k++) {
                                Matrix4x4 Atemp = new Matrix4x4();
                                PrineVikUtils.getMatrix(0, vmMatrixData, ref Atemp);

                                foreach (KeyValuePair<string, MarkerMap> markerMap in mMarkers) {
                                        if (String.Equals(markerMap.Key.Trim(), splitStr[k].Trim()))
                                        {

                                            // A key match without a game object still ends the
                                            // search for that name but leaves find false.
                                            if (markerMap.Value.gameObject != null)
                                            {

                                                markerMap.Value.find = true;
                                                Quaternion q;
                                                q = new Quaternion();
                                                q.eulerAngles = new Vector3(-90, 0, 180);
                                                mo = Matrix4x4.TRS(new Vector3(0.0f, 0.0f, 0.0f), q, new Vector3(1, 1, -1));

                                            Matrix4x4 mat = orientation * cw * Atemp * mo;
                                                //相机矩阵反转
                                                mat = mat.inverse;


                                                Vector3 pos = PrineVikUtils.GetPosition(mat);

                                            // The matched object is reset to the origin with unit
                                            // scale; only the camera carries the pose.
                                            markerMap.Value.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                                            markerMap.Value.gameObject.transform.eulerAngles = new Vector3(0, 0, 0);
                                            markerMap.Value.gameObject.transform.localScale = new Vector3(1, 1, 1);
                                                ARCamera.transform.position = pos;
                                                ARCamera.transform.rotation = PrineVikUtils.GetRotation(mat);
                                                ARCamera.transform.localScale = PrineVikUtils.GetScale(mat);
                                        }
                                            break;
                                        }
                                    }
                            }
                            break;
                        }
                }

                // Each marker gets its final flag once per frame.
                foreach (KeyValuePair<string, MarkerMap> markerMap in mMarkers)
                {
                    markerMap.Value.marker.SetActive(markerMap.Value.find);
                }
            }
            #endregion
            #region SMarker 更新
            else if (markerType == 1)
            {

                // Image mode (markerType 1): mo here also moves 1 along z and rotates only about
                // x, unlike the other modes.
                Quaternion q;
                q = new Quaternion();
                q.eulerAngles = new Vector3(-90, 0, 0);
                mo = Matrix4x4.TRS(new Vector3(0.0f, 0f, 1f), q, new Vector3(1, 1, -1));

                // The first matched name anchors the camera; cameraMatrix keeps that pose
                // uninverted so later markers can be placed relative to the anchor.
                bool cameraAnchored = false;
                Matrix4x4 cameraMatrix = Matrix4x4.identity;
                foreach (KeyValuePair<string, MarkerMap> markerMap in mMarkers)
                {
                    markerMap.Value.find = false;
                }

                for (int i = 0; i < splitStr.Length; i++)
                {
                    Matrix4x4 temp = new Matrix4x4();
                    // Name i is paired with index i of the helper's result.
                    PrineVikUtils.getMatrix(i, vmMatrixData, ref temp);
                    foreach (KeyValuePair<string, MarkerMap> markerMap in mMarkers)
                    {
                        // Keys and names are compared after trimming, so spaces around names in
                        // the helper's list do not stop a match.
                        if (String.Equals(markerMap.Key.Trim(), splitStr[i].Trim()))
                        {
                            if (markerMap.Value.gameObject != null)
                            {
                                markerMap.Value.find = true;

                                if (!cameraAnchored)
                                {
                                    cameraAnchored = true;
                                    // The camera takes the inverse pose and the anchor marker sits
                                    // at the origin, so the anchor defines the world origin.
                                    Matrix4x4 mat = orientation * cw * temp * mo;
                                    cameraMatrix = mat;
                                    //相机矩阵反转
                                    mat = mat.inverse;

                                    Vector3 pos = PrineVikUtils.GetPosition(mat);
                                    ARCamera.transform.position = pos;
                                    ARCamera.transform.rotation = PrineVikUtils.GetRotation(mat);
                                    markerMap.Value.gameObject.transform.localPosition = new Vector3(0f, 0.0f, 0.0f);
                                    markerMap.Value.gameObject.transform.eulerAngles = new Vector3(0, 0, 0);
                                }
                                else
                                {
                                    Matrix4x4 mat = orientation * cw * temp * mo;
                                    // Left-multiplying by the anchor's inverse expresses this
                                    // marker's pose relative to the anchor; it is written to the
                                    // object's local position and rotation.
                                    mat = cameraMatrix.inverse * mat;
                                    Vector3 pos = PrineVikUtils.GetPosition(mat);
                                    markerMap.Value.gameObject.transform.localPosition = pos;
                                    markerMap.Value.gameObject.transform.localRotation = PrineVikUtils.GetRotation(mat);


                                }

                                // With the front camera the object is mirrored on x in both
                                // camMatIdx branches; the back camera gets unit scale.
                                if (isFrontCamera)
                                {
                                    if (camMatIdx == 0 || camMatIdx == 2)
                                    {
                                        markerMap.Value.gameObject.transform.localScale = new Vector3(-1, 1, 1);
                                    }
                                    else
                                    {
                                        markerMap.Value.gameObject.transform.localScale = new Vector3(-1, 1, 1);
                                    }
                                }
                                else
                                {
                                    markerMap.Value.gameObject.transform.localScale = new Vector3(1, 1, 1);
                                }

                            }
                            // Stops at the first key that matches the name, whether or not it has
                            // a game object.
                            break;
                        }
                    }
                }

                foreach (KeyValuePair<string, MarkerMap> markerMap in mMarkers)
                {
                    markerMap.Value.marker.SetActive(markerMap.Value.find);
                }
            }
            #endregion
            // Applied in every mode after the poses above, so it overrides any scale set from
            // GetScale: the front camera is flipped on y when camMatIdx is 0 or 2 and on x
            // otherwise.
            if (isFrontCamera)
            {
                if (camMatIdx == 0 || camMatIdx == 2)
                {
                    ARCamera.transform.localScale = new Vector3(1, -1, 1);
                }
                else
                {
                    ARCamera.transform.localScale = new Vector3(-1, 1, 1);
                }
            }
            else
            {
                ARCamera.transform.localScale = new Vector3(1, 1, 1);
            }
        }


    //获取云投信息[已经放弃使用]
    public int getCloudInfo(ref string url, ref string name, ref string matadata)
        {
            // A new one-element char array holds '\0', so each Split below cuts the decoded text
            // at the first zero byte.
            char[] splitStr = new char[1];

            byte[] urlBytes = new byte[1024];
            byte[] nameBytes = new byte[1204];
            byte[] metadataBytes = new byte[1024];

            // Starts at 1; the outputs stay empty unless the helper sets it to 0, and the value is
            // returned either way.
            int cloudtargetenable = 1;
            url = "";
            name = "";
            matadata = "";


            helper.GetNewCloudTarget(ref cloudtargetenable, urlBytes, nameBytes, metadataBytes);
            if (cloudtargetenable == 0)
            {
                // Each buffer is decoded in full; the split below drops the zero padding.
                url = Encoding.UTF8.GetString(urlBytes);
                name = Encoding.UTF8.GetString(nameBytes);
                matadata = Encoding.UTF8.GetString(metadataBytes);

                string[] split1 = url.Split(splitStr);
                string[] split2 = name.Split(splitStr);
                string[] split3 = matadata.Split(splitStr);

                url         = split1[0];
                name        = split2[0];
                matadata    = split3[0];
            }
            return cloudtargetenable;
        }

    //设置云投信息AK和SK
    public void setUser(string accessKey, string sercetKey, bool useCloud)
        {
            // The flag reaches the helper as 1 or 0.
            helper.SetUser(accessKey, sercetKey, useCloud ? 1 : 0);
        }

    //设置是否启动扩展追踪
    void useExentsionTracking (bool use) {
            helper.EnabledExtensionTracking (use);
        }

    //添加图片转图片的目标类
    void addTarget(Image2ImageTarget image2ImageTarget)
        {
            // Objects without an IMarker component are skipped without a message.
            var behaviour = image2ImageTarget.ImageTarget.GetComponent(typeof(IMarker));
            if(behaviour != null)
            {
                IMarker marker = behaviour as IMarker;

                // imageUrl is the key, so a second target with the same URL is only warned about
                // and never reaches the helper.
                if (mMarkers.ContainsKey(image2ImageTarget.imageUrl))
                {
                    Debug.LogWarning("marker is exist!!!" + image2ImageTarget.imageUrl);
                    return;
                }
                //添加视野图片到标记并设置跟踪
                if (image2ImageTarget.imagedata.Length != 0)
                {
                    // Targets with empty data are neither sent nor registered; ImageType sends
                    // decoded pixels with their size, any other type sends the raw bytes and
                    // binarySize.
                    if (image2ImageTarget.type == Image2ImageTarget.targetType.ImageType)
                    {
                        helper.AddImageTarget(image2ImageTarget.imageUrl, image2ImageTarget.imagedata, image2ImageTarget.imagewidth, image2ImageTarget.imageheight);
                    }
                    else
                    {
                        helper.AddImageBinaryTarget(image2ImageTarget.imageUrl, image2ImageTarget.imagedata, image2ImageTarget.binarySize);
                    }

                    // Registered only after the helper call, under the same imageUrl the helper
                    // was given.
                    MarkerMap mObj = new MarkerMap();
                    mObj.gameObject = image2ImageTarget.ImageTarget;
                    mObj.marker = marker;
                    mMarkers.Add(image2ImageTarget.imageUrl, mObj);
                }
            }

           
        }

    //添加图片转图片的目标数组类
    public void addTargets(List<Image2ImageTarget> image2ImageTarget)
    {
        // FinishAddImageTargets is called once after the loop, even for an empty list.
        foreach(Image2ImageTarget m in image2ImageTarget)
        {
            addTarget(m);
        }

        helper.FinishAddImageTargets();
    }

    //存储目标图片的跟踪信息
    public void saveImageTargetDescriptor(string path)
        {
            helper.saveImageTargetDescriptor(path);
        }

    //从字典中删除和appengine和场景窗口的图片
    public void removeTarget (string targetName) {
            // targetName must be a key of mMarkers, since the indexer throws KeyNotFoundException
            // otherwise; the scene object is destroyed at once, then the entry and the helper's
            // target are removed.
            GameObject.DestroyImmediate(mMarkers[targetName].gameObject);
            mMarkers.Remove(targetName);

            helper.RemoveImageTarget(targetName);
        }

    //开始Markerless无标识定位
    public void startMarkerlessTracking() {
            // Setting isReplaceObject lets the next Markerless match place markerlessParent again.
            helper.StartMarkerlessTracking(ref markerlessErrorCode);
            isReplaceObject = 1;
        }

    //重置Markerless无标识定位
    public void resetMarkerless() {
            helper.ResetMarkerless(ref markerlessErrorCode);
            isReplaceObject = 1;
            // Passing -1 reports tracking as lost, which hides the Markerless children if the last
            // code was different.
            ARCore.UpdateTracking(-1);
        }

    //开始评估
    public void startProfile() {
            helper.StartProfile();
        }

    //结束评估
    public void stopProfile() {
            helper.StopProfile();
        }

    //设置 APP Key
    public void setAPPKey(string appKey,ref int result) {
            // result is written by the helper; PrineVikBase treats 1 as success.
            helper.SetAPPKey(appKey, ref result);
        }

    //获取当前画面图像
    public CameraImage GetCameraImage()
        {
            // Fills the stored struct in place and returns a copy; the pixel array is shared
            // between every copy. Without an array the first call only reports the size.
            if (cameraImage.pixel == null)
            {
                _helper.GetCameraImage(null, ref cameraImage.width, ref cameraImage.height, ref cameraImage.stride, ref cameraImage.pixelFormat);
                // stride 2560 and height 480 give 1,228,800 bytes; the array is kept as is on
                // later calls, since it is only allocated while null.
                cameraImage.pixel = new byte[cameraImage.stride * cameraImage.height];
            }
            _helper.GetCameraImage(cameraImage.pixel, ref cameraImage.width, ref cameraImage.height, ref cameraImage.stride, ref cameraImage.pixelFormat);
            return cameraImage;
        }
}
