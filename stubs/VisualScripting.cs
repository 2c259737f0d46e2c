// Stand-in for Unity.VisualScripting (Unity package): the two extension methods the game calls.
using UnityEngine;

namespace Unity.VisualScripting
{
    public static class StringUtility
    {
        public static string FirstCharacterToUpper(this string s)
        {
            if (string.IsNullOrEmpty(s) || char.IsUpper(s[0]))
            {
                return s;
            }
            return char.ToUpper(s[0]) + s.Substring(1);
        }
    }

    public static class ComponentHolderProtocol
    {
        public static T AddComponent<T>(this UnityEngine.Object uo) where T : Component => ((Component)uo).gameObject.AddComponent<T>();
    }
}
