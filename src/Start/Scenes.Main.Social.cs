/*
 * Fills the inbox, team and friends views taken from mvc, builds their row prefabs, and wires the
 * post-message alert and the team pop-up found under alerts. Most optional parts go through Hide,
 * which fills and deactivates them, so they stay hidden until the views show them. Each view has
 * its own helper, and they run in the order inbox, team, friends.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // Friends, inbox and team: the inside of their views, their row prefabs and the two social alerts.
    public static partial class Scenes
    {
        static partial void WireSocial(Transform alerts)
        {
            Inbox((MessageView)mvc._mailView);
            TeamScreen((Team)mvc._teamView);
            Friends((FriendsView)mvc._friendsView);

            // Find returns null for a missing child, and then GetComponent throws.
            var post = alerts.Find("PostMessageAlert").GetComponent<PostMessageAlert>();
            Button("Confirm", post.transform, post.Confirm, "OK");
            // Hide returns its argument, so the deactivated button can be stored and then wired.
            post._closeButton = Hide(Add<UIButton>("Close", post.transform));
            Wire(post._closeButton, post.Cancel);
            var popUp = alerts.Find("TeamPopUp").GetComponent<TeamPopUp>();
            Button("OK", popUp.transform, popUp.Close);
        }

        static void Inbox(MessageView inbox)
        {
            Transform t = inbox.transform;
            inbox.PollInviteTime = 30;
            inbox._evenItem = Art("InboxEven");
            inbox._oddITem = Art("InboxOdd");
            inbox._header = Label(t, "", "Header");
            Button("Refresh", t, inbox.PollInvite, "REFRESH");
            // The empty item starts deactivated, while NoMessage below stays visible and is listed
            // in _elements.
            inbox._emptyListItem = Hide(Add<UIText>("Empty", t));
            inbox._listTransform = Make("List", t).GetComponent<RectTransform>();
            inbox.NoMessage = Add<UIText>("NoMessage", t);
            inbox._elements.Add(inbox.NoMessage);
            // The message header, body and invite buttons start hidden, but Accept and Decline
            // already get their handlers here.
            inbox.MessageHeader = Hide(Add<UIText>("MessageHeader", t));
            inbox.MessageBody = Hide(Add<UIText>("MessageBody", t));
            Wire(inbox.Accept = Hide(Add<UIButton>("Accept", t)), inbox.AcceptInvite);
            Wire(inbox.Decline = Hide(Add<UIButton>("Decline", t)), inbox.DeclineInvite);

            UIMessage row = inbox._messagePrefab = Prefab<UIMessage>("Message");
            Wire(row, row.LoadMessage);
            // The delete button gets an Image and its own listener, separate from the row's Wire.
            row._deleteButton.gameObject.AddComponent<Image>();
            row._deleteButton.onClick.AddListener(row.DeleteMessage);
        }

        static void TeamScreen(Team team)
        {
            Transform t = team.transform;
            team.Title = Label(t, "", "Title");
            Wire(team._createButton = Hide(Add<UIButton>("Create", t)), team.OpenCreateTeam);
            Wire(team._joinButton = Hide(Add<UIButton>("Join", t)), team.JoinTeam);
            Wire(team._inviteButton = Hide(Add<UIButton>("Invite", t)), team.OpenSendInvite);
            Wire(team._leaveButton = Hide(Add<UIButton>("Leave", t)), team.LeaveTeam);
            var empty = Add<UIText>("Empty", t);
            // One Text, made by Label under Empty, is both the team's empty message and the
            // UIText's _text.
            team._emptyMessageText = empty._text = Label(empty.transform, "");
            team._emptyListItem = Hide(empty);
            // The feed is a ScrollRect whose Content child serves as the list holder.
            team._scrollRect = Make("Feed", t).AddComponent<ScrollRect>();
            team._listTransform = Make("Content", team._scrollRect.transform).GetComponent<RectTransform>();

            TeamFeedElement post = team._feedPrefab = Prefab<TeamFeedElement>("Post");
            // The search includes inactive children, and it sets the favourite button's label to
            // LIKE.
            post._favoriteButton.GetComponentInChildren<Text>(true).text = "LIKE";
            post._favoriteButton.onClick.AddListener(post.AddLike);

            // The older name-field screen for a new team; nothing in the code opens it.
            var create = Add<CreateTeamView>("CreateTeam", canvas, false);
            // The Create button here only closes the screen.
            Button("Create", create.transform, create.Close, "CREATE");
        }

        static void Friends(FriendsView friends)
        {
            Transform t = friends.transform;
            friends._evenItem = Art("FriendEven");
            friends._oddItem = Art("FriendOdd");
            friends._header = Label(t, "", "Header");
            friends._addFriendButton = Add<UIButton>("AddFriend", t);
            // The add-friend button starts disabled and is listed in the view's _elements.
            friends._addFriendButton._startsDisabled = true;
            Wire(friends._addFriendButton, friends.InviteFriend);
            friends._elements.Add(friends._addFriendButton);
            friends._emptyListItem = Hide(Add<UIText>("Empty", t));
            friends._listTransform = Make("List", t).GetComponent<RectTransform>();

            FriendUI row = friends._friendPrefab = Prefab<FriendUI>("Friend");
            Wire(row, row.InviteFriendToTeam);
            // Delete goes on the row's own delete button, separate from the row's Wire.
            row._deleteButton.onClick.AddListener(row.Delete);
        }

        // An element the scene holds hidden until the code shows it.
        static T Hide<T>(T element) where T : UIBase
        {
            // Fill runs before Deactivate, and the same element is returned, so callers can hide
            // and assign in one expression.
            Fill(element);
            element.Deactivate();
            return element;
        }
    }
}
