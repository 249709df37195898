using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StartingSoonPopUp : MonoBehaviour
{
   [SerializeField] private TMP_Text infosText;

   public void DisplayPopUp(Consultation consult)
   {
      gameObject.SetActive(true);

      if (infosText != null)
      {
         // The placeholders are replaced inside the current text, so after the first display they
         // are gone and later calls keep the first consultation's values.
         infosText.text = infosText.text.Replace("{TYPE}", ConsultationType.GetLabelFromTypeString(consult.type)).Replace("{ANIMAL}", consult.animal.name);
      }
   }
}
