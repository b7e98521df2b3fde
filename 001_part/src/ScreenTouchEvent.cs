/*
 * On a press, casts a ray from the main camera through the pointer and, when exactly one touch is
 * in its first frame with a tap count of 1, sends doorClickedHandler to the object whose collider
 * was hit.
 */
using UnityEngine;

public class ScreenTouchEvent : MonoBehaviour {
    // Use this for initialization
    void Start () {
    }
    
    // Update is called once per frame
    void Update () {

        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            // 判断触点数量为单点触碰
            if (Physics.Raycast(ray,out hit) && Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    if(Input.GetTouch (0).tapCount == 1){
                        hit.collider.gameObject.SendMessage ("doorClickedHandler");
                    }
                }
            }
        }
    }
}
