/*
 * Video picker and player. In local mode Awake creates a thumbnail per VideoData under the chien
 * or chat container and opens the panel that matches the consultation's animal. Picking a
 * thumbnail enables the play button. PlayCurrent streams the chosen clip and, in local mode, hides
 * the library and sends the clip's list index through CallApp. PlayFromIndex plays a clip from
 * such an index. The player is stopped and hidden when a clip ends or RequestStopVideo is called.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoLibrary : MonoBehaviour
{

    public Transform videosTransformChien;
    public Transform videosTransformChat;

    public GameObject videosObjectChien;
    public GameObject videosObjectChat;
    public VideoThumbnail thumbnailPrefab;
    public VideoPlayer videoPlayer;
    public Button button;
    public VideoDataLibrary libraryData;

    public Button buttonSelectorChien;
    public Button buttonSelectorChat;

    VideoThumbnail currentPicture;
    public CallApp callApp;

    public bool local = false;

    public void ShowAnimalPanel(bool isChien)
    {
        // The selector for the panel already shown is disabled and the other is enabled, so each
        // button can only switch panels.
        buttonSelectorChien.interactable = !isChien;
        buttonSelectorChat.interactable = isChien;
        videosObjectChien.SetActive(isChien);
        videosObjectChat.SetActive(!isChien);
    }

    public void ToggleVideoLibrary()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }

    void SelectVideo(VideoThumbnail picture)
    {
        if (currentPicture != null)
        {
            currentPicture.ShowSelect(false);
        }

        currentPicture = picture;
        currentPicture.ShowSelect(true);
        // The play button becomes usable only once something is selected, so PlayCurrent always
        // has a currentPicture.
        button.interactable = true;

    }

    public void PlayCurrent()
    {
        videoPlayer.gameObject.SetActive(true);

        // Removing before adding keeps a single handler however many times videos are played.
        videoPlayer.loopPointReached -= HideVideo;
        videoPlayer.loopPointReached += HideVideo;

        // The URL is built from the clip data: a chien clip "a.mp4" is fetched from the
        // "chien/a.mp4" path on the video host.
        videoPlayer.url = "http://videos.service.example/"+ (currentPicture.data.isChien?"chien/":"chat/") + currentPicture.data.clipPath;
        videoPlayer.Play();

        if (local)
        {
            gameObject.SetActive(false);
            // The clip is identified by its position in the shared library list, found here by the
            // same VideoData reference the thumbnail holds.
            callApp.SendVideoOrder(libraryData.library.IndexOf(currentPicture.data));
        }
    }

    private void Awake()
    {
        if (local)
        {
            foreach (VideoData a in libraryData.library)
            {
                VideoThumbnail picture = Instantiate(thumbnailPrefab, a.isChien?videosTransformChien:videosTransformChat);
                picture.FeedVideo(a,SelectVideo);
            }
            // Local mode needs a CallManager in the scene; its consultation's animal chooses the
            // first panel.
            var consult = FindObjectOfType<CallManager>().consultation;


            ShowAnimalPanel(consult.animal.IsDog());

        }
    }

    public void RequestStopVideo()
    {
        HideVideo(videoPlayer);
        if (local)
        {
            callApp.SendVideoStopOrder();
        }
    }

    /// <summary>
    /// Takes a VideoPlayer so it matches loopPointReached and can be added as its handler; the url
    /// is left as it was.
    /// </summary>
    void HideVideo(VideoPlayer source)
    {

        videoPlayer.Stop();
        videoPlayer.clip = null;

        videoPlayer.gameObject.SetActive(false);
    }

    /// <summary>
    /// The index must be within the library list; no selection is made and no order is sent.
    /// </summary>
    internal void PlayFromIndex(int index)
    {


        videoPlayer.gameObject.SetActive(true);

        VideoData data = libraryData.library[index];
        videoPlayer.loopPointReached -= HideVideo;
        videoPlayer.loopPointReached += HideVideo;

        videoPlayer.url = "http://videos.service.example/" + (data.isChien ? "chien/" : "chat/") + data.clipPath;
        videoPlayer.Play();
    }
}
