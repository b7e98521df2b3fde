using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

/// <summary>
/// One door's hinge. A single short tap toggles it, and CardCarHandler also calls openDoor and
/// closeDoor directly.
/// </summary>
public class LeftBackDoorTouchEvent : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerExitHandler {
    private float lastDownTime;
    private Vector2 position;
    private bool isSingleTap;

    /// <summary>
    /// Set by openDoor and closeDoor, so taps and all-door commands keep it in step.
    /// </summary>
    public bool isOpen;
    
    // Use this for initialization
    void Start () {
    }
    
    // Update is called once per frame
    void Update () {

    }

    public void openDoor(){
        isOpen = true;
        // Rotates to -90° about local Y over 1 s, the short way from wherever a closing left it.
        transform.DOLocalRotate(new Vector3(0,-90,0),1,RotateMode.Fast);
    }

    public void closeDoor(){
        isOpen = false;
        // Stops any running open tween so it cannot fight the close.
        transform.DOKill ();
        // The open door reads back as 270°, so only the short way turns it back by 90°.
        transform.DOLocalRotate (new Vector3 (0, 0, 0), 1, RotateMode.Fast);
    }

    public void OnPointerDown(PointerEventData eventData)  
    {
        isSingleTap = Input.touchCount == 1;
        lastDownTime = Time.time;
        position = eventData.position;
    }


    public void OnPointerUp(PointerEventData eventData)  
    {
        float touchTime = Time.time - lastDownTime;
        float distance = Vector2.Distance(eventData.position,position);
        // Counts as a tap only if one touch was down at the press, it lasted under 1 s, and it
        // moved under 5 pixels.
        if (isSingleTap && touchTime < 1.0f && Mathf.Abs(distance) < 5) {
            this.isOpen = !this.isOpen;
            if (this.isOpen) {
                this.openDoor();

            }else{
                this.closeDoor();
            }
        }
        // After the reset, a release without a fresh press fails the time test.
        isSingleTap = false;
        lastDownTime = 0f;
        position = Vector2.zero;
    }

    public void OnPointerExit(PointerEventData eventData)  
    {
        // Sliding off the door cancels the pending tap.
        lastDownTime = 0f;
        position = Vector2.zero;
        isSingleTap = false;
    }
}
