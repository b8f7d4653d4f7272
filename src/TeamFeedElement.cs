/*
 * One team feed entry showing a message's owner, its text and its like count. Initialize binds a
 * TeamMessage and activates the element; AddLike records the current user's like on that same
 * message object and sends it through AWSBinding. Enabled and Disabled switch whether the favorite
 * button can be pressed, and PresentVisuals shows or hides every image and text, skipping
 * unassigned ones.
 */
using Amazon.DynamoDBv2.DataModel;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

public class TeamFeedElement : UIBase
{
    public Text _userNameText;
    public Text _messageText;
    public Text _favoriteCountText;

    public Image _leftIconCircle;
    public Image _leftIcon;
    public Image _favoriteCountCircle;
    public Image _favoriteIcon;
    public Image _background;

    public Button _favoriteButton;

    private TeamMessage _info;

    protected override void Disabled()
    {
        base.Disabled();
        if(_favoriteButton) { _favoriteButton.interactable = false; }
    }

    protected override void Enabled()
    {
        base.Enabled();
        if(_favoriteButton) { _favoriteButton.interactable = true; }
    }

    public override void PresentVisuals(bool display)
    {
        base.PresentVisuals(display);
        if(_userNameText) { _userNameText.enabled = display; }
        if(_messageText) { _messageText.enabled = display; }

        if(_background) { _background.enabled = display; }
        if(_leftIcon) { _leftIcon.enabled = display; }
        if(_leftIconCircle) { _leftIconCircle.enabled = display; }
        if(_favoriteIcon) { _favoriteIcon.enabled = display; }

        if(_favoriteButton)
        {
            _favoriteButton.enabled = display;
            if(_favoriteButton.image) { _favoriteButton.image.enabled = display; }
        }

        if(_favoriteCountCircle) { _favoriteCountCircle.enabled = display; }
        if(_favoriteCountText) { _favoriteCountText.enabled = display; }
    }

    /// <summary>
    /// Must run before AddLike, which reads _info.
    /// </summary>
    public void Initialize(TeamMessage info)
    {
        _info = info;

        _userNameText.text = _info.Owner;
        _messageText.text = _info.Content;
        _favoriteCountText.text = _info.UserLikes.Count.ToString();
        Activate();
    }

    public void AddLike()
    {    
        // Nothing happens without a signed-in user or when that user id is already in UserLikes,
        // so each user is counted once.
        if(LanlevexFitUser.CurrentUser == null || _info.UserLikes.Contains(LanlevexFitUser.CurrentUser.UserId)) { return; }
        _info.UserLikes.Add(LanlevexFitUser.CurrentUser.UserId);
        // A message with 3 likes shows 4 here, before the update is sent.
        _favoriteCountText.text = _info.UserLikes.Count.ToString();
        AWSBinding.Instance.UpdateMessage(_info);
    }
}
