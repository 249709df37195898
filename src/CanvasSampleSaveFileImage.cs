/*
 * Builds a solid red 100×100 PNG in memory at Awake, and on click writes those bytes to the path
 * chosen in a native save dialog, suggesting the name "sample" with a png extension.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SFB;


[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileImage : MonoBehaviour, IPointerDownHandler
{
    public Text output;

    private byte[] _textureBytes;

    void Awake()
    {
        int width = 100;
        int height = 100;
        var tex = new Texture2D( width, height, TextureFormat.RGB24, false );
        for( int i = 0; i < width; i++ )
        {
            for( int j = 0; j < height; j++ )
            {
                tex.SetPixel( i, j, Color.red );
            }
        }
        tex.Apply();
        // Only the encoded bytes are kept and the texture is destroyed right after, so every save
        // writes the same data.
        _textureBytes = tex.EncodeToPNG();
        Object.Destroy( tex );
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    void Start()
    {
        this.GetComponent<Button>().onClick.AddListener(this.OnClick);
    }

    public void OnClick()
    {
        var path = StandaloneFileBrowser.SaveFilePanel( "Title", "", "sample", "png" );
        if( !string.IsNullOrEmpty( path ) )
            File.WriteAllBytes( path, _textureBytes );
    }
}
