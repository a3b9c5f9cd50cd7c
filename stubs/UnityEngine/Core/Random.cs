// Stand-in for Unity's Random: src only names it in a using alias, so it holds no members.
namespace UnityEngine
{
    public static class Random { }
}
