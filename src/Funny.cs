/*
 * Animates a call-in-progress label by cycling its TMP_Text through four dot counts every 0.25
 * seconds, one full loop per second, for as long as the coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Funny : MonoBehaviour
{
    private TMP_Text text;
    
    void Start()
    {
        text = GetComponent<TMP_Text>();
        StartCoroutine(MoveText());
    }

    IEnumerator MoveText()
    {
        while (true)
        {
            text.text = "Appel en cours...";
            yield return new WaitForSeconds(0.25f);
            text.text = "Appel en cours";
            yield return new WaitForSeconds(0.25f);
            text.text = "Appel en cours.";
            yield return new WaitForSeconds(0.25f);
            text.text = "Appel en cours..";
            yield return new WaitForSeconds(0.25f);
        }
    }

    private void Update()
    {
        
    }
}
