/*
 * Shows the parent input field's text in plain form while the pointer is held on this object and
 * masks it again on release; the field is looked up once in Start.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TogglePassword : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
   TMP_InputField inputField;

   public void OnPointerDown(PointerEventData eventData)
   {
      inputField.contentType = TMP_InputField.ContentType.Standard;
      // Forcing a label update shows the new content type at once instead of on a later refresh.
      inputField.ForceLabelUpdate();
   }

   public void OnPointerUp(PointerEventData eventData)
   {
      inputField.contentType = TMP_InputField.ContentType.Password;
      inputField.ForceLabelUpdate();
   }

   private void Start()
   {
      inputField = GetComponentInParent<TMP_InputField>();
   }
}
