/*
 * Holds the text fields a comment row fills: comment body and time.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommentBox : MonoBehaviour
{
    public Text commentText;
    public Text timeText;
}
