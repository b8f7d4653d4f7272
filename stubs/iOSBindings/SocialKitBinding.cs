// Stand-in for the iOS share-sheet native binding (dranevel.iOS.Social): posts are kept in a list
using System.Collections.Generic;

namespace dranevel.iOS.Social
{
    public static class SocialKitBinding
    {
        public static readonly List<string> Posts = new List<string>();

        public static void PostToFacebook(string text) { Posts.Add("Facebook: " + text); }
        public static void PostToTwitter(string text) { Posts.Add("Twitter: " + text); }
    }
}
