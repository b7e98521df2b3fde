/*
 * Captures one frame from the attached camera and saves it as a PNG. The camera renders into a
 * temporary screen-sized RenderTexture whose pixels are read, encoded and written over a fixed
 * file in persistentDataPath. The camera is then restored and the path is handed to the platform
 * helper.
 */
using UnityEngine;
using System.IO;

/**
* 屏幕截图基类
**/
public class ScreenCaptureBase : MonoBehaviour
{
    /**
    * 截图
    **/
    public void TakeScreenshot()
    {
        int width = Screen.width, height = Screen.height;

        Camera cam = GetComponent<Camera>();
        RenderTexture rt = new RenderTexture(width, height, 24);
        cam.targetTexture = rt;
        Texture2D screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);
        // ReadPixels reads from RenderTexture.active, so the camera's target must be active before
        // Render and ReadPixels.
        RenderTexture.active = cam.targetTexture;
        cam.Render();
        screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        screenshot.Apply();
        
        byte[] bytes = screenshot.EncodeToPNG();
        DestroyImmediate(screenshot);

        string filePath = Path.Combine(Application.persistentDataPath, "PrineVik_Screenshot.png");
        Debug.Log("SaveScreenshot filePath = " + filePath);
        // Each capture replaces the previous file of the same name.
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        File.WriteAllBytes(filePath, bytes);

        // Clearing the target lets the camera draw to the screen again.
        cam.targetTexture = null;
        RenderTexture.active = null;
        DestroyImmediate(rt);

        PrineVik.GetInstance().helper.SaveScreenshot(filePath);

    }
}
