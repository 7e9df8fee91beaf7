// Stand-in for the Unity Ads service (UnityEngine.Advertisements), an ad network that cannot be
// reached here: Show prints that a rewarded ad played and answers Finished, or the result that a
// test's own call set in Advertisement.result.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback { get; set; } }

    public static class Advertisement
    {
        public static ShowResult result = ShowResult.Finished;
        static Advertisement() { Host.reset += () => result = ShowResult.Finished; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine("Unity Ads: rewarded ad '" + placementId + "' played: " + result);
            showOptions?.resultCallback?.Invoke(result);
        }
    }
}
