/*
 * Animates a waiting message by adding zero to three trailing dots, once per second, for as long
 * as the object is enabled.
 */
using TMPro;
using UnityEngine;

public class RollingText : MonoBehaviour
{
    [SerializeField]
    private string startSentence = "En attente de votre vétérinaire";
    
    private TMP_Text text;
    
    private int nbPoints = 0;

    // Ticks again each time the object is enabled.
    void OnEnable()
    {
        InvokeRepeating(nameof(Next),1,1);
        text = GetComponent<TMP_Text>();
    }

    private void Next()
    {
        // The count wraps from 4 back to 0, so the text cycles through 1, 2, 3 and then 0 dots.
        nbPoints++;
        if (nbPoints >= 4)
        {
            nbPoints = 0;
        }

        var baseString = startSentence;
        for (int i = 0; i < nbPoints; i++)
        {
            baseString += ".";
        }
        
        text.text = baseString;
    }

    private void OnDisable()
    {
        CancelInvoke(nameof(Next));
    }
}
