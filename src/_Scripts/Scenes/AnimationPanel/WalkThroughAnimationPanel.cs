/*
 * Plays a walkthrough entrance animation: every fade group is made transparent and every scale
 * group is shrunk to zero, then one DOTween sequence restores them in a staggered order.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class WalkThroughAnimationPanel : MonoBehaviour
{
    public List<RectTransform> scaleAnimationGroups;
    public List<CanvasGroup> fadeAnimationGroups;
    public float animationDuration = 0.5f;

    public void startAnimation()
    {
        for (int i = 0; i < fadeAnimationGroups.Count; i++)
        {
            fadeAnimationGroups[i].alpha = 0;
        }
        for (int i = 0; i < scaleAnimationGroups.Count; i++)
        {
            scaleAnimationGroups[i].DOScale(new Vector3(0, 0), 0);
        }
        Sequence sequence = DOTween.Sequence();
        for (int i = 0; i < fadeAnimationGroups.Count; i++)
        {
            // Each list is split into equal back-to-back slots spanning animationDuration: with 4
            // groups and 0.5 s, item i starts at 0.125·i and lasts 0.125 s. The fade and scale
            // lists are staggered separately and overlap.
            sequence.Insert(animationDuration / fadeAnimationGroups.Count * i, fadeAnimationGroups[i].DOFade(1, animationDuration / fadeAnimationGroups.Count));
        }
        for (int i = 0; i < scaleAnimationGroups.Count; i++)
        {
            sequence.Insert(animationDuration / scaleAnimationGroups.Count * i, scaleAnimationGroups[i].DOScale(new Vector3(1, 1, 1), animationDuration / scaleAnimationGroups.Count));
        }
        sequence.Play();
    }
}
