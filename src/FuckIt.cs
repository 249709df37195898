/*
 * Marks a MonoBehaviour to run in the editor; its only method, TryDisplayDate, has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FuckIt : MonoBehaviour
{
    private void TryDisplayDate()
    {
    }
}
