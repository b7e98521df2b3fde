/*
 * Drives one rear door: openDoor turns it to 90° about local Y and closeDoor back to 0°, each over
 * 1 s with DOTween, whether called by a tap here or by a CardCarHandler message. The pointer
 * handlers share lastDownTime, position and isSingleTap to tell a tap from a drag or a pinch.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class RightBackDoorTouchEvent : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerExitHandler {
    private float lastDownTime;
    private Vector2 position;
    private bool isSingleTap;

    /// <summary>
    /// Kept by openDoor and closeDoor, so it follows taps and all-door commands alike.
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
        transform.DOLocalRotate(new Vector3(0,90,0),1,RotateMode.FastBeyond360);
    }

    public void closeDoor(){
        isOpen = false;
        // Kills any running open tween first so the two rotations do not overlap.
        transform.DOKill ();
        transform.DOLocalRotate (new Vector3 (0, 0, 0), 1, RotateMode.FastBeyond360);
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
        // Only a press made with one finger, held under 1 s and moved less than 5 px flips the
        // state; a two-finger press that starts here never does.
        if (isSingleTap && touchTime < 1.0f && Mathf.Abs(distance) < 5) {
            this.isOpen = !this.isOpen;
            if (this.isOpen) {
                this.openDoor();

            }else{
                this.closeDoor();
            }
        }
        isSingleTap = false;
        lastDownTime = 0f;
        position = Vector2.zero;
    }

    public void OnPointerExit(PointerEventData eventData)  
    {
        // Clearing the record means a press that slides off the door cannot toggle it on release.
        lastDownTime = 0f;
        position = Vector2.zero;
        isSingleTap = false;
    }
}
