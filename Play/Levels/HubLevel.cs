using UnityEngine;

namespace Play
{
    public static partial class Levels
    {
        private static void HubLevel()
        {
            Camera();
            Players(new Vector3(0, -4), new Vector3(2, -4), new Vector3(-2, -4), new Vector3(4, -4));
        }
    }
}
