using UnityEngine;
using EasyMobile;

public class AndroidImageLoader : MonoBehaviour
{
    public ImageDisplayer displayer;

    // Call this function to ask for a photo to the device Gallery
    // This is initiated from a UI Button click
    public void AskForImage()
    {
        Debug.Log("ASK FOR IMAGE");
        // The pick runs asynchronously and its result arrives in GalleryPickCallback.
        EasyMobile.Media.Gallery.Pick(GalleryPickCallback);
    }

    public void UpdateDisplayImage(Texture2D texture)
    {
        Debug.Log("TRY DISPLAY IMAGE");
        // A null texture returns without touching the display or the loading screen.
        if(texture == null) {
            return;
        }
        Debug.Log("UPDATE DISPLAY IMAGE");
        displayer.Display(texture);
        InterfaceManager.Instance.ShowLoadingScreen(false);
    }

    // Callback to be called when the photo loading has finished
    void LoadImageCallback(string error, Texture2D image)
    {
        Debug.Log("LOAD IMAGE CALLBACK");
        Debug.Log(error);
        if (image != null)
        {
            Debug.Log(image.width);
            Debug.Log(image.height);
        }
        // On error a native alert is shown and nothing is displayed.
        if (error != null)
        {
            Debug.Log("ERROR");
            NativeUI.Alert("Load Image", "Error: " + error);
            InterfaceManager.Instance.ShowLoadingScreen(false);
            return;
        }
        UpdateDisplayImage(image);
    }

    // Callback to be called when image import from media gallery has finished
    public void GalleryPickCallback(string error, EasyMobile.MediaResult[] result)
    {
        Debug.Log("GALLERY PICK CALLBACK");
        Debug.Log(error);
        Debug.Log(result);
        if (error != null)
        {
            InterfaceManager.Instance.RequestModal(error != null ? error : "Unknown error.", null, null, "Annuler", "Valider"); 
            return;
        }
        Debug.Log("GALLERY PICK NO ERROR");
        // Only the first picked item is loaded. The loading screen shown here is hidden in
        // UpdateDisplayImage once a texture arrives.
        if (result != null)
        {
            Debug.Log("RESULT");
            Debug.Log(result[0]);
            InterfaceManager.Instance.ShowLoadingScreen(true);
            result[0].LoadImage(LoadImageCallback);
        } else { 
            Debug.Log("NO RESULT");
        }
    }
}
