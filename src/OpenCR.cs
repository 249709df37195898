/*
 * Exports a report. Ticked pictures from the roaster are written as numbered PNG files into the
 * streaming assets folder, and the five text fields are serialized to config.json beside them.
 * Then the CR and Ordonnance HTML pages in that folder are opened.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;

/// <summary>
/// Plain serializable fields, so JsonUtility writes each one with its own name as the JSON key.
/// </summary>
[Serializable]
public class CRJson
	{
	public string motifPrecision;
	public string examenClinique;
	public string diagnostique;
	public string recommandations;
	public string informationsSup;
	}


public class OpenCR : MonoBehaviour
    {

    public PicturesRoaster roaster;


    public TMP_Text motifPrecision;
    public TMP_Text examenClinique;
    public TMP_Text diagnostique;
    public TMP_Text recommandations;
    public TMP_Text informationsSup;


    public void Open()
        {

        var pics = roaster.roasterTransform.GetComponentsInChildren<TakenPicture>();
        var selectedPics = new System.Collections.Generic.List<Texture2D>();
        foreach (TakenPicture p in pics)
            {
            // An active tick object marks a picture as selected.
            if (p.tick.activeSelf)
                selectedPics.Add(p.rawImage.texture as Texture2D);
            }
        int cnt = 0;
        foreach (Texture2D pic in selectedPics)
            {


            byte[] imgData = pic.EncodeToPNG();
            // The post-increment names the files 0.png, 1.png and so on, in selection order; files
            // from an earlier, larger selection are not removed.
            File.WriteAllBytes(Application.streamingAssetsPath + "/" + cnt++ + ".png", imgData);

            }

        CRJson json = new CRJson();
        json.motifPrecision = motifPrecision.text;
        json.examenClinique = examenClinique.text;
        json.diagnostique= diagnostique.text;
        json.recommandations = recommandations.text;
        json.informationsSup = informationsSup.text;

        string jsonStr = JsonUtility.ToJson(json);
        File.WriteAllText(Application.streamingAssetsPath + "/config.json", jsonStr);

        Application.OpenURL(Application.streamingAssetsPath + "/CR.html");
        Application.OpenURL(Application.streamingAssetsPath + "/Ordonnance.html");
        }
    }
