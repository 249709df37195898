/*
 * Shows the current local date and time in French, title-cased (for example, "Lundi 3 Mars…"),
 * refreshed every frame. Start sizes the text once and then disables the ContentSizeFitter, so the
 * width stays fixed while the seconds change.
 */
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CurrentDateTime : MonoBehaviour
{
    private TMP_Text text;
    ContentSizeFitter contentSizeFitter;

    void Start()
    {
        text = GetComponent<TMP_Text>();
        contentSizeFitter = GetComponent<ContentSizeFitter>();
        SetText();
        contentSizeFitter.SetLayoutHorizontal();
        contentSizeFitter.enabled = false;
    }

    void SetText()
    {
        System.DateTime t = System.DateTime.Now;
            text.text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(t.ToString("dddd d MMMM yyyy - HH:mm:ss", System.Globalization.CultureInfo.CreateSpecificCulture("fr-FR")));
    }
    void Update()
    {
        SetText();
    }
}
