/*
 * Caches animal photos fetched from the server by id, loads the default dog, cat and vet textures
 * from Resources on first use, and creates its own GameObject the first time Instance is read. The
 * first request for an id starts one download; requests that arrive while it runs queue their
 * callbacks, and all of them receive the result together. Loaded photos are kept in memory and
 * also written as PNG files under the persistent data path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimalPicturesManager : MonoBehaviour {
    private static AnimalPicturesManager _instance;
    private static Texture2D _defaultDog;
    private static Texture2D _defaultCat;
    private static Texture2D _defaultVeto;

    /// <summary>
    /// Per id: a missing key means never requested, a null value means a download is pending, and a
    /// non-null value is the cached texture.
    /// </summary>
    private Dictionary<int, Texture2D> _picturesDictionary;

    public static Texture2D DefaultDog {
        get {
            if(_defaultDog == null) _defaultDog = Resources.Load<Texture2D>("defaultDog");
            return _defaultDog;
        }
    }

    public static Texture2D DefaultCat {
        get {
            if(_defaultCat == null) _defaultCat = Resources.Load<Texture2D>("defaultCat");
            return _defaultCat;
        }
    }

    public static Texture2D DefaultVeto {
        get {
            if(_defaultVeto == null) _defaultVeto = Resources.Load<Texture2D>("defaultVeto");
            return _defaultVeto;
        }
    }

    public static AnimalPicturesManager Instance {
        get {
            if(_instance == null) {
                var go = new GameObject("AnimalPicturesManager", typeof(AnimalPicturesManager));
                _instance = go.GetComponent<AnimalPicturesManager>();
            }
            return _instance;
        }
    }

    private Dictionary<int, Texture2D> PicturesDictionary {
        get {
            if (_picturesDictionary == null)
            {
                _picturesDictionary = new Dictionary<int, Texture2D>();
            }
            return _picturesDictionary;
        }
    }

    /// <summary>
    /// Callbacks waiting on a pending download, keyed by animal id and combined into one multicast
    /// delegate.
    /// </summary>
    private Dictionary<int, Action<Texture2D>> _callbackLoadedDict;
    private Dictionary<int, Action<Texture2D>> CallbackLoadedDict
    {
        get
        {
            if (_callbackLoadedDict == null)
            {
                _callbackLoadedDict = new Dictionary<int, Action<Texture2D>>();
            }
            return _callbackLoadedDict;
        }
    }

    /// <summary>
    /// Load the animal picture linked to the specified ID on the web. HEAVY TIME CONSUMING FUNCTION
    /// </summary>
    /// <param name="id">An ID obtained with animal.GetId()</param>
    private void LoadAnimalPicture(int id, Action<Texture2D> callback) {
        // Reads data.photo from the reply; a JSON null, an empty string or a failed request yields
        // a null texture.
        OwnerRequests.GetAnimalPicture(id, (x) => {
            x.GetField("data", (JSONObject data) => {
                data.GetField("photo", (JSONObject photo) => {
                    if(photo.IsNull || string.IsNullOrEmpty(JSONUtilities.GetCleanString(photo))) {
                        callback.Invoke(null);
                        return;
                    }
                    callback.Invoke(JSONUtilities.GetJsonAsPicture(JSONUtilities.GetCleanString(photo)));
                }, JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedGetField);

        }, (y) =>
        {
            callback.Invoke(null);
        });
    }

    /// <summary>
    /// With force false there are three branches: first request, download already pending, or
    /// cached. With force true a new download always runs and only this callback receives the
    /// result, leaving the pending queue untouched.
    /// </summary>
    public void RequestAnimalPicture(int id, Action<Texture2D> callback, bool force = false) {
        // The cache file is named after the id, e.g. id 42 gives persistentDataPath/42.png.
        string filePath = string.Format("{0}/{1}.png", Application.persistentDataPath, id);
        if (!force)
        {
            if (!PicturesDictionary.ContainsKey(id))
            {
                // Null marks the id as pending, so concurrent requests take the second branch
                // below.
                PicturesDictionary[id] = null;
                // Resetting before adding makes the delegate hold exactly this first callback.
                CallbackLoadedDict[id] = null;
                CallbackLoadedDict[id] += callback;
                LoadAnimalPicture(id, (tex) =>
                {
                    if (tex != null)
                    {
                        PicturesDictionary[id] = tex;
                        System.IO.File.WriteAllBytes(filePath, tex.EncodeToPNG());
                    }
                    else
                    {
                        // No picture: the pending marker is dropped so a later request loads again.
                        PicturesDictionary.Remove(id);
                    }
                    // Every queued callback receives the same texture, then the queue is cleared.
                    CallbackLoadedDict[id]?.Invoke(tex);
                    CallbackLoadedDict[id] = null;
                });
            }
            else if(PicturesDictionary[id] == null){
                if (CallbackLoadedDict.ContainsKey(id))
                {
                    CallbackLoadedDict[id] += callback;
                }
                else
                {
                    Debug.LogError("SHOULD EXIST");
                }
            }
            else if (PicturesDictionary.ContainsKey(id))
            {
                callback.Invoke(PicturesDictionary[id]);
            }
        }
        else{
            LoadAnimalPicture(id, (tex) =>
            {
                if (tex != null)
                {
                    PicturesDictionary[id] = tex;
                    System.IO.File.WriteAllBytes(filePath, tex.EncodeToPNG());
                }
                callback.Invoke(tex);
            });
        }
    }
}
