/*
 * Exposes the star target position set in the inspector. It shakes the main camera when that
 * camera carries a CameraShake, and does nothing if it has none or there is no main camera.
 */
using UnityEngine;
using Assets.Scripts.Wind.Pattern;

public class UIManager : MonoBehaviourSingleton<UIManager>
{
    [SerializeField]
    private Vector3 _targetStarPosition;

    public Vector3 TargetStarPosition
    {
        get { return _targetStarPosition; }
    }

    public void ShakeCamera()
    {
        var shake = Camera.main ? Camera.main.GetComponent<CameraShake>() : null;
        if (shake)
        {
            shake.DoShake();
        }
    }
}
