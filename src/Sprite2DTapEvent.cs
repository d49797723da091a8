/*
 * Holds a UnityEvent set in the inspector and invokes its listeners when DoTapEvent is called. A
 * null event does nothing.
 */
using UnityEngine;
using Assets.Scripts.Wind.Pattern;
using Assets.Scripts.Wind.Utils;
using UnityEngine.Events;

sealed internal class Sprite2DTapEvent : MonoBehaviour
{
    [SerializeField]
    private UnityEvent _onTap;

    // Use this for initialization
    void Start()
    {

    }

    public void DoTapEvent()
    {
        if (_onTap != null)
        {
            _onTap.Invoke();
        }
    }
}
