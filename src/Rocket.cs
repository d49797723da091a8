/*
 * Drives one pooled rocket. Shoot starts the flight with a lifetime, notifies GameManager and
 * takes a unique id. While flying, FixedUpdate turns the body along its velocity and mirrors the
 * sprite for leftward headings, and LateUpdate drops pooled trajectory markers along the path.
 * Half a second after Shoot, ChangeDirection accepts one aim at a point and applies a constant
 * force, which also goes through AddConstanstForce. Flight ends when the lifetime passes, when the
 * rocket leaves the Min/Max bounds, or shortly after Bomb. Pool then resets state, reports the id
 * to GameManager, and returns the rocket and its markers to ObjectPool.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Wind.Pattern;
using Assets.Scripts.Wind.Audio;
using UnityEngine.SceneManagement;

sealed internal class Rocket : MonoBehaviour // Use for controller: Create path, fire rocket
{   
    public const int DefaultRocketId = -1;

    /// <summary>
    /// Minimum distance the rocket must travel past the last marker before another marker is
    /// placed.
    /// </summary>
    [SerializeField]
    private float DistanceDrawPath;

    public GameObject TrajectoryPrefab;

    /// <summary>
    /// Leaving this box while angle tracking is on ends the lifetime at once, so the next
    /// LateUpdate pools the rocket.
    /// </summary>
    public float MinY;
    public float MaxY;
    public float MinX;
    public float MaxX;

    [HideInInspector]
    public bool canChangleDirection = false;

    [HideInInspector]
    public int Id = 0;
    

    /// <summary>
    /// Used as seconds of lifetime added to Time.time in Shoot.
    /// </summary>
    [SerializeField]
    private float _speedMove = 15;
    /// <summary>
    /// Magnitude of the force applied by ChangeDirection.
    /// </summary>
    [SerializeField]
    private float _speedShoot = 1000;


    [SerializeField] AudioClip _shootAudio;   
    [SerializeField] AudioClip _bombAudio;

    [SerializeField] GameObject _effectBomb;    
    
    private Rigidbody2D rigidbody2d;
    [HideInInspector]
    private bool isBombed = false;
	/// <summary>
	/// Stops Pool from running twice and stops marker drawing after pooling.
	/// </summary>
	private bool isPooled = false;
	private bool isFired = false;
	
	private bool _isChangeParent;
    
    private bool _allowChangeAngle;
    private bool _allowDraw;

    public bool isConstantForce2d;

    private List<GameObject> _listTrajectory;
    private SpriteRenderer _spriteRenderer;
	private ParticleSystem _effectTrail;  
	
	/// <summary>
	/// Time.time after which LateUpdate pools the rocket. Each applied force extends it by 2
	/// seconds, and Bomb and leaving the bounds move it to now.
	/// </summary>
	private float _desTime;
	private float _timeDraw;
	    
	private ConstantForce2D _constantForce;
    private PolygonCollider2D _collider;
    private Animator _animator;
    private GameObject _lastTrajectory = null;

    private bool _canCollision;

    /// <summary>
    /// Drawing stops only once the list exceeds this count, so up to MaxTrajectory + 1 markers
    /// exist.
    /// </summary>
    public int MaxTrajectory = 20;
    public bool IsFired { get { return isFired; } }

    void Awake()
	{
        _constantForce = GetComponent<ConstantForce2D>();
		rigidbody2d = GetComponent<Rigidbody2D>();
		_collider = GetComponent<PolygonCollider2D>();
		// Requires children named "effect" and "bg" carrying these components.
		_effectTrail = transform.FindChild("effect").GetComponent<ParticleSystem>();
        _effectTrail.gameObject.SetActive(false);

		_spriteRenderer = transform.FindChild("bg").GetComponent<SpriteRenderer>();

		_listTrajectory = new List<GameObject>(MaxTrajectory);

        _animator = GetComponent<Animator>();        
    }

    public bool IsBombed { get { return isBombed; } }

    /// <summary>
    /// Restores the idle, unfired state. Shoot calls it first, and Pool calls it before returning
    /// the rocket to the pool.
    /// </summary>
    public void Reset()
    {
        _spriteRenderer.enabled = true;
        rigidbody2d.gravityScale = 1;
        _collider.isTrigger = false;
        _canCollision = true;

        _allowChangeAngle = true;
        _allowDraw = false;
        isBombed = false;
        isFired = false;
        isPooled = false;

        isConstantForce2d = false;
        canChangleDirection = false;
        _restoreEffect();
        rigidbody2d.isKinematic = false;
        _effectTrail.gameObject.SetActive(false);
        _constantForce.force = Vector2.zero;
        _animator.Play("idle");
    }

    public void Shoot()
    {
        Reset();
        _showEffect();
        _animator.Play("fly");
        isFired = true;
        _allowChangeAngle = true;
        _allowDraw = true;
        canChangleDirection = false;
        MonoBehaviourSingleton<GameManager>.Instance.OnShootRocket();
        Id = MonoBehaviourSingleton<GameManager>.Instance.GetUniqueRocketId();

        // Fired at Time.time 10 with _speedMove 15, the rocket is pooled after 25.
        _desTime = Time.time + _speedMove;
        Invoke("NR_AllowChangeDirection", 0.5f);
    }

    public void NR_AllowChangeDirection()
    {
        canChangleDirection = true;
    }

    public bool ChangeDirection(Vector3 mousePosition)
    {
        if (!canChangleDirection)
        {
            return false;
        }

        canChangleDirection = false;
        // Angle from the rocket to the point: a point up and to the left at (-1, 1) gives 135°.
        // That yields a force of about (-707, 707) with the default 1000. Passing false keeps the
        // path drawing.
        float angleRad = Mathf.Atan2(mousePosition.y - transform.position.y, mousePosition.x - transform.position.x);

        transform.eulerAngles = new Vector3(0, 0, angleRad * Mathf.Rad2Deg);

        AddConstanstForce(new Vector2(Mathf.Cos(angleRad)*_speedShoot, Mathf.Sin(angleRad)*_speedShoot), false);
        return true;
    }


    /// <summary>
    /// Pausing makes the body kinematic and zeroes velocity and force. Unpausing restores isFired
    /// and a dynamic body, but not the previous force or velocity.
    /// </summary>
    public void Pause(bool isPaused = true)
	{
        isFired = !isPaused;
        rigidbody2d.isKinematic = isPaused;

        if (isPaused)
        {
            rigidbody2d.velocity = Vector2.zero;
        }

        if (isPaused)
        {
            _constantForce.force = Vector2.zero;
        }
	}
    
    void _showEffect()
    {
        _effectTrail.gameObject.SetActive(true);
        _effectTrail.Play(true);
    }

    void _restoreEffect()
    {
        _effectTrail.Play(false);
        _effectTrail.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ignored after Bomb. It turns off velocity tracking, so the rocket keeps its current heading
    /// until a collision exit turns tracking back on. Gravity drops to 0.1, and the lifetime grows
    /// by 2 seconds per call. CheckFlip then sets the mirror from the current rotation, because
    /// FixedUpdate no longer does.
    /// </summary>
    public void AddConstanstForce(Vector3 force, bool isHidePath = true)
	{
        if (isBombed) return;
    
        if (isHidePath)
        {
            StopPath();
        }

        canChangleDirection = false;
		_allowChangeAngle = false;
        rigidbody2d.velocity = Vector2.zero;
        rigidbody2d.gravityScale = 0.1f;
        isConstantForce2d = true;
        _constantForce.force = force;
        AudioManager.Instance.PlayAudio(_shootAudio, false, false);
        _showEffect();
        _timeOnBounce = 2;
        _desTime += _timeOnBounce;

        CheckFlip();
	}

    public void StopPath()
    {
        _allowDraw = false;
    }
    

	/// <summary>
	/// While touching something the body is not re-aimed along its velocity. Leaving contact turns
	/// tracking back on, even after AddConstanstForce switched it off.
	/// </summary>
	void OnCollisionEnter2D(Collision2D other)
	{
        _allowChangeAngle = false;
	}
	
	void OnCollisionExit2D(Collision2D other)
	{
        _allowChangeAngle = true;
    }

    float _timeOnBounce = 2;

    void FixedUpdate()
    {
        if (!isFired) return;

        var velocity = rigidbody2d.velocity;
        if (_allowChangeAngle)
        {
            float angle = Mathf.Atan2(velocity.y, velocity.x)*Mathf.Rad2Deg;
            transform.eulerAngles = new Vector3(0, 0, angle);

            if (angle < 0)
            {
                angle += 360;
            }

            // The angle is normalized to 0-360. Headings strictly between 91 and 269 mirror the
            // sprite on both axes: 180 flips, 90 and 270 do not.
            if (angle > 91 && angle < 269)
            {
                _spriteRenderer.flipY = _spriteRenderer.flipX = true;
            }
            else
            {
                _spriteRenderer.flipY = _spriteRenderer.flipX = false;
            }

            if (transform.position.y < MinY || transform.position.y > MaxY || transform.position.x < MinX || transform.position.x > MaxX)
            {
                _desTime = Time.time;
            }
        }        
    }

    void CheckFlip()
    {
        var currentAngle = transform.eulerAngles.z;

        if (currentAngle < 0)
        {
            currentAngle += 360;
        }

        if (currentAngle > 91 && currentAngle < 269)
        {
            _spriteRenderer.flipY = _spriteRenderer.flipX = true;
        }
        else
        {
            _spriteRenderer.flipY = _spriteRenderer.flipX = false;
        }
    }

    /// <summary>
    /// Places a marker when there is none yet or the rocket has moved farther than DistanceDrawPath
    /// from the last one. Separately, a fired rocket past its end time is pooled.
    /// </summary>
    void LateUpdate()
    {
        if (_allowDraw)
		{
            if (!isPooled)
			{
                if (_lastTrajectory == null || Vector3.Distance(transform.position, _lastTrajectory.transform.position) > DistanceDrawPath)
				{                    
                    var obj = ObjectPool.current.GetObject(TrajectoryPrefab);
			        obj.transform.position = transform.position;
			        obj.transform.rotation = transform.rotation;
                    obj.transform.localScale = Vector3.one;
			        _listTrajectory.Add(obj);
			        obj.SetActive(true);
                    _lastTrajectory = obj;

			        if (_listTrajectory.Count > MaxTrajectory)
			        {
			            _allowDraw = false;
			        }
			    }
			}
		}
        
		if(isFired)
		{
			if(Time.time >  _desTime)
			{
			    Pool();
            }
		}
	}

    /// <summary>
    /// A time of zero or less leaves collisions off until EnableCollision is called or Reset runs.
    /// </summary>
    public void DisableCollisiion(float time)
    {
        _canCollision = false;
        if (time > 0)
        {
            Invoke("EnableCollision", time);
        }
    }

    public void EnableCollision()
    {
        _canCollision = true;
    }

    public bool CanCollision()
    {
        return _canCollision && isFired && !isBombed;        
    }


    public void AllowChangeAngle(bool value)
    {
        _allowChangeAngle = value;
    }    

    /// <summary>
    /// Does nothing if the rocket has already exploded or collisions are disabled. Otherwise it
    /// spawns the effect, hides the sprite, and sets the end time 0.1 s ahead so LateUpdate pools
    /// the rocket.
    /// </summary>
    public void Bomb()
    {
        if (isBombed || !_canCollision) return;
        canChangleDirection = false;
        isBombed = true;
        _allowDraw = false;

        MonoBehaviourSingleton<GameManager>.Instance.CreateItem(_effectBomb, transform.position, false);
		AudioManager.Instance.PlayAudio(_bombAudio, false, false);
        _restoreEffect();
        _spriteRenderer.enabled = false;
        _desTime = Time.time + 0.1f;
    }

    public void DisableRocketGameEvent()
    {
        Id = DefaultRocketId;
    }

    /// <summary>
    /// Reset runs before isPooled is set, because Reset clears it. GameManager receives the id
    /// before it is reset to DefaultRocketId. All markers go back to the pool and the list is
    /// emptied.
    /// </summary>
    public void Pool()
    {
        if (isPooled)
        {
            return;
        }

        Reset();
        isPooled = true;       
        MonoBehaviourSingleton<GameManager>.Instance.OnRocketFinish(Id);
        ObjectPool.current.PoolObject(gameObject);

        foreach (var item in _listTrajectory)
        {
            ObjectPool.current.PoolObject(item);
        }

        _listTrajectory.Clear();
        Id = DefaultRocketId;
    }
}
