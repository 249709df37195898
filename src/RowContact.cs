/*
 * Fills one contact row with name, phone and animal text, and shows exactly one of the chien or
 * chat objects: chien when isDog is true, chat otherwise.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RowContact : MonoBehaviour
{
    public TMP_Text nomTextObject;
    public TMP_Text telTextObject;
    public TMP_Text animalTextObject;
    public GameObject chien;
    public GameObject chat;

    public void FeedContact(string name, string phone, string animal, bool isDog)
    {
        nomTextObject.text = name;
        telTextObject.text = phone;
        animalTextObject.text = animal;
        chien.SetActive(isDog);
        chat.SetActive(!isDog);
    }

    public void Select()
    {
    }
}
