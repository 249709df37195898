/*
 * Shows one animal's name and photo in a list icon, reports clicks to its AnimalsLister, and dims
 * or highlights itself when the selection changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AnimalIcon : MonoBehaviour {
    [SerializeField]
    public Animal animalData;
    public TMP_Text name;
    public GameObject selectObject;
    public ImageDisplayer displayer;

    private AnimalsLister lister;

    /// <summary>
    /// Initialize the animal data.
    /// </summary>
    /// <param name="data">An Animal class instance.</param>
    public void Init(Animal data, AnimalsLister _lister = null) {
        animalData = data;
        this.name.text = data.name;
        lister = _lister;

        // Without a loaded photo, a species default is shown (anything other than "CAT" gets the
        // dog), then replaced once the animal's photo finishes loading.
        if(data.photoTexture == null) {
            displayer.Display(data.species == "CAT" ? AnimalPicturesManager.DefaultCat : AnimalPicturesManager.DefaultDog);
            data.doneLoadingPhoto += () => {
                displayer.Display(data.photoTexture);
            };
        } else {
            displayer.Display(data.photoTexture);
        }
    }

    public void OnSelected() {
        lister.Select(this);
    }

    public void SelectedFeedback(bool selected) {
        var c = displayer.image.color;
        // Alpha is 1 when selected and 0.5 otherwise.
        c.a = selected ? 1f : 0.5f;
        displayer.image.color = c;

        selectObject.SetActive(selected);
    }
}
