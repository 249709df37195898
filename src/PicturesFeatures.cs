/*
 * Component with empty Start and Update; attaching it adds no behaviour.
 */
using UnityEngine;

public class PicturesFeatures : MonoBehaviour
{
    void Start()
    {
        
    }
    void Update()
    {
        
    }
}
