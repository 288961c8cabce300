// Stand-in for Unity Ads 1.x (UnityEngine.Advertisements): always ready; showing an ad only prints it.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isReady(string zoneId = null) { return true; }

        public static void Show(string zoneId = null) { Debug.Log("Advertisement.Show"); }
    }
}
