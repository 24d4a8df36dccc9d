using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the friend or challenge list: the friend, the row's objects and picture state, and
/// the row's buttons handed on to the list with the row.
/// </summary>
public class FriendHelperObject
{
    public GigyaUser friend;
    public ChallengeInfo challenge;
    public GameObject listObject;
    public RectTransform container;
    public RawImage pictureHolder;
    public Vector3 identityPosition;
    // A new row shows its content until the list's clipping hides it.
    public bool isVisible = true;
    public bool pictureIsLoading;
    public bool pictureIsSet;

    public UIEvent<FriendHelperObject> onClick;
    public UIEvent<FriendHelperObject> onAccept;
    public UIEvent<FriendHelperObject> onDecline;

    public FriendHelperObject(UIEvent<FriendHelperObject> onClick, UIEvent<FriendHelperObject> onDecline)
    {
        this.onClick = onClick;
        this.onDecline = onDecline;
    }

    public void HandleClick()
    {
        if (onClick != null)
        {
            onClick(this);
        }
    }

    public void HandleAccept()
    {
        if (onAccept != null)
        {
            onAccept(this);
        }
    }

    public void HandleDecline()
    {
        if (onDecline != null)
        {
            onDecline(this);
        }
    }
}
