/*
 * Exposes a warning object and a button to the scene; Start is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckClinicCode : MonoBehaviour
{
    public GameObject warningSign;
    public Button rdvButton;
    void Start()
    {

    }
}
