/*
 * Drives the friends, inbox and team screens end to end through the running app. Each test gives
 * two phones their own data folders from Fresh() but points both at one server folder. Whatever
 * one phone sends through AWSBinding is read by the other after Phone relaunches on the other
 * folder. The helpers press controls by label, type into named fields and wait simulated seconds,
 * and Posts reads the feed back by scraping message texts from the screen dump. Some setups write
 * to the server directly through AWSBinding, or edit the stored DynamoDB table file, to reach
 * states the screens would be slow to produce.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using Amazon.DynamoDBv2.Model;
using dranevel.UI;
using UnityEngine;
using Xunit;
using static LanlevexFit.Tests.TestApp;

namespace LanlevexFit.Tests
{
    // Friends, inbox and team (issue 13): two phones, each its own data folder, sharing one server folder.
    [Collection("engine")]
    public class SocialTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with a new, empty server
        /// folder and two new phone folders.
        /// </summary>
        readonly string server = Fresh(), alice = Fresh(), bob = Fresh();

        // Starts the app on a phone signed in with Facebook; a new account chooses its username first.
        void Phone(string data, string username, bool signUp = false)
        {
            // FB.User is set before Launch, so the Facebook sign-in made at start resolves to
            // "fb-" plus the username on this phone.
            Device(data, server);
            FB.User = "fb-" + username;
            Launch(seconds: 3);
            // A returning user is signed in again by the start and goes home.
            if (!signUp) return;
            // A new account walks the intro and the Facebook login by hand; the waits give the
            // sign-in and the username check time to answer before the next press.
            Press("Skip Intro");
            Press("Log in with Facebook");
            Engine.Wait(3);
            Engine.Type("UserName", username);
            Press("Confirm");
            Engine.Wait(3);
        }

        static void Open(string entry)
        {
            // Every entry except "Team" is reached through the menu; "Team" is pressed without
            // opening it.
            if (entry != "Team") Press("Menu");
            Press(entry);
            Engine.Wait(0.5f);
            // Each view greets a first visit.
            if (AlertView.IsOpen) Press("OK");
        }

        static void Answer(string text)
        {
            // Answer fills the alert's field named inputField and confirms it; the one-second wait
            // covers the server round trip the answer starts.
            Engine.Type("inputField", text);
            Press("OK");
            Engine.Wait(1);
        }

        static void Refresh()
        {
            Press("REFRESH");
            Engine.Wait(1);
        }

        static Team TeamView { get { return (Team)((MainViewController)UIViewController.Instance)._teamView; } }

        /// <summary>
        /// An empty TeamID means the user is on no team, as the leave and failed-join checks
        /// assert.
        /// </summary>
        static string TeamId { get { return LanlevexFitUser.CurrentUser.GetDataFromDataSet("TeamID"); } }

        static string[] Posts()
        {
            // Each messageText value in the screen dump comes back in screen order, and duplicates
            // are kept, so tests can compare Length with the Distinct count to catch a post drawn
            // twice.
            return Regex.Matches(Engine.Screen(), "messageText: \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void FriendsAddByUsernameAcceptOnBothSidesInviteToTeamAndRemove()
        {
            // Both accounts are made first, bob and then alice, so alice's phone is the active one
            // when the test goes on.
            Phone(bob, "bob", true);
            Phone(alice, "alice", true);
            Open("Friends");
            Press("ADD FRIEND");
            // A username that no account has gives the not-exist alert, which must be dismissed
            // before the real request.
            Answer("nobody");
            Shows("The username you entered doesn't exist.");
            Press("OK");
            Press("ADD FRIEND");
            Answer("bob");
            // carol's request to bob is sent straight through the binding, with no third phone
            // involved.
            AWSBinding.Instance.InviteFriend("carol", "bob");
            Engine.Wait(0.2f);

            // The requests reach bob's inbox at the next timed poll; alice's is accepted second.
            Phone(bob, "bob");
            Open("Inbox");
            // No Refresh is pressed here; the long wait alone must bring the requests in.
            Engine.Wait(31);
            Press("carol");
            // A refresh rebuilds the list, and the open message goes with it.
            Refresh();
            // After the refresh the ACCEPT of carol's opened message is gone, so carol must be
            // tapped again before accepting.
            Assert.DoesNotContain("\"ACCEPT\"", Engine.Screen());
            Press("carol");
            Press("ACCEPT");
            Engine.Wait(1);
            Press("alice");
            Engine.Wait(0.1f);
            Shows("You have recieved a friend request from alice!");
            Press("ACCEPT");
            Engine.Wait(1);
            Open("Friends");
            // Accepting alice's request puts her on bob's friends list at once.
            Shows("Text: \"alice\"");

            Phone(alice, "alice");
            Open("Inbox");
            Refresh();
            Press("bob");
            Shows("Your friend request has been accepted.");
            Open("Team");
            Press("CREATE TEAM");
            Answer("Runners");
            // The post goes onto the team feed directly, so bob has exactly one post to see after
            // he joins.
            TeamView.PostMessage(new TeamMessage { MessagePrefix = "05-01-2024", Owner = "alice", Content = "ran" });
            Open("Friends");
            Press("bob");
            Shows("Invite bob to your team?");
            Press("OK");
            Engine.Wait(1);
            // Removing bob from alice's friends empties her list; the invite she just sent still
            // reaches his inbox, as the next part shows.
            Press("deleteButton");
            Shows("( add some friends )");

            Phone(bob, "bob");
            Open("Inbox");
            Refresh();
            Press("Runners");
            Shows("You have been invited to joint team Runners!");
            Press("ACCEPT");
            Engine.Wait(1);
            Open("Team");
            // Joining through the invite shows alice's single post in bob's feed.
            Assert.Equal(new[] { "ran" }, Posts());
        }

        [Fact]
        public void InboxAcceptDeclineAndDeleteActOnTheTappedMessage()
        {
            Phone(bob, "bob", true);
            Phone(alice, "alice", true);
            Open("Team");
            Press("CREATE TEAM");
            Answer("Runners");
            // The team id is kept so later asserts can tell whether bob joined Runners or stayed
            // put.
            string runners = TeamId;
            // Another team's invite, a friend request and two acceptances of bob's own requests, all before bob looks.
            var walkers = new TeamInfo { TeamID = "walkers", TeamName = "Walkers" };
            walkers.Members.Add("carol");
            // Walkers is stored on the server with carol as a member, so its invite names a team
            // that exists.
            AWSBinding.Instance.UpdateTeam(walkers);
            foreach (var send in new System.Action[] { () => AWSBinding.Instance.InviteTeammate("bob", runners, "Runners"),
                     () => AWSBinding.Instance.InviteTeammate("bob", "walkers", "Walkers"), () => AWSBinding.Instance.InviteFriend("alice", "bob"),
                     () => AWSBinding.Instance.AcceptFriend("carol", "bob"), () => AWSBinding.Instance.AcceptFriend("dave", "bob") })
            {
                // The short gap after each send keeps the five messages in send order on the
                // server.
                send();
                Engine.Wait(0.2f);
            }

            Phone(bob, "bob");
            Open("Inbox");
            Refresh();
            // Leaving for Calendar and coming back must still list the messages loaded by the
            // refresh.
            Open("Calendar");
            Open("Inbox");
            Assert.DoesNotContain("( you have nothing in your inbox )", Engine.Screen());
            Press("dave");
            Shows("Your friend request has been accepted.");
            // Both acceptances of bob's own requests are on his friends list by now, in send
            // order.
            Assert.Equal(new[] { "carol", "dave" }, LanlevexFitUser.CurrentUser.FriendsList);
            // Runners is opened and three other rows are then deleted; the ACCEPT that follows
            // must still act on the Runners invite.
            Press("Runners");
            // Deleting rows from the bottom (dave, carol, alice's request) leaves the open invite to Runners.
            for (int i = 0; i < 3; i++) Press("deleteButton");
            Press("ACCEPT");
            Engine.Wait(1);
            Assert.Equal(runners, TeamId);
            // REFRESH tapped twice before the answer comes.
            Press("REFRESH");
            Refresh();
            // After the doubled refresh, neither the deleted request nor the accepted invite is
            // listed again.
            Assert.DoesNotContain("\"alice\"", Engine.Screen());
            Assert.DoesNotContain("\"Runners\"", Engine.Screen());
            Press("Walkers");
            Press("DECLINE");
            // Declining Walkers takes the invite out of the inbox and leaves bob on Runners.
            Engine.Wait(1);
            Refresh();
            Shows("( you have nothing in your inbox )");
            Assert.Equal(runners, TeamId);
        }

        [Fact]
        public void TeamCreateInviteJoinFromTheInboxAndLeave()
        {
            Phone(bob, "bob", true);
            Phone(alice, "alice", true);
            Open("Team");
            // Without an invite, JOIN TEAM only explains how joining works.
            Press("JOIN TEAM");
            Shows("To join a team, you need an invitation.");
            Press("OK");
            Press("CREATE TEAM");
            Shows("Team Name");
            Answer("Runners");
            Shows("( you have no updates )");
            // Fifteen posts go under one day's prefix and twelve under the next.
            for (int i = 0; i < 27; i++)
                TeamView.PostMessage(new TeamMessage { MessagePrefix = i < 15 ? "05-01-2024" : "05-02-2024", Owner = "alice", Content = "post " + i });
            Press("INVITE MEMBER");
            Answer("bob");

            Phone(bob, "bob");
            Open("Inbox");
            Refresh();
            Press("Runners");
            Press("ACCEPT");
            Engine.Wait(1);
            Open("Team");
            Shows("LEAVE TEAM");

            // Bob is on alice's team for her too.
            Phone(alice, "alice");
            Open("Team");
            Press("INVITE MEMBER");
            // The server's team record already lists bob, so a second invite is refused.
            Answer("bob");
            Shows("This user is already a team member.");

            Phone(bob, "bob");
            Open("Team");
            Press("LEAVE TEAM");
            Shows("Are you sure you want to leave?");
            Press("OK");
            Engine.Wait(1);
            Shows("CREATE TEAM");
            // After leaving, the view offers CREATE TEAM again and the stored TeamID is empty.
            Assert.Equal("", TeamId);

            // An invite to a team whose members have all left since joins nothing and leaves the screen working.
            AWSBinding.Instance.InviteTeammate("bob", "gone", "Gone");
            Open("Inbox");
            Refresh();
            Press("Gone");
            Press("ACCEPT");
            Engine.Wait(1);
            Open("Team");
            Shows("CREATE TEAM");
            Assert.Equal("", TeamId);

            // Joining another team, as an accepted invite does, shows it at once with its own feed, not the rest of the old one's.
            var walkers = new TeamInfo { TeamID = "walkers", TeamName = "Walkers", OwnerID = "carol", Members = { "carol" }, MessagePrefixes = { "walkers-05-03-2024" } };
            AWSBinding.Instance.UpdateTeam(walkers);
            for (int i = 0; i < 8; i++)
                AWSBinding.Instance.UpdateMessage(new TeamMessage { MessagePrefix = "walkers-05-03-2024", Owner = "carol", Content = "walk " + i });
            // SetTeamID moves the signed-in user to Walkers directly; the feed must then hold its
            // 8 posts, none repeated and none of Runners' 27.
            AWSBinding.Instance.SetTeamID("walkers");
            Engine.Wait(1);
            Shows("LEAVE TEAM");
            Assert.Equal(8, Posts().Length);
            Assert.All(Posts(), p => Assert.StartsWith("walk", p));
            Assert.Equal(Posts().Distinct(), Posts());
        }

        [Fact]
        public void PostAfterAWorkoutShowsInEveryMembersFeedAndGetsALike()
        {
            Phone(bob, "bob", true);
            Phone(alice, "alice", true);
            Open("Team");
            Press("CREATE TEAM");
            Answer("Runners");
            string runners = TeamId;
            // The completion view's "Post to Team Feed" posts its text, "Ran 5 km", to the user's
            // current team.
            GoalCompleteView.Display("Ran 5 km", 100);
            Press("Post to Team Feed");
            Press("DONE");
            Open("Team");
            Engine.Wait(1);
            Assert.Equal(new[] { "Ran 5 km" }, Posts());

            // Bob joins as an accepted invite does, and sees the team's feed at once.
            Phone(bob, "bob");
            AWSBinding.Instance.SetTeamID(runners);
            Engine.Wait(1);
            Open("Team");
            Assert.Equal(new[] { "Ran 5 km" }, Posts());
            Shows("favoriteCountText: \"0\"");
            // Two LIKE presses by one user leave the count at 1, and alice sees that same count
            // from the server.
            Press("LIKE");
            Press("LIKE");
            Shows("favoriteCountText: \"1\"");

            Phone(alice, "alice");
            Open("Team");
            Shows("favoriteCountText: \"1\"");
        }

        [Fact]
        public void PostMessageAlertShownAgainFromItsCallbackAnswersTheNewCaller()
        {
            Phone(alice, "alice", true);
            // answers records which callback ran and in what order.
            var answers = new List<string>();
            PostMessageAlert post = PostMessageAlert.Instance;
            // A's confirm callback presents B, and B's cancel callback presents C, so each press
            // must reach the caller that presented most recently rather than the callback that is
            // still running.
            post.Present("Post", "A", "", text => {
                answers.Add("A");
                post.Present("Post", "B", "", null, () => {
                    answers.Add("B cancelled");
                    post.Present("Post", "C", "", t => answers.Add("C"), null);
                }, true);
            }, null);
            Press("PostMessageAlert/Confirm");
            Press("PostMessageAlert/Close");
            Press("PostMessageAlert/Confirm");
            Assert.Equal(new[] { "A", "B cancelled", "C" }, answers);
        }

        [Fact]
        public void FeedPagesAsTheUserScrollsWithoutRepeatsOnEveryVisit()
        {
            Phone(alice, "alice", true);
            Open("Team");
            Press("CREATE TEAM");
            Answer("Runners");
            // 15 posts one day and 12 the next: the first page takes all of the first day and 5 of the second.
            for (int i = 0; i < 27; i++)
                TeamView.PostMessage(new TeamMessage { MessagePrefix = i < 15 ? "05-01-2024" : "05-02-2024", Owner = "alice", Content = "post " + i });
            // The wait lets all 27 posts reach the server before alice's phone is relaunched and
            // the feed loads fresh from it.
            Engine.Wait(1);

            Phone(alice, "alice");
            for (int visit = 0; visit < 3; visit++)
            {
                Open("Team");
                Engine.Wait(1);
                // The first page holds 20 posts, the first day's 15 and 5 of the next; the drag
                // from top to bottom loads the other 7, with no repeats, on each of three visits.
                Assert.Equal(20, Posts().Distinct().Count());
                Engine.Drag(540, 0, 540, 1900);
                Engine.Wait(1);
                Assert.Equal(27, Posts().Length);
                Assert.Equal(27, Posts().Distinct().Count());
                Open("Calendar");
            }
        }

        [Fact]
        public void AFeedWhoseFirstPageHoldsItAllStillScrollsOnLaterVisits()
        {
            Phone(alice, "alice", true);
            Open("Team");
            Press("CREATE TEAM");
            Answer("Runners");
            for (int i = 0; i < 22; i++)
                TeamView.PostMessage(new TeamMessage { MessagePrefix = "05-01-2024", Owner = "alice", Content = "post " + i });
            Engine.Wait(1);

            Phone(alice, "alice");
            for (int visit = 0; visit < 2; visit++)
            {
                Open("Team");
                Engine.Drag(540, 0, 540, 1900);
                Engine.Wait(1);
                // The scroll view is still enabled after a scroll that finds nothing more to load.
                Assert.True(TeamView._scrollRect.enabled);
                Open("Calendar");
            }

            // A day the team lists with no posts in it, loaded by the scroll, ends the load as well.
            AWSBinding.Instance.UpdateTeam(new TeamInfo { TeamID = TeamId, TeamName = "Runners", OwnerID = "alice", Members = { "alice" },
                MessagePrefixes = { TeamId + "-05-01-2024", TeamId + "-05-02-2024" } });
            Engine.Wait(0.2f);
            Phone(alice, "alice");
            Open("Team");
            Engine.Drag(540, 0, 540, 1900);
            Engine.Wait(1);
            Assert.True(TeamView._scrollRect.enabled);
        }

        [Fact]
        public void AFeedDayWithNoPostsIsPassedWhileScrolling_APageWithoutNetworkShowsTheError()
        {
            Phone(alice, "alice", true);
            Open("Team");
            Press("CREATE TEAM");
            Answer("Runners");
            // 15, 5, 1 and 2 posts on four days: the first page ends with the second day.
            for (int i = 0; i < 23; i++)
                TeamView.PostMessage(new TeamMessage { MessagePrefix = "05-0" + (i < 15 ? 1 : i < 20 ? 2 : i < 21 ? 3 : 4) + "-2024", Owner = "alice", Content = "post " + i });
            Engine.Wait(1);
            // The third day's post is gone from the server, so that day finds nothing.
            string table = Path.Combine(server, "aws", "dynamodb", "MessageData.json");
            var items = JsonSerializer.Deserialize<List<Dictionary<string, AttributeValue>>>(File.ReadAllText(table));
            // The stored table is a JSON list of items keyed by attribute name; every item whose
            // MessagePrefix ends with the third day is dropped.
            items.RemoveAll(m => m["MessagePrefix"].S.EndsWith("05-03-2024"));
            File.WriteAllText(table, JsonSerializer.Serialize(items));

            Phone(alice, "alice");
            Open("Team");
            Engine.Wait(1);
            Engine.Drag(540, 0, 540, 1900);
            Engine.Wait(1);
            // 22 is the 23 posts minus the one removed, so the scroll went past the empty day and
            // loaded the fourth.
            Assert.Equal(22, Posts().Distinct().Count());

            Open("Calendar");
            Open("Team");
            // With reachability set to NotReachable, the next page's load must show the database
            // error instead of failing silently.
            Application.internetReachability = NetworkReachability.NotReachable;
            Engine.Drag(540, 0, 540, 1900);
            Engine.Wait(1);
            Shows("We experienced an error when connecting to the database.");
        }
    }
}
