/*
 * Lets the user pick several files of any type, turns each path into a file URI, then loads them
 * one after another in a coroutine and puts their combined text into one label once all have
 * loaded.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SFB;


[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileTextMultiple : MonoBehaviour, IPointerDownHandler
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
        var paths = StandaloneFileBrowser.OpenFilePanel( "Open File", "", "", true );
        if( paths.Length > 0 )
        {
            var list = new List<string>( paths.Length );
            for( int i = 0; i < paths.Length; i++ )
            {
                list.Add( new System.Uri( paths[ i ] ).AbsoluteUri );
            }

            StartCoroutine( OutputRoutine( list.ToArray() ) );
        }
    }

    private IEnumerator OutputRoutine( string[] urlArr )
    {
        string outputText = "";
        // Each file waits for the one before it, and the texts are joined with no separator, so
        // files holding "ab" and "cd" show as "abcd".
        for( int i = 0; i < urlArr.Length; i++ )
        {
            var loader = new WWW( urlArr[ i ] );
            yield return loader;
            outputText += loader.text;
        }

        output.text = outputText;
    }
}
