using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screenshot helper; Start and Update do nothing.
/// </summary>
public class CommandBufferBlur : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Copies the rect from the active render target into an RGB24 texture, saves it as a PNG under
    /// the data path and returns the texture.
    /// </summary>
    public Texture2D CaptureScreenshot2(Rect rect)
    {
        Texture2D screenshot = new Texture2D((int)rect.width,(int) rect.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(rect, 0, 0);
        screenshot.Apply();
        byte[] bytes = screenshot.EncodeToPNG();
        string filename = Application.dataPath + "/Screenshot.png";
        File.WriteAllBytes(filename, bytes);
        Debug.Log(string.Format("截屏了一张图片: {0}", filename));

        return screenshot;
    }
    
}
