/*
 * Every frame, copies the size and anchored position of another RectTransform onto this one, which
 * must itself be a RectTransform.
 */
using UnityEngine;

public class CopyTransform : MonoBehaviour
{
  [SerializeField] private RectTransform toCopy;

  private void Update()
  {
    ((RectTransform) transform).sizeDelta = toCopy.sizeDelta;
    ((RectTransform) transform).anchoredPosition = toCopy.anchoredPosition;
  }
}
