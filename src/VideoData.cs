/*
 * Serializable description of one library video, marked as chien or chat by isChien.
 */
using UnityEngine;

[System.Serializable]
public class VideoData 
{
    [SerializeField]
    public Texture2D thumbnail;
    [SerializeField]
    public string title;
    [SerializeField]
    public string clipPath;

    [SerializeField] public bool isChien;
}
