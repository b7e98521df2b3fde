/*
 * Recolours the car body from a numbered preset: changeColor parses the index string, looks up a
 * fixed RGB colour and writes it into the first shared material of carbody's MeshRenderer.
 */
using UnityEngine;

public class changeCarColor : MonoBehaviour {
    public GameObject carbody;

    // Use this for initialization
    void Start () {
    }
    
    // Update is called once per frame
    void Update () {
    }

    public void changeColor(string colorIndex){
        if(carbody != null && carbody.GetComponent<MeshRenderer>() != null)
        {
            Material[] mats = carbody.GetComponent<MeshRenderer> ().sharedMaterials;
            if (mats != null) {
                // Editing a shared material changes every renderer that uses it, not only carbody.
                mats [0].color = getColorWithIndex (colorIndex);
            }
        }
    }

    Color getColorWithIndex(string colorIndex){
        Color c = new Color(55f/255,0f,0f,1f);
        // int.Parse throws on non-numeric text; numbers outside 1 to 6 fall to the default, which
        // keeps the preset 1 colour.
        switch (int.Parse(colorIndex)) {
        case 1:
                c = new Color(55f/255,0f,0f,1f);
            break;
        case 2:
                c = new Color(0,15f/255,71f/255,1f);
            break;
        case 3:
                c = new Color(228f/255,219f/255,201f/255,1f);
            break;
        case 4:
                c = new Color(181f/255,64f/255,0,1f);
            break;
        case 5:
                c = new Color(0.167f,0.206f,0.214f,1f);
            break;
        case 6:
                c = new Color(0,0,0,1f);
            break;
        default:
            break;
        }
        return c;
    }
}
