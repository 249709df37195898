/*
 * Fills a consultation card's date and description labels from the RDVCard on the same object, and
 * expands or collapses its detail objects while swapping the plus and minus icons.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Globalization;

public class Accordion : MonoBehaviour {

    public GameObject plusGO;
    public GameObject moinsGO;
    public List<GameObject> objectsToToggle;

    public TMP_Text dateTextObject;
    public TMP_Text descriptionTextObject;

    private bool active = false;

    // Start is called before the first frame update
    void Start() {
        Consultation consult = GetComponent<RDVCard>().consultationData;
        // Format "f" with the fr-FR culture gives the full date with a short time, with French
        // weekday and month names.
        dateTextObject.text = consult.scheduledAt.ToString("f", CultureInfo.CreateSpecificCulture("fr-FR"));
        descriptionTextObject.text = ConsultationType.GetLabelFromTypeString(consult.type) + " - " + consult.animal.name;
    }

    public void Toggle() {
        active = !active;
        plusGO.SetActive(!active);
        moinsGO.SetActive(active);

        foreach(GameObject go in objectsToToggle) {
            go.SetActive(active);
        }
    }
}
