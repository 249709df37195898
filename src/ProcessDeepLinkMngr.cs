using UnityEngine;

//Attach this script to a Scene GameObject
public class ProcessDeepLinkMngr : MonoBehaviour
{
	public static ProcessDeepLinkMngr Instance
	{
		get;
		private set;
	}

	public int consultID = 0;

	void Awake()
    {
	    // The first instance keeps the deep-link subscription, and any later copy destroys its
	    // whole GameObject.
	    if (Instance == null)
        {
		    Instance = this;
		    Debug.Log("Instantiated");
		    Application.deepLinkActivated += onDeepLinkActivated;
		    if (!string.IsNullOrEmpty (Application.absoluteURL))
		    {
			    Debug.Log("Has url");
			    // Cold start and Application.absoluteURL not null so process Deep Link.
			    onDeepLinkActivated (Application.absoluteURL);
		    }
		}
		else
	    {
		    Destroy(gameObject);
	    }
	}

	private void onDeepLinkActivated(string url)
    {
		Debug.Log("url : " +url);
		// Only a URL whose part before '?', after its scheme, equals "consult" exactly, with one '?',
		// sets consultID. A non-numeric id is ignored.
		var splitted = url.Split("?"[0]);
		if(splitted.Length == 2 && splitted[0].Substring(splitted[0].LastIndexOf('/') + 1) == "consult" && int.TryParse(splitted[1], out int id))
		{
			Debug.Log(splitted[1]);
			consultID = id;
		}
	}
}
