/*
 * Comment box variant that also holds a loader for the commenter's profile image.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoachCommentBox : CommentBox
{
    public ImageLoader profileImageLoader;
}
