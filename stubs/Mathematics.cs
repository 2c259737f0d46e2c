// Stand-in for Unity.Mathematics (Unity package): the game imports `math` statically but calls none of it.
namespace Unity.Mathematics
{
    public static class math
    {
    }
}
