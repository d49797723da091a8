/*
 * Passes error messages on to Unity's Debug.LogError.
 */
using UnityEngine;

namespace Assets.Scripts.Wind.Utils
{
    public static class GameDebug
    {
        public static void LogError(string message)
        {
            Debug.LogError(message);
        }
    }
}
