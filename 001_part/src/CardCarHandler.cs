/*
 * Turns each door-touch message into one all-door command: a single flag remembers whether the
 * last command was open or close, and each call flips it and sends openDoor or closeDoor to the
 * four door objects, whose own components run the rotation.
 */
using UnityEngine;

public class CardCarHandler : MonoBehaviour {
    public GameObject rightFrontDoor;
    public GameObject leftFrontDoor;
    public GameObject rightBackDoor;
    public GameObject leftBackDoor;
    /// <summary>
    /// Starts false, so the first touch opens; it tracks commands sent, not the doors themselves,
    /// which can also be tapped one by one.
    /// </summary>
    bool doorIsOpenning;

    // Use this for initialization
    void Start () {
        doorIsOpenning = false;
    }
    
    // Update is called once per frame
    void Update () {
    }

    void doorTouchHandler(){
        if (doorIsOpenning){
            Debug.Log ("Door touch event closeDoor");
            doorIsOpenning = false;
            closeAllDoors ();
        } else {
            Debug.Log ("Door touch event openDoor");
            doorIsOpenning = true;
            openAllDoors ();
        }
    }

    void openAllDoors(){
        Debug.Log ("Door touch event openDoor");
        leftBackDoor.SendMessage ("openDoor");
        leftFrontDoor.SendMessage ("openDoor");
        rightBackDoor.SendMessage ("openDoor");
        rightFrontDoor.SendMessage ("openDoor");
    }

    void closeAllDoors(){
        Debug.Log ("Door touch event closeDoor");
        leftBackDoor.SendMessage ("closeDoor");
        leftFrontDoor.SendMessage ("closeDoor");
        rightBackDoor.SendMessage ("closeDoor");
        rightFrontDoor.SendMessage ("closeDoor");
    }
}
