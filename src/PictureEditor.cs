using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Crop-and-annotate panel: the topRight and bottomLeft handles mark the zone, and Validate hands
/// the typed note to the roaster.
/// </summary>
public class PictureEditor : MonoBehaviour
{
    public RawImage rawImage;
    public PicturesRoaster roaster;
    public TMP_InputField inputField;
    public PositionUpdater imageCropper;
    public Transform topRight, bottomLeft,parent;
    [ContextMenu("Display ratio")]
    public void ReturnRatio(){
        Vector3 camTopRight = parent.InverseTransformPoint(topRight.position); //les pos par rapport a l'image "réelle" (l'image du widget)
        Vector3 camBottomLeft = parent.InverseTransformPoint(bottomLeft.position);
        Vector3 topLeftv = new Vector3(camBottomLeft.x, camTopRight.y); //coin en haut a gauche
        Vector3 bottomRightv = new Vector3(camTopRight.x, camBottomLeft.y); //coin en bas a droite
        Debug.Log(string.Format("Top Left : {0}", topLeftv));
        Debug.Log(string.Format("Bottom Right : {0}", bottomRightv));
    }
    /// <summary>
    /// Returns the zone's left edge and top edge as fractions of the parent rect, with y flipped so
    /// 0 is the top, as in image rows counted downward.
    /// </summary>
    public Vector3 GetTopLeft(){
        //le ratio de la zone selectionnée sur SA texture : je recup les coordonnees camera par rapport a la texture (en faisant InverseTransformPoint(camera) par exemple) et je les divise par la taille de la texture (widget.rect.width/height exemple). et ca me donne des coordonnées entre 0 et 1 que je multiplie par la taille de la texture originale.
        Vector3 camTopRight = parent.InverseTransformPoint(topRight.position); //les pos par rapport a l'image "réelle" (l'image du widget)
        Vector3 camBottomLeft = parent.InverseTransformPoint(bottomLeft.position);
        // Assumes the parent pivot is at its bottom-left, so local points run from 0 to width and
        // 0 to height; a handle at y=300 in a 400-high parent gives 1 - 0.75 = 0.25.
        return new Vector3(camBottomLeft.x / (parent as RectTransform).rect.width,1.0f - camTopRight.y / (parent as RectTransform).rect.height);
    }
    /// <summary>
    /// Same mapping as GetTopLeft, giving the right edge and the bottom edge.
    /// </summary>
    public Vector3 GetBottomRight(){
        Vector3 camTopRight = parent.InverseTransformPoint(topRight.position); //les pos par rapport a l'image "réelle" (l'image du widget)
        Vector3 camBottomLeft = parent.InverseTransformPoint(bottomLeft.position);
        return new Vector3(camTopRight.x / (parent as RectTransform).rect.width,1.0f - camBottomLeft.y / (parent as RectTransform).rect.height);
    }
    public void DisplayEditor(Texture2D texture){
        gameObject.SetActive(true);
        imageCropper.ShowImage(texture);
    }
    void OnEnable(){
        inputField.text = "";
        // Clears the note each time the editor opens, so a new picture never starts with the
        // previous annotation.
        inputField.MoveTextStart(false);
    }
    public void Close(){
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// Closes before handing the text over; AddToCompteRendu still reads the handle positions,
    /// which stay valid while inactive.
    /// </summary>
    public void Validate(){
        Close();
        roaster.AddToCompteRendu(inputField.text);
    }
}
