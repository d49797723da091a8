/*
 * Runs one map. Start builds the map chosen in PlayerData. Update turns single-touch taps into tap
 * handlers, rocket steering or a new shot, and runs a delayed check that decides win or loss once
 * no rocket is flying. Its public methods let other objects take rocket ids, report a rocket's
 * end, count shots, hits and stars, and register gates in pairs. A win records the stars in
 * PlayerData and shows WinPanel; running out of rockets shows LosePanel, and after either, taps
 * are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Wind.Pattern;
using Assets.Scripts.Wind.Utils;

public class GameManager : MonoBehaviourSingleton<GameManager>
{
    public GameObject[] Maps;
    public float ShootForce;
    public int NumRocket;
    public GameObject WinPanel;
    public GameObject LosePanel;

    [HideInInspector]
    public GameObject CurrentMap;

    private int _numTarget;
    private int _numShootedTarget;
    private int _numShoot;
    private int _numStar;
    private int _lastRocketId;
    private Rocket _rocket;
    private bool _isCheckFinish;
    private float _checkFinishTime;
    private bool _isOver;

    private readonly List<int> _flyingRockets = new List<int>();
    private readonly List<Gate> _gates = new List<Gate>();

    void Start()
    {
        if (Maps == null || Maps.Length == 0) return;

        CurrentMap = Instantiate(Maps[DontDestroyOnLoadSingleton<PlayerData>.Instance.MapId]);
        _numTarget = CurrentMap.GetComponentsInChildren<Target>().Length;
    }

    void Update()
    {
        // The check waits both for its scheduled time and for the last fired rocket to stop
        // flying.
        if (!_isOver && _isCheckFinish && Time.time >= _checkFinishTime && !_isRocketFlying())
        {
            _checkFinish();
        }

        if (!_isOver && Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            _onTap(Input.GetTouch(0).position);
        }
    }

    void _onTap(Vector3 position)
    {
        var worldPoint = Camera.main.ScreenToWorldPoint(position);
        worldPoint.z = 0;

        var ray = Camera.main.ScreenPointToRay(position);
        var hit = Physics2D.Raycast(ray.origin, ray.direction, 10f);

        if (hit)
        {
            // A tap handler on the hit object takes the tap first, and nothing else happens for
            // that tap.
            var tap = hit.collider.gameObject.GetComponent<Sprite2DTap>();
            if (tap != null)
            {
                tap.OnTap(worldPoint);
                return;
            }

            var tapEvent = hit.collider.gameObject.GetComponent<Sprite2DTapEvent>();
            if (tapEvent)
            {
                tapEvent.DoTapEvent();
                return;
            }
        }

        // Taps while the last rocket flies steer it; otherwise a shot is fired only while
        // _numShoot is below NumRocket.
        if (_isRocketFlying())
        {
            _rocket.ChangeDirection(worldPoint);
        }
        else if (_numShoot < NumRocket)
        {
            _fire(worldPoint);
        }
    }

    void _fire(Vector3 position)
    {
        var start = CurrentMap.transform.FindChild("start").position;
        // Example: start (-3, 0) and a tap at (3, 0) give angle 0, so with ShootForce 1200 the
        // force is (1200, 0).
        var angle = MathUtils.GetAngleFromVector(position - start);

        var go = ObjectPool.current.GetObject("rocket", true);
        go.transform.position = start;
        go.transform.eulerAngles = new Vector3(0, 0, angle);
        go.SetActive(true);

        _rocket = go.GetComponent<Rocket>();
        _rocket.Shoot();
        var body = go.GetComponent<Rigidbody2D>();
        // A pooled rocket may still carry speed from its last flight, so its velocity is cleared
        // before the new force.
        body.velocity = Vector2.zero;
        body.AddForce(MathUtils.GetForce(angle, ShootForce));
    }

    bool _isRocketFlying()
    {
        return _rocket != null && _rocket.IsFired && _flyingRockets.Contains(_rocket.Id);
    }

    void _checkFinish()
    {
        _isCheckFinish = false;

        if (_numShootedTarget >= _numTarget)
        {
            _isOver = true;
            var playerData = DontDestroyOnLoadSingleton<PlayerData>.Instance;
            playerData.UnlockMap(playerData.MapId, _numStar);
            WinPanel.SetActive(true);
        }
        else if (_numShoot >= NumRocket)
        {
            ForceLose();
        }
    }

    public void ForceLose()
    {
        if (_isOver) return;

        _isOver = true;
        LosePanel.SetActive(true);
    }

    public void OnShootRocket()
    {
        _numShoot++;
    }

    public int GetUniqueRocketId()
    {
        _lastRocketId++;
        _flyingRockets.Add(_lastRocketId);
        return _lastRocketId;
    }

    public void OnRocketFinish(int rocketId)
    {
        if (rocketId == Rocket.DefaultRocketId) return;

        _flyingRockets.Remove(rocketId);
        if (!_isRocketFlying())
        {
            // The outcome check runs three seconds after the last flying rocket finishes.
            AddMoreTimeForCheckFinish(3f);
        }
    }

    public void AddMoreTimeForCheckFinish(float time)
    {
        // A pending check can only be pushed later: with a check pending at 10 s, adding 1 s at 8
        // s keeps 10 s.
        _checkFinishTime = _isCheckFinish ? Mathf.Max(_checkFinishTime, Time.time + time) : Time.time + time;
        _isCheckFinish = true;
    }

    public void OnShootedTarget()
    {
        _numShootedTarget++;
    }

    public void OnGetStar()
    {
        _numStar++;
    }

    public GameObject CreateItem(GameObject prefab, Vector3 position, bool isPool)
    {
        if (prefab == null) return null;

        var item = isPool ? ObjectPool.current.GetObject(prefab) : Instantiate(prefab, CurrentMap ? CurrentMap.transform : null);
        item.transform.position = position;
        item.SetActive(true);
        return item;
    }

    public void CreateGate(Gate gate)
    {
        gate.GateIndex = _gates.Count;
        _gates.Add(gate);

        // Gates pair up in creation order, 0 with 1 and 2 with 3; both open when the second of a
        // pair arrives.
        if (_gates.Count % 2 == 0)
        {
            _gates[gate.GateIndex - 1].OpenGate();
            gate.OpenGate();
        }
    }

    public Gate GetGateOutput(int gateIndex)
    {
        // XOR with 1 gives the partner, 4 to 5 and 5 to 4; the result is null while the partner is
        // not yet created.
        var output = gateIndex ^ 1;
        return output < _gates.Count ? _gates[output] : null;
    }
}
