/*
 * Holds the pictures of the current consultation as TakenPicture items with a preview and one
 * action button. In report mode (isCR) the button ticks or unticks the selected picture, going
 * through PictureEditor for an annotation and crop zone; otherwise it toggles showing the picture
 * and informs callApp by sibling index. Files are PNGs named consultation id, dash, index, under
 * the persistent data path.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PicturesRoaster : MonoBehaviour
{
    public GameObject picturePrefab;
    public Transform roasterTransform;
    public Button button;
    public Image image;
    [HideInInspector]
    public List<Texture2D> pictures;
    public bool isCR;
    public RawImage previewImage;
    public Image bgPreviewImage;
    public Color bgPreview;
    private TakenPicture currentPicture;
    public RawImage pictureImage;
    public TMP_Text displayOnScreenText;
    public CallApp callApp;
    public PictureEditor pictureEditor;
    public Color blueQuariTia;

    /// <summary>
    /// Switching mode drops the selection, blanks the preview and disables the button until
    /// SelectCallback picks a picture again.
    /// </summary>
    public void SetCR(bool v){
        isCR = v;
        currentPicture?.ShowSelect(false);
        currentPicture = null;
        previewImage.texture = null;
        previewImage.color = Color.clear;
        bgPreviewImage.color = bgPreview;
        button.interactable = false;
        displayOnScreenText.text = v ? "Ajouter au compte-rendu" : "Afficher sur l'écran client";
        image.color = blueQuariTia;
    }
    /// <summary>
    /// Paths use the consultation of a CallManager found in the scene, so one must exist whenever
    /// pictures are saved, loaded or cleared.
    /// </summary>
    string GetPicturePath(int index){
        Consultation consultation = GameObject.FindObjectOfType<CallManager>().consultation;
        return Path.Combine(Application.persistentDataPath, consultation.id.ToString() + "-" + index.ToString() + ".png");
    }
    public void ClearPictures(){
        int idx = 0;
        string currentPath =GetPicturePath(idx++);
        // Deletion runs from index 0 and stops at the first missing file, so files after a gap
        // stay.
        while (File.Exists(currentPath))
        {
            File.Delete(currentPath);
            currentPath = GetPicturePath(idx++);
        }
    }
    public void SavePictures(){
        for (int i = 0; i < pictures.Count; i++)
        {
            string filePath = GetPicturePath(i);
            // A file already at that index is kept, not overwritten.
            if (!File.Exists(filePath))
            {
                File.WriteAllBytes(filePath, pictures[i].EncodeToPNG());
            }
        }
    }
    public void LoadPictures(){
        int idx = 0;
        string currentPath = GetPicturePath(idx++);
        while (File.Exists(currentPath))
        {
            byte[] img = File.ReadAllBytes(currentPath);
            Texture2D picture = new Texture2D(2, 2);
            picture.LoadImage(img);
            // On mobile loaded pictures only join the list; elsewhere each also gets a roaster
            // item.
            if(Application.isMobilePlatform){
                StorePicture(picture);
            }else{
                DisplayPicture(picture);
            }
            currentPath = GetPicturePath(idx++);
        }   
        
    }
    public void DisplayPicture(Texture2D picture){
        pictures.Add(picture);
        GameObject picturePrefabInstance = Instantiate(picturePrefab, roasterTransform);
        TakenPicture takenPicture = picturePrefabInstance.GetComponent<TakenPicture>();
        takenPicture.FeedPicture(picture, SelectCallback);
    }
    void SelectCallback(TakenPicture picture){
        if(currentPicture != null){
            currentPicture.ShowSelect(false);
        }
        currentPicture = picture;
        currentPicture.ShowSelect(true);
        bgPreviewImage.color = Color.black;
        previewImage.texture = picture.rawImage.texture;
        previewImage.color = Color.white;
        // Aspect ratio is width over height, e.g. 1280×720 gives about 1.78.
        previewImage.GetComponent<AspectRatioFitter>().aspectRatio = (float)previewImage.texture.width / (float)previewImage.texture.height;
        button.interactable = true;
        // In report mode a ticked picture offers removal in red; an unticked one offers adding in
        // blueQuariTia.
        if(isCR){
            if(currentPicture.tick.activeSelf){
                displayOnScreenText.text = "Retirer du compte-rendu";
                image.color = Color.red;
            }else{
                displayOnScreenText.text = "Ajouter au compte-rendu";
                image.color = blueQuariTia;
            }
        }
    }
    public void StorePicture(Texture2D tex){
        pictures.Add(tex);
    }
    public void ShowRemotePictureFromIndex(int index)
    {	
		pictureImage.texture = pictures[index];
        pictureImage.transform.parent.gameObject.SetActive(true);
    }
    public void StopRemotePicture(){
        pictureImage.transform.parent.gameObject.SetActive(false);
    }
   
    public List<Texture2D> GetPictures()
    {
        // A new list is returned, so callers can reorder it without touching pictures; the
        // textures are shared.
        List<Texture2D> returnValue = new List<Texture2D>();
        foreach (Texture2D value in pictures)
        {
            returnValue.Add(value);
        }
        return returnValue;
    }
    public void HandleClick(){
		if(isCR)
			SelectForEdit();
		else
			DisplayCurrentPicture();
	}
    public void DisplayCurrentPicture(){
		//affiche l'image sur le mobile	
        Debug.Log(pictureImage);
        // The image parent's active state is the toggle: when shown it is hidden and callApp told
        // to stop, otherwise the selected picture is shown and its sibling index sent.
        if(pictureImage.transform.parent.gameObject.activeSelf){
            displayOnScreenText.text = "Afficher sur l'écran client";
            image.color = blueQuariTia;
            pictureImage.transform.parent.gameObject.SetActive(false);
            callApp.SendScreenshotStopDisplay();
        }else{
            displayOnScreenText.text = "Arrêter le partage de photo";
            image.color = Color.red;
            pictureImage.texture = currentPicture.rawImage.texture;
            pictureImage.transform.parent.gameObject.SetActive(true);
            
            callApp.SendScreenshotDisplay(currentPicture.transform.GetSiblingIndex());
        }
    }
	public void SelectForEdit(){
        // A ticked picture goes through ShowTick and SelectCallback refreshes the label; an
        // unticked one opens PictureEditor, whose Validate later calls AddToCompteRendu.
        if(currentPicture.tick.activeSelf){ // si suppression
            currentPicture.ShowTick();
            SelectCallback(currentPicture);
        }else{ // si ajout au compte-rendu
            pictureEditor.DisplayEditor(currentPicture.rawImage.texture as Texture2D);
            displayOnScreenText.text = "Ajouter au compte-rendu";
            image.color = blueQuariTia;
        }
    }
    public void AddToCompteRendu(string annotation){
        currentPicture.ShowTick();
        // Carriage returns are stripped after trimming, leaving only newline breaks.
        currentPicture.annotation = annotation.Trim().Replace("\r","");
        Vector3 bottomRight = pictureEditor.GetBottomRight();
        Vector3 topLeft = pictureEditor.GetTopLeft();
        // zones holds left, top, right, bottom in pixels: editor ratios times texture size,
        // truncated. E.g. ratios (0.25, 0.1) and (0.75, 0.6) on a 400×200 texture give 100, 20,
        // 300, 120.
        currentPicture.zones = new int[4];
        currentPicture.zones[0] = (int)(topLeft.x * currentPicture.rawImage.texture.width);
        currentPicture.zones[1] = (int)(topLeft.y * currentPicture.rawImage.texture.height);
        currentPicture.zones[2] = (int)(bottomRight.x * currentPicture.rawImage.texture.width);
        currentPicture.zones[3] = (int)(bottomRight.y * currentPicture.rawImage.texture.height);
        SelectCallback(currentPicture);
        
    }
    void Awake(){
        // pictures exists only after Awake, so StorePicture and DisplayPicture need it to have
        // run.
        pictures = new List<Texture2D>();
    }
}
