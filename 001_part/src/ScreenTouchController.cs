/*
 * Lets one finger spin the car about its Y axis and shift it along its local Y, and two fingers
 * pinch-scale it between 0.1 and 100, ignoring gestures that began over UI or other raycast
 * targets. IsPointerOverUIObject sets isObjectTouch on a touch's first frame, and it holds until a
 * single touch ends; lastSinglePoint and pinchDistance carry the previous frame's finger
 * positions.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenTouchController : MonoBehaviour {
    public GameObject car;
    
    /// <summary>
    /// Zero until the first single touch begins; Moved frames skip moving the car while it is zero.
    /// </summary>
    Vector3 lastSinglePoint;
    float angleDelta = 0;
    private float pinchDistance = 0;
    private bool isObjectTouch = false;
    private float factor = 0.001f;

    // Use this for initialization
    void Start () {
        // Degrees per pixel, so a drag across the screen width less 80 px turns 360°; a width of
        // 1080 gives 0.36° per pixel.
        this.angleDelta = 360f / (Screen.width - 80);
    }
    
    // Update is called once per frame
    void Update () {
        // 判断触点数量为单点触碰
        if (!this.IsPointerOverUIObject()) {
            if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
            {
                lastSinglePoint = Input.GetTouch (0).position;
            }
        
            else if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (lastSinglePoint != Vector3.zero) {
                    float dx = Input.GetTouch (0).position.x - lastSinglePoint.x;
                    float dy = Input.GetTouch (0).position.y - lastSinglePoint.y;

                    Transform ctr =  car.GetComponent<Transform> ();
                    // A 100 px drag right at 0.36° per pixel turns -36° about Y; 100 px up moves
                    // the car 0.5 units along its local Y.
                    ctr.Rotate(0,-angleDelta * dx,0);
                    ctr.Translate(new Vector3(0, dy * 0.005f,0));
                }
                lastSinglePoint = Input.GetTouch (0).position;
        
            }
            // 判断触点数量为双点触碰
            else if (Input.touchCount == 2 && (Input.GetTouch(0).phase ==TouchPhase.Began ||
                Input.GetTouch(1).phase == TouchPhase.Began )) {
                // 设置双点移动距离
                pinchDistance =Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
            }
        
            // 双点触碰移动时
            else if (Input.touchCount ==2 &&(Input.GetTouch(0).phase ==TouchPhase.Moved ||
                Input.GetTouch(1).phase ==TouchPhase.Moved)) {
                
                Transform ctr =  this.car.GetComponent<Transform> ();
                // Large models change size ten times faster per pixel: a 50 px spread adds 0.05
                // above scale 1, 0.005 at or below it.
                if (ctr.localScale.x > 1) {
                    factor = 0.001f;
                } else {
                    factor = 0.0001f;
                }
                float distance = Vector2.Distance(Input.GetTouch(0).position,Input.GetTouch (1).position);
                // Measured from the last frame's distance, so each frame adds only its own change.
                float pinch = distance - pinchDistance ;
                pinchDistance = distance;
                ctr.localScale = ctr.localScale + new Vector3(pinch * factor,pinch * factor,pinch * factor);
                
                // Only x is checked, and all three axes are set together so the model stays
                // uniform.
                if(ctr.localScale.x < 0.1)
                {
                	ctr.localScale = new Vector3(0.1f,0.1f,0.1f);
                
                }else if(ctr.localScale.x > 100)
                {
                	ctr.localScale = new Vector3(100,100,100);
                }
            }
        }
        // Runs even over UI, so the next single touch re-tests what it starts on.
        if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended) {
            isObjectTouch = false;
        }
    }

    /// <summary>
    /// Sets a fixed scale of 2, whatever the pinch left.
    /// </summary>
    public void zoomOut(){
        Transform ctr =  this.car.GetComponent<Transform> ();
        ctr.localScale = new Vector3 (2f, 2f, 2f);
    }

    /// <summary>
    /// Starts from a zero-size box at the world origin, so the union of child renderer bounds
    /// always contains the origin.
    /// </summary>
    public Bounds Calculate(GameObject gameObject)
    {
        // 新建包围盒数据，包围盒中心在原心(0,0,0)
        Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);

        // 包围盒的大小应根据不同3D物体获取相应的占用大小来确定
        Renderer[] renders = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer render in renders)
        {
            bounds.Encapsulate(render.bounds); // 通过不断包含render进来，扩展整个Render占用的体积
        }

        return bounds;
    }

    /// <summary>
    /// Raycasts only against this canvas's GraphicRaycaster, so the canvas must carry one; any hit
    /// counts.
    /// </summary>
    public bool IsPointerOverUIObject(Canvas canvas, Vector2 screenPosition)
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = screenPosition;
        var uiRaycast = canvas.gameObject.GetComponent<GraphicRaycaster>();
        List<RaycastResult> results = new List<RaycastResult>();
        uiRaycast.Raycast(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    public bool IsPointerOverUIObject()
    {
        // 判断触点数量为单点触碰
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);

        // The check is made only on a single touch's first frame; later frames reuse the stored
        // answer.
        if (Input.touchCount == 1 && Input.GetTouch (0).phase == TouchPhase.Began) {

            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            List<RaycastResult> results = new List<RaycastResult>();

            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

            // Starting at 1 lets one other hit pass besides door and shadow hits: 3 hits with one
            // door gives 3 - 2 = 1 and blocks, 2 hits with one door gives 0 and does not.
            int doorCount = 1;
            foreach (RaycastResult rr in results) {
                if (rr.gameObject.name.StartsWith ("door") || rr.gameObject.name.StartsWith ("shadow")) {
                    doorCount++;
                }
            }
            isObjectTouch = (results.Count - doorCount) > 0;
        }
        return isObjectTouch;
    }

    /// <summary>
    /// Waits 0.2 s via Invoke before checking the car's position.
    /// </summary>
    public void fixModelCarDistance(){
        this.Invoke ("delayFixCarPostion",0.2f);
    }

    void delayFixCarPostion(){
        Transform ctr =  this.car.GetComponent<Transform> ();
        // When the world z is above -4, moves the car 4 units down and 4 back along its own axes.
        if (ctr.position.z > -4) {
            ctr.Translate (new Vector3(0, - 4f, - 4f));
        }
    }
}
