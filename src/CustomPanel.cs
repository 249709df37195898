/*
 * Fades every Graphic under the panel, including inactive ones gathered in Start, to transparent.
 * The fades are joined into one DOTween sequence, so the callback runs once when all have
 * finished.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CustomPanel : MonoBehaviour
{
    public bool hasHeader;
    public GameObject returnPanel;

    private Graphic[] graphics;
    private void Start()
    {
        graphics = GetComponentsInChildren<Graphic>(true);
    }

    /// <summary>
    /// Needs Start to have run, because graphics is null before that.
    /// </summary>
    public void FadeToZero(float duration, Action callback)
    {
        Sequence fade = DOTween.Sequence();
        foreach (var item in graphics)
        {
            fade.Join(item.DOFade(0, duration));
        }
        fade.OnComplete(delegate() {callback();});
    }
}
