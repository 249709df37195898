/*
 * Saves the render texture as SavedScreen.png in the persistent data folder, then wraps that image
 * into SavedScreen.pdf in the same folder. ToPDF reads the PNG from disk, so SaveTexture must have
 * written it first.
 */
using System.IO;
using UnityEngine;

public class PDFGeneration : MonoBehaviour
    {
    //And this is the Texture where the rendered image becomes visible
    public RenderTexture rt;

    public void ToPDF()
        {

        iTextSharp.text.Document doc = new iTextSharp.text.Document();

        using (FileStream fs = new FileStream(Application.persistentDataPath + "/SavedScreen.png", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
            iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(fs);
            // The page is half the image's width and its full height, so a 1000 by 800 image gives
            // a 500 by 800 page.
            doc.SetPageSize(new iTextSharp.text.Rectangle(img.Width * .5f, img.Height));

            using (FileStream fs2 = new FileStream(Application.persistentDataPath + "/SavedScreen.pdf", FileMode.Create, FileAccess.Write, FileShare.None))
                {
                iTextSharp.text.pdf.PdfWriter.GetInstance(doc, fs2);
                doc.Open();
                doc.Add(img);
                doc.Close();
                }
            }


        }

    /// <summary>
    /// ContextMenu adds an "Ok" item to the component's Inspector menu that runs this method.
    /// </summary>
    [ContextMenu("Ok")]
    public void SaveTexture()
        {

        //We take the created Bitmap, encode it as a PNG:
        Texture2D tex = toTexture2D(rt);
        byte[] bytes = tex.EncodeToPNG();
        // The PNG bytes do not depend on the texture, so the texture can be destroyed before the
        // file is written.
        Destroy(tex);

        //and write it into a File:
        File.WriteAllBytes(Application.persistentDataPath + "/SavedScreen.png", bytes);
        ToPDF();
        }

    Texture2D toTexture2D(RenderTexture rTex)
        {
        Texture2D tex = new Texture2D(rTex.width, rTex.height, TextureFormat.RGB24, false);
        // ReadPixels copies from the active render target, so rt is made active before reading.
        // The RGB24 format drops the alpha channel.
        RenderTexture.active = rTex;
        tex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        tex.Apply();
        return tex;
        }
    }
