/*
 * Asset holding the ordered VideoData list; VideoLibrary uses positions in this list as video
 * indices.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName ="VideoDataLibrary",menuName ="LiveVet2019/VideoDataLibrary",order =0)]
public class VideoDataLibrary : ScriptableObject
{
    [SerializeField]
    public List<VideoData> library;

}
