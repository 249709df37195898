/*
 * Runs the video-call screen for one consultation. Start shows the owner and animal details from
 * the consultation payload and loads pictures. If the consultation is already hung up, Start goes
 * straight to the report. Otherwise it waits a second, subscribes to the call's events, joins the
 * room and starts muted with both videos hidden. HideLoader starts the call for real, and Pause,
 * HangUp and Accepted send short text commands to the other side through app. The isPaused flag
 * set by Paused decides which popup CleanedUp shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Byn.Awrtc.Unity;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using TMPro;

public class CallManager : MonoBehaviour, IPayloadReceiver
{

    /// <summary>
    /// Source of the call events that Start subscribes to, and the channel for the "pause|",
    /// "hangUp|" and "allowShow|" messages.
    /// </summary>
    public CallApp app;
    public CallAppUi ui;
    public GameObject loader;
    public Consultation consultation;

    public TMP_Text clientLastname;
    public TMP_Text clientFirstname;
    public TMP_Text clientPhone;
    public TMP_Text animalName;
    public TMP_Text animalBreed;
    public TMP_Text animalSex;
    public TMP_Text animalAge;
    public TMP_Text animalPoids;
    public TMP_Text animalSterilized;
    /// <summary>
    /// Set by HideLoader when the call actually starts and copied into consultation.startedAt.
    /// </summary>
    public DateTime startCallTime;
    public DateTime hangUpCallTime;
    public UnityEvent hangUpEvent;
    public UnityEvent pauseEvent;


    /// <summary>
    /// Shown by CleanedUp when the connection drops and hidden by ShowOther. Accepted reads whether
    /// it is active to tell a reconnection from a first connection.
    /// </summary>
    public HangUpPopUp connectionHangedUpWaiter;

    public bool isEnded = false;
    /// <summary>
    /// Set by Paused when the vet pauses and cleared by CleanedUp, so only the next cleanup after a
    /// pause shows the pause popup.
    /// </summary>
    bool isPaused = false;
    float timer = 0;
    bool triggered = false;

    /// <summary>
    /// Marks the call ended and lets listeners move to the report (compte rendu) screen.
    /// </summary>
    public void SwitchToCompteRendu()
    {
        isEnded = true;
        hangUpEvent?.Invoke();
    }
    public void ReceivedPayload(object payload)
    {
        // A payload of any other type sets consultation to null, and Start then joins the
        // "demoGalraVo" room.
        consultation = payload as Consultation;
    }
	public Button startButton;
	public GameObject waitingGameObject;
	public GameObject readyGameObject;
    IEnumerator Start()
    {
        isEnded = false;
        // A consultation with no token has no room to join, so it is dropped and the demo room is
        // used below.
        if (this.consultation != null && string.IsNullOrEmpty(this.consultation.token))
        {
            consultation = null;
        }
        // clientLastname stands in as the check for all the label fields, so all of them must be
        // wired together.
        if (consultation != null && clientLastname != null)
        {
            clientLastname.text = consultation.owner.lastname;
            clientFirstname.text = consultation.owner.firstname;
            // A stored "+33-612345678" displays as "0612345678".
            clientPhone.text = consultation.owner.phone.Replace("+33-", "0");
            animalName.text = consultation.animal.name;
            animalBreed.text = consultation.animal.breed + " - " + consultation.animal.coatColour;
            // Only "1" gives "Mâle". Any other value, including null, gives "Femelle". Sterilized
            // uses the same rule with "Oui"/"Non".
            animalSex.text = consultation.animal.sex == "1" ? "Mâle" : "Femelle";
            // Age compares calendar years only, so an animal born late last year already shows "1
            // ans".
            animalAge.text = string.Format("{0} ans", DateTime.Now.Year - consultation.animal.birthDate.Year);
            animalPoids.text = consultation.animal.weight.ToString() + "kg";
            animalSterilized.text = consultation.animal.isSterilized == "1" ? "Oui" : "Non";
        }
        // Needs a PicturesRoaster in the scene. FindObjectOfType returns null when there is none,
        // and the call then throws.
        FindObjectOfType<PicturesRoaster>().LoadPictures();
        
            // A consultation already hung up skips the whole call setup.
            if (consultation != null && consultation.status == Consultation.STATUS.HANGED)
            {
                SwitchToCompteRendu();
                yield return null;
            }
            else{


            yield return new WaitForSeconds(1f);

            // When the remote side reports it is showing, its video and sound come back, the same
            // as ShowOther does.
            GetComponent<CallStateHandler>().changedOtherState += (CallStateHandler.CallState x) =>
            {
                if(x.isShowing)
                {
                    ui.uRemoteVideoImage.enabled = true;
                    app.SetRemoteVolume(1f);
                }
            };
                    // Disconnect removes these handlers again, except callPausedByVet.
                    app.callCleanedUp += CleanedUp;
        app.callAccepted += Accepted;
        app.callAborted += Aborted;

        app.callProperlyEnded += Disconnect;
        app.callPausedByVet += Paused;

            if (consultation != null)
            {
                ui.JoinButtonPressed(consultation.token);
            }
            else if (consultation == null)
            {
                ui.JoinButtonPressed("demoGalraVo");
            }

        Screen.orientation = ScreenOrientation.Portrait;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortraitUpsideDown = false;

        // The call starts silent and hidden. HideLoader enables local video and sound, and the
        // remote side appears through ShowOther or the isShowing state.
        app.SetMute(true);
        app.SetRemoteVolume(0f);
        ui.uLocalVideoImage.enabled = false;
        ui.uRemoteVideoImage.enabled = false;



        yield return null;
        }
    }

    public void Pause()
    {
        app.Send("pause|");
        pauseEvent?.Invoke();
    }
    /// <summary>
    /// Without a consultation (demo room), only the peer message is sent. For a consultation
    /// already hung up, only the stored hang-up time is restored and nothing is sent.
    /// </summary>
    public void HangUp()
    {
        if (consultation != null && consultation.status == Consultation.STATUS.HANGED)
        {

            hangUpCallTime = this.consultation.hungUpAt;
            return;
        }

        app.Send("hangUp|");
        if (this.consultation != null)
        {
            // Null callbacks, so the server's answer is ignored.
            GalraVoRequests.LiveHangUp(consultation.id, null, null);
            hangUpCallTime = DateTime.Now;
            this.consultation.hungUpAt = hangUpCallTime;
        }
    }
    void Paused()
    {
        isPaused = true;
    }
    /// <summary>
    /// Runs on a proper call end. It detaches the handlers so later events reach nothing here, then
    /// opens truePanel with the consultation.
    /// </summary>
    void Disconnect()
    {
        app.callAccepted -= Accepted;
        app.callCleanedUp -= CleanedUp;
        app.callAborted -= Aborted;

        app.callProperlyEnded -= Disconnect;
        Debug.Log("Proper disconnect");
        InterfaceManager.Instance.ShowScreen(InterfaceManager.Instance.truePanel, this.consultation, false, 0.5f);
    }

    void Aborted(Byn.Awrtc.CallEndedEventArgs obj)
    {
        Debug.Log("Error");
    }

    /// <summary>
    /// With both state objects wired, it swaps waiting and ready. Otherwise startButton must be
    /// set. true shows ready and disables the button, and false does the reverse.
    /// </summary>
    public void HideImage(bool isAccepted = true)
    {
		if(waitingGameObject != null && readyGameObject != null){
			waitingGameObject.SetActive(!isAccepted);
			readyGameObject.SetActive(isAccepted);
		}
		else{
        startButton.interactable = !isAccepted;
		}
    }

    /// <summary>
    /// If the hang-up popup is visible, this is a reconnection, so permission to show video is sent
    /// again.
    /// </summary>
    void Accepted()
    {
        if (connectionHangedUpWaiter.gameObject.activeSelf)
        {
            app.Send("allowShow|");
        }
        HideImage();
    }


    void CleanedUp()
    {

        // While the loader is still up the call never really started, so cleanup just returns to
        // the waiting state.
        if (loader.activeSelf)
        {
            HideImage(false);
            return;
        }

        if (!isPaused)
        {
            connectionHangedUpWaiter.Display();
        }
        else
        {
            connectionHangedUpWaiter.DisplayPause();
            isPaused = false;
        }

    }
    /// <summary>
    /// Starts the call from the user's side: sound on, the peer allowed to show video, the server
    /// told, local video shown, and the start time stamped before callStarted fires.
    /// </summary>
    public void HideLoader()
    {
        this.loader.SetActive(false);
        app.SetMute(false);
        // A loudspeaker failure is logged and swallowed, so the call still starts.
        try
        {
            UnityCallFactory.Instance.SetLoudspeakerStatus(true);
        }
        catch
        {
            Debug.Log("error");
        }
        app.Send("allowShow|");

        if (this.consultation != null)
        {
            GalraVoRequests.LiveCall(consultation.id, null, null);
        }

        ui.uLocalVideoImage.enabled = true;
        startCallTime = DateTime.Now;
        if (this.consultation != null)
        {
            this.consultation.startedAt = startCallTime;
        }
        callStarted?.Invoke();
    }

    public void ShowOther()
    {
        ui.uRemoteVideoImage.enabled = true;
        app.SetRemoteVolume(1f);
        connectionHangedUpWaiter.Hide();
    }
    /// <summary>
    /// Raised at the end of HideLoader.
    /// </summary>
    public Action callStarted;
}
