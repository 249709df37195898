/*
 * Edits the consultation report and prescription: reasons, diagnoses, care actions and medicines
 * lists, examination and recommendation text, and ticked pictures. Start picks the species'
 * care-action videos, restores any drafts saved under persistentDataPath, and starts a 10-second
 * autosave. GetConsultationJSON and GetOrdonnanceJSON turn the form into JSON with line breaks
 * escaped, and ParseReport and ParsePrescription undo that. The preview methods send this JSON and
 * open the returned PDF. FinishCall applies the discount, submits the report and deletes the
 * drafts. The consultation comes from the CallManager on the same GameObject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public class CompteRenduManager : MonoBehaviour
{
    public Transform roaster;
    public DisplayedList motifs;
    public TMPro.TMP_InputField examen;
    public DisplayedList diasgnostics;
    public TMPro.TMP_InputField recommandations;
    public DisplayedList CAT;
    public DisplayedList medicine;
    public PicturesRoaster picturesRoaster;
    public TextAsset assetCR;
    public TextAsset assetOrdo;

    /// <summary>
    /// Parallel to videosCATChat: the name at index i gets the video at index i.
    /// </summary>
    public List<string> namesCATChat;
    public List<string> videosCATChat;

    /// <summary>
    /// Parallel to videosCATChien. The video list needs at least as many items as the names, or
    /// Start throws.
    /// </summary>
    public List<string> namesCATChien;
    public List<string> videosCATChien;
    /// <summary>
    /// Maps a care-action label to its video. Filled in Start and read when care actions are saved.
    /// </summary>
    public Dictionary<string, string> videos;

    public DateTime startDate;
    public PictureEditor editor;

    private JSONObject savedReport;
    private JSONObject savedPrescription;
    CallManager callManager;

    [SerializeField] private CustomPanel dashboard;
    public UnityEvent successCallback;

    /// <summary>
    /// A fraction of the price removed at FinishCall, where 0.15 means 15%.
    /// </summary>
    public float discountValue;

    // Start is called before the first frame update
    void Start()
    {
        // Reused by GetOrdo as the scheduled time.
        startDate = DateTime.Now;
        videos = new Dictionary<string, string>();
        List<string> names = null;
        List<string> vids = null;
        callManager = GetComponent<CallManager>();
        // Start reads consultation.animal directly, so the CallManager must already hold a
        // consultation.
        if (callManager.consultation.animal.IsDog())
        {

            names = namesCATChien;
            vids = videosCATChien;
        }
        else
        {
            names = namesCATChat;
            vids = videosCATChat;
        }

        for (int i = 0; i < names.Count; i++)
        {
            // A repeated name keeps the last video given for it.
            videos[names[i]] = vids[i];
        }
        // Drafts load before the first autosave so the save does not overwrite them with an empty
        // form.
        LoadDocuments();
        this.Invoke("SaveDocuments", 10f);
    }

    /// <summary>
    /// Drafts are named by consultation id, so id 42 gives "42report.sav" and "42prescription.sav",
    /// and each consultation keeps its own.
    /// </summary>
    private string GetPath(bool report)
    {
        Consultation consult = callManager.consultation;

        string appPath = Application.persistentDataPath;
        string reportName = consult.id + "report.sav";
        string prescriptionName = consult.id + "prescription.sav";
        if (report)
        {
            return Path.Combine(appPath, reportName);
        }
        else
        {
            return Path.Combine(appPath, prescriptionName);
        }
    }
    /// <summary>
    /// Id 42 and index 3 give "42-3.png".
    /// </summary>
    private string GetPicturePath(int index)
    {
        Consultation consult = callManager.consultation;
        string appPath = Application.persistentDataPath;
        return Path.Combine(appPath, consult.id + "-" + index + ".png");
    }

    [ContextMenu("Save documents")]
    public void SaveDocuments()
    {
        // Re-arms itself first, saving every 10 seconds until OnDestroy cancels it, even when a save
        // fails.
        this.Invoke("SaveDocuments", 10f);
        // The draft report is built without picture data, so only annotations and zones are kept.
        savedReport = GetConsultationJSON(false);
        savedPrescription = GetOrdonnanceJSON();

        JSONObject medicines = new JSONObject(JSONObject.Type.ARRAY);

        // Medicines go only into the saved draft, not into the JSON from GetOrdonnanceJSON.
        foreach (SelectedEntry entry in medicine.entries)
        {
            // Carriage returns are dropped and each newline becomes a literal "\r\n", which
            // ParsePrescription turns back.
            medicines.Add(entry.label.Trim().Replace("\r","").Replace("\n","\\r\\n"));
        }
        savedPrescription.AddField("medicines", medicines);
        File.WriteAllText(GetPath(true), savedReport.ToString(true));
        File.WriteAllText(GetPath(false), savedPrescription.ToString(true));
    }

    private void OnDestroy()
    {
        this.CancelInvoke("SaveDocuments");
    }

    /// <summary>
    /// Called after a successful FinishCall. Missing files are skipped, and the displayed pictures
    /// are cleared as well.
    /// </summary>
    private void DestroyDocuments()
    {
        string reportPath = GetPath(true);
        string prescriptionPath = GetPath(false);
        if (File.Exists(reportPath))
        {
            File.Delete(reportPath);
        }
        if (File.Exists(prescriptionPath))
        {
            File.Delete(prescriptionPath);
        }
        this.picturesRoaster.ClearPictures();
    }

    [ContextMenu("Load documents")]
    public void LoadDocuments()
    {
        
        // Absent files leave the form as it is.
        string reportPath = GetPath(true);
        string prescriptionPath = GetPath(false);
        if (File.Exists(reportPath))
        {
            ParseReport(new JSONObject(File.ReadAllText(reportPath)));
        }
        if (File.Exists(prescriptionPath))
        {
            ParsePrescription(new JSONObject(File.ReadAllText(prescriptionPath)));
        }
    }
    /// <summary>
    /// Each list field is stored as one string with escaped line breaks. The escapes are undone,
    /// the text is split on newlines and empty pieces are dropped. A missing field is only logged.
    /// </summary>
    private void ParseReport(JSONObject reportObject)
    {
        reportObject.GetField("reportReasons",
            (JSONObject reportReasons) =>
            {
                string reasons = JSONUtilities.GetCleanString(reportReasons).Trim().Replace("\\r", "\r").Replace("\\n", "\n");
                foreach (string reason in reasons.Split('\n'))
                {
                    if (!string.IsNullOrEmpty(reason))
                    {
                        motifs.AddEntry(reason);
                    }
                }
            },
            Debug.Log);
        reportObject.GetField("reportExamination",
            (JSONObject reportExamination) =>
            {
                examen.text = JSONUtilities.GetCleanString(reportExamination).Trim().Replace("\\r", "\r").Replace("\\n", "\n");
            },
            Debug.Log);
        reportObject.GetField("reportHypotheses",
            (JSONObject reportHypotheses) =>
            {
                string hypotheses = JSONUtilities.GetCleanString(reportHypotheses).Trim().Replace("\\r", "\r").Replace("\\n", "\n");
                foreach (string hypo in hypotheses.Split('\n'))
                {
                    if (!string.IsNullOrEmpty(hypo))
                    {
                        diasgnostics.AddEntry(hypo);
                    }
                }
            },
            Debug.Log);
        reportObject.GetField("reportTakeActions",
            (JSONObject reportTakeActions) =>
            {
                string actions = JSONUtilities.GetCleanString(reportTakeActions).Trim().Replace("\\r", "\r").Replace("\\n", "\n");
                foreach (string action in actions.Split('\n'))
                {
                    if (!string.IsNullOrEmpty(action))
                    {
                        // Care actions are stored as "label|video". Only the label comes back, and
                        // the video is looked up again on the next save.
                        CAT.AddEntry(action.Split('|')[0]);
                    }
                }
            },
            Debug.Log);
        // Saved shots are read but not restored.
        reportObject.GetField("examShots",
          (JSONObject examShots) =>
          {
          },
          Debug.Log);
    }
    private void ParsePrescription(JSONObject prescriptionObject)
    {
        prescriptionObject.GetField("medicines",
            (JSONObject medicines) =>
            {
                foreach(JSONObject medicine in medicines.list){
                    this.medicine.AddEntry(JSONUtilities.GetCleanString(medicine).Trim().Replace("\\r", "\r").Replace("\\n", "\n"));
                }
            },
            Debug.Log);
        prescriptionObject.GetField("reportRecommandations",
            (JSONObject reportRecommendations) =>
            {
                this.recommandations.text = JSONUtilities.GetCleanString(reportRecommendations).Trim().Replace("\\r", "\r").Replace("\\n", "\n");
            },
            Debug.Log);
    }

    /// <summary>
    /// Only the recommendations are sent. The PDF overwrites any earlier prescription.pdf and opens
    /// in the system's default viewer. Errors go to ShowError, and with no consultation nothing
    /// happens.
    /// </summary>
    public void PreviewOrdonnance()
    {
        Consultation consult = callManager.consultation;
        if (consult != null)
        {
            JSONObject bodyObject = GetOrdonnanceJSON();
			GalraVoRequests.RequestPreviewOrdo(consult.id, bodyObject,
				(Proyecto26.ResponseHelper response) =>
				{
					string path = Application.persistentDataPath + "/prescription.pdf";
					File.WriteAllBytes(path, response.Data);
					System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
				},
				InterfaceManager.Instance.ShowError);

        }
    }

    /// <summary>
    /// Unlike the autosave, this includes the PNG data of ticked pictures.
    /// </summary>
    public void PreviewCR()
    {
        Consultation consult = callManager.consultation;
    	if(consult != null){
			JSONObject bodyObject = GetConsultationJSON();
			GalraVoRequests.RequestPreviewCR(consult.id, bodyObject,
				(Proyecto26.ResponseHelper response) =>
				{
					string path = Application.persistentDataPath + "/report.pdf";
					File.WriteAllBytes(path, response.Data);
					System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
				},
				InterfaceManager.Instance.ShowError);
		}
    }

    /// <summary>
    /// On success it deletes the drafts, refreshes upcoming consultations, fires successCallback
    /// and returns to the dashboard. Errors go to ShowError.
    /// </summary>
    public void FinishCall()
    {
        Consultation consult = callManager.consultation;
        float cattc = consult.GetTTCPrice();
        float price = cattc - cattc*discountValue;
        // Rounded to cents. A price of 100 with discountValue 0.15 gives 85.
        consult.paymentAmount = (float)Math.Round(price*100)/100f;
        // The amount taken off, in hundredths. In that case (100 − 85) × 100 gives 1500.
        int delayedPayment = (int)Math.Round((cattc - consult.paymentAmount) * 100);
        JSONObject bodyObject = GetConsultationJSON();
        bodyObject.AddField("discount", delayedPayment);
        if (consult!= null)
        {
        
        
        GalraVoRequests.FinishCall(consult.id, bodyObject,
        (JSONObject x) =>
        {

            this.DestroyDocuments();

            ClinicManager.Instance.GetComponent<ConsultationsManager>().UpdateFutureConsultations();
            this.successCallback?.Invoke();
            InterfaceManager.Instance.ShowScreen(this.dashboard, consult, false, 0.5f);
        },
        InterfaceManager.Instance.ShowError);
        return;
        }
        this.successCallback?.Invoke();
    }

    /// <summary>
    /// Escapes line breaks and double quotes so the text fits inside a JSON string.
    /// </summary>
    private JSONObject GetOrdonnanceJSON()
    {
        JSONObject consult = JSONObject.Create();
        string recommandations = this.recommandations.text;
        consult.SetField("reportRecommandations", recommandations.Trim().Replace("\r", "").Replace("\n", "\\r\\n").Replace("\"", "\\\""));
        return consult;
    }

    /// <summary>
    /// List labels are joined one per line before being escaped into single fields. includePictures
    /// false leaves each shot's data empty.
    /// </summary>
    private JSONObject GetConsultationJSON(bool includePictures = true)
    {
        JSONObject consult = JSONObject.Create();
        string motifs = "";
        foreach (SelectedEntry motif in this.motifs.entries)
        {

            motifs = motifs + motif.label + "\n";
        }

        string recommandations = this.recommandations.text;
        string examen = this.examen.text;
        string hypotheses = "";
        foreach (SelectedEntry hypo in this.diasgnostics.entries)
        {
            hypotheses = hypotheses + hypo.label + "\n";
        }
        string takeActions = "";
        foreach (SelectedEntry action in this.CAT.entries)
        {
			Debug.Log(action.label);
            // A label missing from videos (a care entry typed freely) gets an empty video.
            this.videos.TryGetValue(action.label.Trim().Replace("\r",""), out string video);
            // One line per action: "Repos|" plus the video when one is known, then a newline.
            takeActions = takeActions + action.label.Trim().Replace("\r","")+"|" + video;
            takeActions = takeActions + "\n";
        }



        // Only ticked pictures are sent. The backwards loop makes taken run in reverse hierarchy
        // order.
        TakenPicture[] takenPictures = roaster.GetComponentsInChildren<TakenPicture>();

        List<TakenPicture> taken = new List<TakenPicture>();

        for (int i = takenPictures.Length - 1; i >= 0; i--)
        {
            if (takenPictures[i].tick.activeSelf)
            {
                taken.Add(takenPictures[i]);
            }
        }
        ExamShot[] shots = new ExamShot[taken.Count];
        for (int i = 0; i < taken.Count; i++)
        {
            shots[i] = new ExamShot();
            if (includePictures)
            {
                // The texture must be a readable Texture2D to encode as PNG.
                shots[i].data = Convert.ToBase64String((taken[i].rawImage.texture as Texture2D).EncodeToPNG());
            }
            
            shots[i].annotation = taken[i].annotation;
            // Invariant culture keeps '.' as the decimal mark, so 0.25 never becomes "0,25". zones
            // needs at least four values.
            shots[i].zoneX1 = taken[i].zones[0].ToString("G", System.Globalization.CultureInfo.InvariantCulture);
            shots[i].zoneY1 = taken[i].zones[1].ToString("G", System.Globalization.CultureInfo.InvariantCulture);
            shots[i].zoneX2 = taken[i].zones[2].ToString("G", System.Globalization.CultureInfo.InvariantCulture);
            shots[i].zoneY2 = taken[i].zones[3].ToString("G", System.Globalization.CultureInfo.InvariantCulture);
            
            Debug.Log(shots[i].zoneX1);
            Debug.Log(shots[i].zoneY1);
            Debug.Log(shots[i].zoneX2);
            Debug.Log(shots[i].zoneY2);
        }


        consult.SetField("reportReasons", CleanEscapeEverything(motifs));
        consult.SetField("reportRecommandations", CleanEscapeEverything(recommandations));
        consult.SetField("reportExamination", CleanEscapeEverything(examen));
        consult.SetField("reportHypotheses", CleanEscapeEverything(hypotheses));
        consult.SetField("reportTakeActions", CleanEscapeEverything(takeActions));

        JSONObject picturesInfo = new JSONObject(JSONObject.Type.ARRAY);
        foreach (ExamShot shot in shots)
        {
            JSONObject examShot = new JSONObject();
            examShot.AddField("data", shot.data);
            examShot.AddField("annotation", CleanEscapeEverything(shot.annotation));
            examShot.AddField("zoneX1", shot.zoneX1);
            examShot.AddField("zoneY1", shot.zoneY1);
            examShot.AddField("zoneX2", shot.zoneX2);
            examShot.AddField("zoneY2", shot.zoneY2);
            

            picturesInfo.Add(examShot);
        }
        consult.SetField("examShots", picturesInfo);
        Debug.Log(consult.ToString(true).Replace("\"{","{").Replace("}\"","}"));
        return consult;
    }

    /// <summary>
    /// Backslashes are doubled first so the ones added for line breaks and quotes are not doubled
    /// again. Trim removes the trailing newline from list joins, so "Toux\nFièvre\n" becomes
    /// "Toux\\r\\nFièvre".
    /// </summary>
    private string CleanEscapeEverything(string baseString)
    {
        return baseString.Trim().Replace("\\", "\\\\").Replace("\r", "").Replace("\n", "\\r\\n").Replace("\"","\\\"");
    }

    /// <summary>
    /// An editor menu command: it fills the report template asset with the start date and
    /// recommendations, posts it to a demo endpoint and opens the returned PDF.
    /// </summary>
    [ContextMenu("GetOrdo")]
    public void GetOrdo()
    {
        JSONObject crObject = JSONObject.Create(assetCR.text);
        string motifs = "";
        foreach (SelectedEntry motif in this.motifs.entries)
        {

            motifs = motifs + motif.label;
        }

        string recommandations = this.recommandations.text;
        Debug.Log(startDate.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss"));
        // ISO-style local time without an offset.
        crObject["data"]["consultation"].SetField("scheduldedAt", startDate.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss"));
        crObject["data"]["consultation"].SetField("reportRecommandations", recommandations.Trim().Replace("\r", "").Replace("\n", "\\r\\n"));

        Debug.Log(crObject.ToString(true));

        var request = Proyecto26.RestClient.Post(new Proyecto26.RequestHelper()
        {
            Uri = "https://vetservice.example/galravo/api/demo/prescription",
            BodyString = crObject.ToString(false)
        });
        request.Then(response =>
        {
            string path = Application.persistentDataPath + "/prescription.pdf";
            File.WriteAllBytes(path, response.Data);
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
        }).Catch(err => Debug.Log(err.Message));
    }
}
