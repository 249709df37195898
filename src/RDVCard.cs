/*
 * Fills an appointment card from a Consultation and wires its buttons to server requests.
 * FeedConsultation writes each text field only when that field is assigned, switches between
 * scheduled and pending wording, and decides which controls show. The document buttons download a
 * PDF for the consultation, save it under the persistent data path named after its reference, and
 * open it through the system shell. Request failures go to InterfaceManager's error display.
 */
using System.IO;
using Proyecto26;
using TMPro;
using UnityEngine;
using System.Diagnostics;
using System.Globalization;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;


public class RDVCard : MonoBehaviour
{
    public Consultation consultationData;
    
    
    public TMP_Text dateTextObject;
    public TMP_Text typeTextObject;
    public TMP_Text vetTextObject;
    public TMP_Text clinicTextObject;
    public TMP_Text priceTextObject;
    public TMP_Text ownerTextObject;
    public TMP_Text ownerPhoneTextObject;

    public AnimalIcon icon;
    public GameObject refundGameObject;
    public GameObject cancelButton;
    public GameObject editGameObject;
    
    public TMP_Text startText;
    public GameObject buttons;

    public void CancelAppointment()
    {
        // Both listers are asked, so the cancel request reaches whichever one exists in the scene.
        FindObjectOfType<ConsultationLister>()?.CancelAppointment(this);
        FindObjectOfType<ClinicConsultationLister>()?.CancelAppointment(this);
    }
    void DisplayDocument(string path)  {
        // UseShellExecute lets the operating system open the file with its default application for
        // that type.
        Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
    }

    public void OpenCR()
    {
       GalraVoRequests.GetReport(consultationData.id, report =>
       {
	       // A file with the same reference is overwritten on each download.
	       string filePath = Application.persistentDataPath + "/Compte-rendu " + consultationData.reference + ".pdf";
           File.WriteAllBytes(filePath, report.Data);
	       Debug.Log($"File exists {File.Exists(filePath)}");
			DisplayDocument(filePath);   
       }, InterfaceManager.Instance.ShowError);
    }

    public void OpenOrdonnance()
    {
        GalraVoRequests.GetOrdonnance(consultationData.id, response =>
        {
	        string filePath = Application.persistentDataPath + "/Ordonnance " + consultationData.reference + ".pdf";
	        File.WriteAllBytes(filePath, response.Data);
	        Debug.Log($"File exists {File.Exists(filePath)}");
	        DisplayDocument(filePath);   
        }, InterfaceManager.Instance.ShowError);
    }
    
    public void OpenFacture()
    {
        GalraVoRequests.GetFacture(consultationData.id, response =>
        {
	        string filePath = Application.persistentDataPath + "/Facture " + consultationData.reference + ".pdf";
	        File.WriteAllBytes(filePath, response.Data);
	        Debug.Log($"File exists {File.Exists(filePath)}");
	        DisplayDocument(filePath);   
        }, InterfaceManager.Instance.ShowError);
    }



    public void RequestAssignScreen()
    {
	    FindObjectOfType<ClinicConsultationLister>().RequestScreen(consultationData);
    }

    public void StartConsultation(CustomPanel livePanel)
    {
	    // A consultation already hung up reopens the live panel directly. Otherwise the live
	    // connection is requested first, and the panel opens only on success.
	    if (consultationData.status == Consultation.STATUS.HANGED)
	    {
		    InterfaceManager.Instance.ShowScreen(livePanel, consultationData);
	    }
	    else
	    {
		    GalraVoRequests.LiveConnect(consultationData.id, x =>
		    {
			    InterfaceManager.Instance.ShowScreen(livePanel, consultationData);
		    }, InterfaceManager.Instance.ShowError);
	    }
    }

    public void FeedConsultation(Consultation consult)
    {
	    consultationData = consult;
	    icon.Init(consult.animal);

	    var type = ConsultationType.GetLabelFromTypeString(consult.type);

	    if (typeTextObject != null)
	    {
		    typeTextObject.text = type + ".";
	    }

	    // MinValue marks a consultation with no scheduled time yet.
	    if (consult.scheduledAt != System.DateTime.MinValue)
	    {
		    if (dateTextObject != null)
		    {
			    // The "f" format gives the long date plus short time in French.
			    dateTextObject.text = consult
			                      .scheduledAt.ToString("f", CultureInfo.CreateSpecificCulture("fr-FR"));
		    }
		    if (vetTextObject != null)
		    {
			    vetTextObject.text = consult.vetFirstname + " " + consult.vetLastname + ".";
		    }
		    // Cancelling is hidden once the scheduled time has passed or when the owner's clinic
		    // partner is DRVETO.
		    if (cancelButton != null && (consult.scheduledAt.CompareTo(System.DateTime.Now) < 0 || OwnerManager.Instance.GetClinicPartner() == "DRVETO"))
		    {
			    cancelButton.SetActive(false);
		    }
	    }
	    else
	    {
		    if (dateTextObject != null)
		    {
			    dateTextObject.text = "(en attente de validation)";
		    }

		    if (vetTextObject != null)
		    {
			    vetTextObject.text = "(en attente de validation)";
		    }
	    }

	    if (clinicTextObject != null)
	    {
		    clinicTextObject.text = consult.clinicName + ".";
	    }

	    if (priceTextObject != null)
	    {
		    // The shown price is the TTC price minus any refund, so 50 with a refund of 10 shows
		    // "40€.".
		    priceTextObject.text = string.Format("{0}€.", consult.GetTTCPrice() - consult.refundAmount);
	    }

	    if (ownerTextObject != null)
	    {
		    ownerTextObject.text = consult.owner.GetFormattedName(true);
	    }

	    if (ownerPhoneTextObject != null)
	    {
		    ownerPhoneTextObject.text = consult.owner.phone;
	    }

	    if (refundGameObject != null)
	    {
		    if (consult.refundAmount != 0)
		    {
			    refundGameObject.SetActive(true);
		    }
		    else
		    {
			    refundGameObject.SetActive(false);
		    }
	    }

	    if (editGameObject != null)
	    {
		    editGameObject.SetActive(false);
		    // The start button follows the furthest step reached. A hang-up time makes it finalise
		    // and a start time makes it resume. Only an unstarted consultation outside DRVETO gets
		    // the edit control.
		    if (consult.hungUpAt > System.DateTime.MinValue)
		    {
			    startText.text = "Finaliser la consultation";
		    }
		    else if (consult.startedAt > System.DateTime.MinValue)
		    {
			    startText.text = "Reprendre la consultation";
		    }
		    else if (ClinicManager.Instance.GetPartner() != "DRVETO")
		    {
			    editGameObject.SetActive(true);
		    }
	    }
	    

	    // Clinic-side users see the action buttons only when their partner is not DRVETO.
	    if (!InterfaceManager.Instance.isOwner && buttons != null)
	    {
		    buttons.SetActive(ClinicManager.Instance.GetPartner() != "DRVETO");
	    }
    }
}
