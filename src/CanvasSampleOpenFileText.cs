/*
 * When the button is clicked, opens a native file dialog filtered to txt, turns the first chosen
 * path into a file URI and reads that file in a coroutine into the Text label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SFB;


[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileText : MonoBehaviour, IPointerDownHandler
{
    public Text output;

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    void Start()
    {
        this.GetComponent<Button>().onClick.AddListener(this.OnClick);
    }

    private void OnClick()
    {
        var paths = StandaloneFileBrowser.OpenFilePanel( "Title", "", "txt" , false );
        if( paths.Length > 0 )
        {
            var uri = new System.Uri( paths[ 0 ] ).AbsoluteUri;
            StartCoroutine( OutputRoutine( uri ) );
        }
    }

    private IEnumerator OutputRoutine( string url )
    {
        var loader = new WWW( url );
        // Yielding the WWW pauses the coroutine until the load completes, so the text is read only
        // once it is available.
        yield return loader;
        output.text = loader.text;
    }
}
