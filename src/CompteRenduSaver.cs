/*
 * Keeps a snapshot of report fields in a static CompteRendu so it survives this component and
 * scene changes. Save replaces the snapshot from the current fields, pictures and care entries.
 * Load, run at Start when loadOnAwake is set, fills another instance's fields and re-adds pictures
 * and entries. It does nothing until some Save has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CompteRenduSaver : MonoBehaviour
{

    public TMPro.TMP_InputField examenText;
    public TMPro.TMP_InputField diagnosticText;
    public TMPro.TMP_InputField recommendationsText;

    public CATManager catManager;

    public PicturesRoaster picturesRoaster;

    public bool loadOnAwake = false;
    // Start is called before the first frame update
    void Start()
    {
        if (loadOnAwake)
        {
            Load();
        }
    }

    [ContextMenu("Save")]
    public void Save()
    {
        compteRendu = new CompteRendu();
        compteRendu.examen = examenText.text;
        compteRendu.diagnostic = diagnosticText.text;
        compteRendu.recommendations = recommendationsText.text;
        compteRendu.pictures = picturesRoaster.GetPictures();
        compteRendu.catEntries = catManager.GetEntriesList();
    }

    [ContextMenu("Load")]
    public void Load()
    {
        if (compteRendu != null)
        {
            examenText.text = compteRendu.examen;
            diagnosticText.text = compteRendu.diagnostic;
            recommendationsText.text = compteRendu.recommendations;
            foreach(Texture2D picture in compteRendu.pictures)
            {
                picturesRoaster.DisplayPicture(picture);
            }
            foreach (string entry in compteRendu.catEntries)
            {
                catManager.AddEntryFromString(entry);
            }
        }
    }


    /// <summary>
    /// Static, so every CompteRenduSaver shares one snapshot.
    /// </summary>
    public static CompteRendu compteRendu;
}


[Serializable]
public class CompteRendu
{
    public string examen;
    public string diagnostic;
    public string recommendations;
    public List<string> catEntries;
    public List<Texture2D> pictures;
}
