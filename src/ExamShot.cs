/*
 * One exam picture: base64 PNG, annotation and zone coordinates as text.
 */
using UnityEngine; 
public class ExamShot
{
    public string data;
    public string annotation;
    public string zoneX1;
    public string zoneY1;
    public string zoneX2;
    public string zoneY2;
}
