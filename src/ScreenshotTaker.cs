/*
 * Takes a snapshot of the RawImage on this object and turns it upright. A wide image gets a
 * quarter turn whose direction depends on platform and camera from CallStateHandler, a tall one a
 * half turn, and rear-camera images are then mirrored. The result goes to PicturesRoaster. In
 * local mode with a CallApp it is shown and a screenshot order is sent; otherwise it is only
 * stored. It is saved in both cases.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotTaker : MonoBehaviour
{

   /// <summary>
   /// Fetched in Start, so Screenshot must not be called before this component has started.
   /// </summary>
   private RawImage source;

   public PicturesRoaster picturesRoaster;
   public bool local =false;
   public CallApp callApp;

   [SerializeField] CallStateHandler stateHandler;
    
    void Start(){
         source = GetComponent<RawImage>();
    }

    /// <summary>
    /// Mirrors horizontally into a new texture: with width 4, the pixel at x = 0 lands at x = 3.
    /// </summary>
    Texture2D FlipTexture(Texture2D original)
    {
        Texture2D flipped = new Texture2D(original.width, original.height);
        for (int x = 0; x < flipped.width; x++)
        {
            for (int y = 0; y < flipped.height; y++)
            {
                flipped.SetPixel(flipped.width-x-1, y, original.GetPixel(x, y));
            }
        }
        flipped.Apply();
        return flipped;
    }

    /// <summary>
    /// Without the flag each source pixel (i, j) goes to column h - 1 - j, row i of a texture h
    /// wide and w tall. With the flag the source array is read backwards, adding a half turn, so
    /// the two settings give opposite quarter turns. For w = 3, h = 2, source (0, 0) fills index 1
    /// and (0, 1) fills index 0.
    /// </summary>
    Texture2D rotateTexture(Texture2D originalTexture, bool clockwise)
    {


        Color32[] original = originalTexture.GetPixels32();
        Color32[] rotated = new Color32[original.Length];
        int w = originalTexture.width;
        int h = originalTexture.height;

        for (int j = 0; j < h; ++j)
        {
            for (int i = 0; i < w; ++i)
            {
                int iRotated = (i + 1) * h - j - 1;
                int iOriginal = clockwise ? original.Length - 1 - (j * w + i) : j * w + i;
                rotated[iRotated] = original[iOriginal];
            }
        }






        // Width and height are swapped, matching the index layout built above.
        Texture2D rotatedTexture = new Texture2D(h, w);
        rotatedTexture.SetPixels32(rotated);
        rotatedTexture.Apply();
        return rotatedTexture;
    }

   [ContextMenu("Screenshot")]
    public void Screenshot(){

        // The source texture is cast to Texture2D and its pixels read, so it must be a readable
        // Texture2D.
        Texture2D img = new Texture2D(source.texture.width, source.texture.height,  ((Texture2D)source.texture).format, false);

        CallStateHandler.CallState cs = stateHandler.GetMobileState();


        Color[] originalPixels = ((Texture2D)source.texture).GetPixels();

        img.SetPixels(originalPixels);
        img.Apply();

        // Wide images get one quarter turn: Android front camera uses false, Android rear camera
        // and every other platform use true.
        if (img.width > img.height)
        {
            Debug.Log("rotate once");

            bool dir = false;
            if (cs.isAndroid)
            {
                if (cs.isFrontFacing)
                {
                    dir = false;
                }
                else
                {
                    dir = true;
                }
            }
            else
            {
                dir = true;
            }
            img = rotateTexture(img, dir);
        }
        else
        {
            Debug.Log("180");
            // Two clockwise quarter turns make the half turn for tall images; each call allocates
            // a new texture.
            img = rotateTexture(img, true);
            img = rotateTexture(img, true);
        }

        // Mirroring only happens for the rear camera, after rotation, so it flips the upright
        // image left to right.
        if (stateHandler.GetMobileState().isFrontFacing == false){
           img = FlipTexture(img);
        }

        // Local mode also needs a CallApp; without one the picture is just stored like a remote
        // one.
        if (local && callApp != null)
        {
            picturesRoaster.DisplayPicture(img);
            callApp.SendScreenshotOrder();
            picturesRoaster.SavePictures();
        }
        else
        {
            picturesRoaster.StorePicture(img);
            picturesRoaster.SavePictures();
        }
    }
}
