/*
 * Clears the drawing canvas each time it is enabled. Validate copies the RawImage's current
 * texture pixel by pixel into a new Texture2D, passes that copy to the ImageDisplayer and hides
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class SignatureHandler : MonoBehaviour
{

    public ImageDisplayer displayer;
    public RawImage image; 
    public FreeDraw.Drawable drawable;

    private void OnEnable() {
        drawable.ResetCanvas();
    }

    public void Validate(){

        Texture2D signatureTexture = new Texture2D(image.mainTexture.width,image.mainTexture.height, image.mainTexture.graphicsFormat,false);
        signatureTexture.SetPixels((image.mainTexture as Texture2D).GetPixels());

        signatureTexture.Apply();

        displayer.Display(signatureTexture);

        gameObject.SetActive(false);
    }
}
