using UnityEngine;

// class to save snow depths from camera to PNG
public class Save : MonoBehaviour
{
    public RenderTexture target;
    public Camera cam;
    private RenderTexture color;
    private RenderTexture depth;

    public Material mat;

    public RenderTexture teset2;
    public bool save;

    private void Start()
    {
        // creates render textures (8k resolution)
        color = new RenderTexture(8192, 8192, 0, RenderTextureFormat.Default);
        depth = new RenderTexture(8192, 8192, 0, RenderTextureFormat.Depth);
        // Makes the camera render a depth texture that shaders can sample.
        cam.depthTextureMode = DepthTextureMode.Depth;
    }

    // method to write render texture to PNG
    private void SaveTo(RenderTexture t)
    {
        // ReadPixels reads from the active render texture, which is reset afterwards.
        RenderTexture.active = t;
        Texture2D Image = new Texture2D(t.width, t.height, TextureFormat.RGBA32, false);
        Image.ReadPixels(new Rect(0, 0, t.width, t.height), 0, 0);
        Image.Apply();
        RenderTexture.active = null;
        var Bytes = Image.EncodeToPNG();
        // Every save overwrites the same file.
        System.IO.File.WriteAllBytes(Application.persistentDataPath + "/SnowDepth.png", Bytes);
        Destroy(Image);
    }

    /// <summary>
    /// Each frame, target is run through mat with color as _DepthTex, so the result builds on the
    /// previous frame.
    /// </summary>
    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // set shader source
        mat.SetTexture("_DepthTex", color);
        // temporary texture with snow snader
        RenderTexture temp = RenderTexture.GetTemporary(8192, 8192);
        // copy target rendertexyure with snow material
        Graphics.Blit(target, temp, mat);
        // Goes through temp because color is both the shader input and the output.
        Graphics.Blit(temp, color);
        RenderTexture.ReleaseTemporary(temp);
        // for debugging or testing purposes: save render texture as PNG
        if (save)
        {
            // The flag is cleared first so each request writes one PNG.
            save = false;
            SaveTo(color);
        }
    }

    private void Update()
    {
    }

    // The 8k render textures are released with the component.
    private void OnDestroy()
    {
        color.Release();
        depth.Release();
    }
}
