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
    /// Tracks taps only; SendMessage open and close leave it unchanged.
    /// </summary>
    public bool isOpen;

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
    }

    public void openDoor(){
        // Opens to -90° about local Y in 1 s.
        transform.DOLocalRotate(new Vector3(0,-90,0),1,RotateMode.FastBeyond360);
    }

    public void closeDoor(){
        // Stops an opening in progress before turning back.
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
