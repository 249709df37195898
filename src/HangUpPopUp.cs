/*
 * Pop-up shown when a call drops. Display starts a 15-second countdown once, Update lowers it each
 * frame, and at zero the refresh button unlocks. Hide closes the pop-up and the pause object and
 * resets started, so the next Display restarts the countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HangUpPopUp : MonoBehaviour
{
    [SerializeField] private TMP_Text countdown;
    [SerializeField] private TMP_Text message;
    [SerializeField] private Button refreshButton;
    [SerializeField] private GameObject pauseObject;

    private float timer = 15f;
    private bool started = false;
    
    public void DisplayPause()
    {
        pauseObject.SetActive(true);
    }

    public void Display()
    {
        // Further calls while started leave the running countdown as it is.
        if (!started)
        {
            started = true;
            gameObject.SetActive(true);
            countdown.gameObject.SetActive(true);
            message.text = "Vous pourrez actualiser l'appel dans : ";
            refreshButton.interactable = false;
            timer = 15f;
        }
    }
    
    void Update()
    {
       if (timer > 0)
       {
           timer -= Time.deltaTime;
           // The cast truncates, so 14.7 seconds left shows 14 sec.
           countdown.text = string.Format("{0} sec", (int) timer);     
           
           // Once timer is clamped to 0 the outer check fails, so this block runs once per
           // countdown.
           if (timer <= 0)
           {
               timer = 0;
               countdown.gameObject.SetActive(false);
               message.text = "Vous pouvez actualiser l'appel.";
               refreshButton.interactable = true;
           }
           
       }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        pauseObject?.SetActive(false);
        started = false;
    }
}
