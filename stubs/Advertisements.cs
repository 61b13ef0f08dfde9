// Stand-in for UnityEngine.Advertisements: the ad service is not rebuilt. Every placement is ready, Show plays
// nothing, and a ShowOptions callback is told Finished at once.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId, ShowOptions options = null) => options?.resultCallback?.Invoke(ShowResult.Finished);
    }
}
