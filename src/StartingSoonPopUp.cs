using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StartingSoonPopUp : MonoBehaviour
{
   [SerializeField] private TMP_Text infosText;
   private string infosTemplate;

   public void DisplayPopUp(Consultation consult)
   {
      gameObject.SetActive(true);

      if (infosText != null)
      {
         // The label's first text is kept as the template, so each display fills its own values.
         infosTemplate = infosTemplate ?? infosText.text;
         infosText.text = infosTemplate.Replace("{TYPE}", ConsultationType.GetLabelFromTypeString(consult.type)).Replace("{ANIMAL}", consult.animal.name);
      }
   }
}
