/*
 * Declares an empty MonoBehaviour with no fields or behavior.
 */
using UnityEngine;
using Assets.Scripts.Wind.Pattern;

sealed internal class SaveTransform : MonoBehaviour
{
}
