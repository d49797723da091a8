/*
 * Links trigger gates so that objects entering one gate leave through another. The entry gate asks
 * GameManager for its output gate by GateIndex and hands the object to it. The output gate keeps
 * the object's offset from the entry gate, turned by the angle between the two gates. It mirrors
 * and turns the velocity the same way, then closes itself for a while so the object does not
 * bounce straight back. Rockets are paused for 0.2 seconds during the jump and turned to face
 * their new direction, while targets and bombs are moved without a pause.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Wind.Pattern;
using Assets.Scripts.Wind.Utils;

public class Gate : MonoBehaviour
{
    public int GateIndex;
    public bool									IsGateOpen;

    [SerializeField]
    private bool                                pathFinding;

    /// <summary>
    /// Last rocket sent out by this gate; ResumeRocket works on its own parameter instead.
    /// </summary>
    Rocket rocket;

    // Use this for initialization
    void                                Start ()
    {
        // A gate starts closed and ignores triggers until OpenGate runs or a ResumeRocket pass
        // ends.
        IsGateOpen = false;
        // Only gates with this flag are registered with GameManager.
        if (pathFinding)
        {
			GameManager.Instance.CreateGate(this);
        }
    }

    void                                OnTriggerEnter2D (Collider2D other)
    {
        if (!IsGateOpen)
        {
            return;
        }

        if (other.gameObject.tag == "Rocket")
        {
			var gate = GameManager.Instance.GetGateOutput(GateIndex);
            if (gate != null)
            {
                // A rocket that reports it cannot collide passes through without being moved.
                if (other.GetComponent<Rocket>().CanCollision())
                {
                    gate.OutRocket(this.gameObject, other.gameObject);
                }
            }
        }
        else if (other.gameObject.tag == "Target" || other.gameObject.GetComponent<NormalBomb>())
        {
			var gate = GameManager.Instance.GetGateOutput(GateIndex);
            if (gate != null)
            {
                gate.OutAnotherObject(this.gameObject, other.gameObject);
            }
        }
    }

    public void                         OutAnotherObject(GameObject inputGate, GameObject target)
    {
        var targetPosition = GetOutputPosition(inputGate, target);

        if (target.GetComponent<Rigidbody2D>())
        {
			var velocity = target.GetComponent<Rigidbody2D>().velocity;

			if (target.GetComponent<Joint2D>())
			{
				// Any enabled joint, such as a rope, keeps the object where it is.
				var jointRope = target.GetComponents<Joint2D>();

				foreach (var joint in jointRope)
				{
					if (joint.enabled)
					{
						return;
					}
				}
			}

            // An object at rest is not moved, so one lying inside the gate does not jump.
            if (MathUtils.V2Equal(velocity, Vector3.zero))
            {
                return;
            }
			var output_speed = GetOutputVelocity(velocity, inputGate.transform.eulerAngles.z, this.transform.eulerAngles.z);
			target.GetComponent<Rigidbody2D>().velocity = output_speed;
            target.transform.position = targetPosition;

            this.IsGateOpen = false;
			// Gives the level five more seconds before its finish check, since the object keeps
			// moving after the jump.
			GameManager.Instance.AddMoreTimeForCheckFinish(5f);

            // OpenGate is called by name here, so renaming it silently breaks the reopen.
            this.Invoke("OpenGate", 1f);
        }
    }

    public void                         OpenGate()
    {
        IsGateOpen = true;
    }

    Vector3                             GetOutputPosition(GameObject inputGate, GameObject target)
    {
        // Worked example: the input gate is at 0 degrees, this gate is at 90, and the object sits
        // 1 unit right of the input gate. The rotation is pi/2, so x' = 1*0 - 0*1 = 0 and y' = 1*1
        // + 0*0 = 1, which places the object 1 unit above this gate.
        var rotation = (this.transform.eulerAngles.z - inputGate.transform.eulerAngles.z) * Mathf.Deg2Rad;
        var subVector = target.transform.position - inputGate.transform.position;
        var newSubVector = Vector3.zero;
        newSubVector.x = subVector.x*Mathf.Cos(rotation) - subVector.y*Mathf.Sin(rotation);
        newSubVector.y = subVector.x*Mathf.Sin(rotation) + subVector.y*Mathf.Cos(rotation);

        return transform.position + newSubVector;
    }

    public void                             OutRocket(GameObject inputGate, GameObject rocket)
    {
        var targetPosition = GetOutputPosition(inputGate, rocket);

        var targetRigidbody2D = rocket.GetComponent<Rigidbody2D>();
        this.rocket = rocket.GetComponent<Rocket>();

        // Constant-force rockets are driven by their force vector, so that vector is the one
        // turned and later restored.
        var velocity = this.rocket.isConstantForce2d ?
                rocket.GetComponent<ConstantForce2D>().force :
                targetRigidbody2D.velocity;

        var output_speed = GetOutputVelocity(velocity, inputGate.transform.eulerAngles.z, this.transform.eulerAngles.z);

        this.rocket.Pause(true);
		
        // Faces the rocket along its new direction before it moves again.
        rocket.transform.eulerAngles = new Vector3(0, 0, MathUtils.GetAngleFromVector(output_speed));
        rocket.transform.position = targetPosition;
        IsGateOpen = false;
		StartCoroutine(ResumeRocket(this.rocket, output_speed));
    }



    // Each rocket sent out is resumed with its own motion, even when another passes within the 0.2 seconds.
    IEnumerator                             ResumeRocket(Rocket rocket, Vector2 output)
    {
        yield return new WaitForSeconds(0.2f);

        if (rocket != null)
        {
            if (rocket.isConstantForce2d)
            {
                rocket.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                rocket.GetComponent<ConstantForce2D>().force = output;
            }
            else
            {
                rocket.GetComponent<Rigidbody2D>().velocity = output;
            }
            rocket.Pause(false);
        }

        yield return new WaitForSeconds(1f);
        
        // Reopens one second after the resume, 1.2 seconds after the rocket arrived.
        IsGateOpen = true;
    }

    //Input Output
    public Vector2                      GetOutputVelocity(Vector2 velocity, float inputAngle, float outputAngle)
    {
        // Unit-length vectors at each gate's angle plus 90 degrees, used as the two normals.
        Vector2 normalIn = MathUtils.GetForce(inputAngle + 90, 1f);
        Vector2 normalOut = MathUtils.GetForce(outputAngle + 90, 1f);
        // Mirrors the velocity about normalIn: the part along normalIn flips sign and the rest
        // stays.
        Vector2 newVeloc = velocity - 2 * Vector2.Dot(velocity, normalIn) * normalIn;

        float rotation = (outputAngle - inputAngle) * Mathf.Deg2Rad;

        var tempVeloc = new Vector2();
        tempVeloc.x = newVeloc.x * Mathf.Cos(rotation) - newVeloc.y * Mathf.Sin(rotation);
        tempVeloc.y = newVeloc.x * Mathf.Sin(rotation) + newVeloc.y * Mathf.Cos(rotation);

        // When the normals are more than 89 degrees apart, the turned velocity is mirrored again,
        // keeping its part along normalOut and flipping the rest. For two gates at the same angle
        // the rotation is 0 and this branch is skipped, so only the first mirror applies.
        if (Vector2.Angle(normalOut, normalIn) > 89f)
        {
            tempVeloc = 2 * Vector2.Dot(tempVeloc, normalOut) * normalOut - tempVeloc;
        }

        return tempVeloc;
    }
}
