// Stand-in for the Unity engine (TextMeshPro package): the TMPro namespace only, nothing of it is used.
namespace TMPro
{
    internal static class TMP_Placeholder
    {
    }
}
