/*
 * Breaks a rope by disabling the joint at _jointIndex on a chain object, at most once per enable.
 * OnEnable clears the break flag, finds the "item" child when no chain is assigned, and can add a
 * BreakableItem. A break gives GameManager 5 more seconds for its finish check and can also Break
 * every Breakable below this object.
 */
using UnityEngine;
using Assets.Scripts.Wind.Pattern;
using Assets.Scripts.Wind.Utils;

public class Rope2D : MonoBehaviour
{
    [SerializeField]
    private GameObject _objectChain;

    [SerializeField]
    private int _jointIndex;

    [SerializeField]
    private bool _breakAllInChild = false;

    [SerializeField]
    [Tooltip("break all chain when item is collision")]
    private bool _breakWhenCollisiionItem = false;

    private bool isBreak = false;

    // Use this for initialization
    void Awake()
    {
    }

    void OnEnable()
    {
        isBreak = false;

        if (!_objectChain)
        {
            // An unassigned chain requires a child named "item".
            _objectChain = transform.FindChild("item").gameObject;
        }

        if (_objectChain && _breakWhenCollisiionItem && !_objectChain.GetComponent<BreakableItem>())
        {
            // With the flag set, the first enable adds a BreakableItem to the chain object.
            _objectChain.AddComponent<BreakableItem>();           
        }
    }

    public void BreakChain()
    {
        if (isBreak)
        {
            return;
        }

        isBreak = true;

        if (_objectChain)
        {         
            
            //DistanceJoint
            var distanceJoints = _objectChain.GetComponents<DistanceJoint2D>();
            // The index is checked separately for each joint type. Index 1 with one
            // DistanceJoint2D and two HingeJoint2D disables only the second hinge.
            if (distanceJoints.Length > _jointIndex)
            {
                distanceJoints[_jointIndex].enabled = false;
            }

            var hingeJoint2Ds = _objectChain.GetComponents<HingeJoint2D>();
            if (hingeJoint2Ds.Length > _jointIndex)
            {
                hingeJoint2Ds[_jointIndex].enabled = false;
            }

            MonoBehaviourSingleton<GameManager>.Instance.AddMoreTimeForCheckFinish(5);
        }

        // Runs even when no chain object exists.
        if (_breakAllInChild)
        {
            var childs = GetComponentsInChildren<Breakable>();
            foreach (var breakable in childs)
            {
                breakable.Break();
            }
        }
    }
}
