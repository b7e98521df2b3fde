/*
 * Swings one door: a short single-finger tap on it toggles isOpen and plays a 1-second DOTween
 * rotation about local Y, to 90° open or 0° shut, and CardCarHandler can send openDoor and
 * closeDoor too. Pointer down records time, position and finger count, pointer up judges the tap,
 * and leaving the door clears the record.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class LeftDoorTouchEnevt : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerExitHandler {
    private float lastDownTime;
    private Vector2 position;
    private bool isSingleTap;

    /// <summary>
    /// openDoor and closeDoor set this, whether called by a tap or by SendMessage.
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
        // Stops an opening still running so the close tween does not fight it.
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
        // A tap counts only if one finger was down at press, it lasted under 1 s and moved under 5
        // px: a 0.4 s press drifting 3 px toggles, a 6 px drag does not.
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
        lastDownTime = 0f;
        position = Vector2.zero;
        isSingleTap = false;
    }
}
