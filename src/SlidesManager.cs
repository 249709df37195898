/*
 * Cycles through the children of a slide container by fading out the current slide's graphics and
 * fading in the next one's with a DOTween sequence, and highlights the matching dot image. While
 * the object is enabled and the transition time is nonzero, it advances on that interval, wrapping
 * to the first slide after the last.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SlidesManager : MonoBehaviour
{
    public Transform slidesTransform;
    public GameObject slideDotsIndicator;

    private int curIndex = 0;

    private Image[] dots;

    [SerializeField]
    private float transitionTime;

    private void SetSlide(int newIndex)
    {
        var myTween = DOTween.Sequence();
        foreach (var graphic in slidesTransform.GetChild(curIndex).GetComponentsInChildren<Graphic>())
        {
            myTween.Join(graphic.DOFade(0, 0.5f));
        }

        myTween.AppendInterval(0.1f);

        foreach (var graphic in slidesTransform.GetChild(newIndex).GetComponentsInChildren<Graphic>())
        {
            myTween.Join(graphic.DOFade(1, 0.5f));
        }

        for (int i = 0; i < dots.Length; i++)
        {
            Color col = dots[i].color;
            // Dot i is paired with child i: the active dot is fully opaque and the others stay at
            // 0.2 alpha.
            col.a = (i == newIndex ? 1 : 0.2f);
            dots[i].color = col;
        }

        curIndex = newIndex;
    }

    public void NextSlide()
    {
        int next = curIndex + 1;
        // With 3 slides, index 2 gives next 3, which wraps to 0.
        if (next >= slidesTransform.childCount) next = 0;
        SetSlide(next);
    }

    private void OnDisable()
    {
        // OnEnable schedules the repeat again, so re-enabling the object resumes auto-advance.
        CancelInvoke("NextSlide");
    }

    void OnEnable()
    {
        dots = slideDotsIndicator.GetComponentsInChildren<Image>();

        // A zero transition time turns off auto-advance, leaving NextSlide to be called from
        // outside.
        if (transitionTime != 0)
        {
            InvokeRepeating("NextSlide", transitionTime, transitionTime);
        }
    }

}
