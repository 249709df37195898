/*
 * Lets the user pick a PNG in a native open-file dialog when the button is clicked, then loads it
 * in a coroutine and shows it in the RawImage; an empty result does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SFB;


[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileImage : MonoBehaviour, IPointerDownHandler
{
	public RawImage output;

	public void OnPointerDown( PointerEventData eventData )
	{
	}

	void Start()
	{
		this.GetComponent<Button>().onClick.AddListener(this.OnClick);
	}

	private void OnClick()
	{
		var paths = StandaloneFileBrowser.OpenFilePanel( "Title", "", ".png", false );
		if( paths.Length > 0 )
		{
			// The local path becomes a file URI because WWW loads by URL.
			var uri = new System.Uri( paths[ 0 ] ).AbsoluteUri;
			StartCoroutine( OutputRoutine( uri ) );
		}
	}

	private IEnumerator OutputRoutine( string url )
	{
		var loader = new WWW( url );
		yield return loader;
		output.texture = loader.texture;
		loader.Dispose();
	}
}
