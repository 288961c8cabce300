// Stand-in for NGUI's NGUITools helper class.
public static class NGUITools
{
    // Both ends inclusive.
    public static int RandomRange(int min, int max)
    {
        return min == max ? min : UnityEngine.Random.Range(min, max + 1);
    }
}
