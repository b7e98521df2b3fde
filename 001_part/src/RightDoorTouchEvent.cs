using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

/// <summary>
/// Door toggled by a single tap, or by CardCarHandler through openDoor and closeDoor.
/// </summary>
public class RightDoorTouchEvent : MonoBehaviour ,IPointerDownHandler,IPointerUpHandler,IPointerExitHandler{
    private float lastDownTime;
    private Vector2 position;
    private bool isSingleTap;

    /// <summary>
    /// Follows the door: SendMessage open and close set it as taps do.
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
        // Opens to -90° about local Y in 1 s, the short way from a half-closed door too.
        transform.DOLocalRotate(new Vector3(0,-90,0),1,RotateMode.Fast);
    }

    public void closeDoor(){
        isOpen = false;
        // Stops an opening in progress before turning back.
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
        // A tap is one touch, shorter than 1 s, moving less than 5 pixels.
        if (isSingleTap && touchTime < 1.0f && Mathf.Abs(distance) < 5) {
            this.isOpen = !this.isOpen;
            if (this.isOpen) {
                this.openDoor();

            }else{
                this.closeDoor();
            }
        }
        // Cleared so a later release cannot reuse this press.
        isSingleTap = false;
        lastDownTime = 0f;
        position = Vector2.zero;
    }

    public void OnPointerExit(PointerEventData eventData) 
    {
        // Leaving the door discards the pending tap.
        lastDownTime = 0f;
        position = Vector2.zero;
        isSingleTap = false;
    }
}
