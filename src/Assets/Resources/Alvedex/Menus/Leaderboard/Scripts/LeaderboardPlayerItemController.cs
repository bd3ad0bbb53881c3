/*
 * Holds one leaderboard row's UI references: profile image loader plus rank, name and points
 * texts.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlreDex.Utils;
using AlreDex;

public class LeaderboardPlayerItemController : MonoBehaviour
{
    public ImageLoader profileImageLoader;
    public Text rankText;
    public Text nameText;
    public Text pointsText;
}
