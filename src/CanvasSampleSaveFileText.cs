/*
 * On click, asks a native save dialog for a path, suggesting "sample" with a txt extension, and
 * writes the fixed example string there; a null or empty path writes nothing.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SFB;


[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileText : MonoBehaviour, IPointerDownHandler
{
    public Text output;

    private string _data = "Example text created by StandaloneFileBrowser";

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    void Start()
    {
        this.GetComponent<Button>().onClick.AddListener(this.OnClick);
    }

    public void OnClick()
    {
        var path = StandaloneFileBrowser.SaveFilePanel( "Title", "", "sample", "txt" );
        if( !string.IsNullOrEmpty( path ) )
            File.WriteAllText( path, _data );
    }
}
