// Stand-in for Unity's UnityEngine.Assertions namespace: src imports it but calls nothing in it.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
