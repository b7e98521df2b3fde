/*
 * Relays a click on this UI element to targetCar as a doorTouchHandler message, which
 * CardCarHandler answers by opening or closing all four doors, and swaps the toggle's picture
 * between two textures loaded from Resources in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CarDoorTouchedHandler : MonoBehaviour, IPointerClickHandler {
    public GameObject targetCar;
    public Toggle toggleBtn;

    private Texture2D imgOpen;
    private Texture2D imgClose;

    private float lastDownTime;
    private Vector2 position;
    private bool isSingleTap;

    // Use this for initialization
    void Start () {
        imgOpen = Resources.Load<Texture2D>("door_open@2x");
        imgClose = Resources.Load<Texture2D>("door_close@2x");
    }
    
    // Update is called once per frame
    void Update () {

    }

    void doorClickedHandler(){
        targetCar.SendMessage ("doorTouchHandler");
    }

    public void OnPointerClick(PointerEventData eventData){
        doorClickedHandler ();
    }

    /// <summary>
    /// Shows the open picture when the toggle is off and the close picture when it is on; both
    /// textures come from Start, so it must have run first.
    /// </summary>
    public void onValueChange(){
        if (toggleBtn.isOn == false) {
            toggleBtn.targetGraphic.GetComponent<Image>().sprite = Sprite.Create(imgOpen,new Rect(0,0,imgOpen.width,imgOpen.height),Vector2.zero);
        } else {
            toggleBtn.targetGraphic.GetComponent<Image>().sprite = Sprite.Create(imgClose,new Rect(0,0,imgClose.width,imgClose.height),Vector2.zero);
        }
    }
}
