/*
 * Rotates the object around Z by a fixed angle on each accepted tap, tweening over half a second
 * and rejecting taps while a turn is still running.
 */
using UnityEngine;
using Assets.Scripts.Wind.Audio;

namespace Assets.Scripts
{
    sealed internal class RotateWhenTap : MonoBehaviour, Sprite2DTap// moveobject don't have rigidbody
    {
        [SerializeField]
        private float _angle;
        private float _angleOrigin;
        private bool isRotating;
        [HideInInspector]
        public float FinishAngle;
        // Use this for initialization
        void Start()
        {                        
            _angleOrigin = transform.eulerAngles.z;
            FinishAngle = _angleOrigin;
            isRotating = false;
        }

        public bool OnTap(Vector3 position)
        {
            return ChangeDirection();
        }

        private bool ChangeDirection()
        {
            // isRotating is cleared only in the tween's completion callback. Returning false tells
            // the tap caller that this tap was ignored.
            if (isRotating) return false;

            isRotating = true;

            float tmp = transform.eulerAngles.z;
            tmp += _angle;
            // Wraps one turn past 360: at 300 with _angle 90, 390 becomes 30.
            FinishAngle = tmp > 360 ? tmp - 360 : tmp;

            LeanTween.rotateZ(gameObject, FinishAngle, 0.5f).setEase(LeanTweenType.easeInQuad).setOnComplete(
            delegate()
            {
                isRotating = false;
            });

            return true;
        }
    }
}
