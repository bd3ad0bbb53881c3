/*
 * Fills a chat-style list with a food log's comments, picking a prefab by author, and scrolls the
 * list to the bottom. Assigning foodLog creates a box for each existing comment and schedules a
 * layout rebuild. addComment also takes single new comments, after which the caller starts
 * rebuildLayout itself.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TaldeDor;
using AlreDex.Utils;


public class FoodDetailCommentController : MonoBehaviour
{
	public RectTransform    chatContainer;
	public GameObject       myCommentPrefab;
	public GameObject       coachCommentPrefab;
    public GameObject       emptyContentPlaceHolder;
    float nextY;

    private FoodLog _foodLog;
    public FoodLog foodLog
    {
        get {return _foodLog;}
        // Each assignment adds boxes for every comment without clearing the container; an empty
        // list only shows the placeholder, and null changes nothing on screen.
        set { 
            _foodLog = value;
            if(_foodLog != null)
            {
                emptyContentPlaceHolder.SetActive(_foodLog.comments.Count == 0);
                if (_foodLog.comments.Count > 0)
                {
                    foreach (var comment in _foodLog.comments)
                    {
                        this.addComment(comment);
                    }
                    StartCoroutine(rebuildLayout());
                }
            }
        }
    }



    /// <summary>
    /// Waits for the end of the frame so rect sizes reflect new children. It scrolls only when the
    /// content is taller than its parent: content 1200 tall in an 800 viewport tweens the anchored
    /// Y to 400 over one second.
    /// </summary>
    IEnumerator scrollToBottom(bool animated)
    {
        yield return new WaitForEndOfFrame();
        Vector2 pos = chatContainer.anchoredPosition;
        if (chatContainer.rect.height > chatContainer.parent.GetComponent<RectTransform>().rect.height)
        {
            float y = chatContainer.rect.height - chatContainer.parent.GetComponent<RectTransform>().rect.height; 
            if (!animated)
            {
                pos.y = y;
            }
            else
            {
                chatContainer.DOAnchorPosY(y, 1);
            }
        }
    }


	public void addComment(FoodLog.Comment comment)
	{
        GameObject newCommentBoxParent = null;
        CommentBox commentBox = null;
        // Comments whose serviceAccount matches the current user get the own-comment prefab; all
        // others are treated as coach comments.
        if (comment.serviceAccount.Equals(User.I.serviceAccount))
        {
            newCommentBoxParent = Instantiate(this.myCommentPrefab);
            commentBox = newCommentBoxParent.GetComponentInChildren<CommentBox>();
        }
        else 
        {
			newCommentBoxParent = Instantiate (this.coachCommentPrefab);
			commentBox = newCommentBoxParent.GetComponentInChildren<CoachCommentBox>();
            // Without a profile image URL, the loader's error placeholder texture is set directly
            // on the box's RawImage.
            if (comment.profileImageUrl != null)
            {
				(commentBox as CoachCommentBox).profileImageLoader.load(comment.profileImageUrl, true);
            }
            else 
			{
				(commentBox as CoachCommentBox).GetComponent<RawImage> ().texture = (commentBox as CoachCommentBox).profileImageLoader.errorPlaceHolder;
            }
        }
        // worldPositionStays is false, so the prefab keeps its local layout values under the
        // container.
        newCommentBoxParent.transform.SetParent(this.chatContainer, false);
        commentBox.commentText.text = comment.comment;
        // Adding any comment hides the empty placeholder.
        emptyContentPlaceHolder.SetActive(false);
	}

    /// <summary>
    /// Waits for the end of the frame, forces the container's layout to update at once so its
    /// height includes the new boxes, then starts the animated scroll.
    /// </summary>
    public IEnumerator rebuildLayout()
    {
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(this.chatContainer);
        StartCoroutine(scrollToBottom(true));
    }

    void Update()
    {
        
    }
}
