/*
 * Turns finger input into a dash-and-fall run. Down starts the level on the first touch and enters
 * slow motion, Up returns to normal time and launches the player along the drag from press to
 * release, and Update then applies gravity and moves the player each frame. Collisions decide the
 * outcome: a Death or Finish tag ends the run, and anything else bounces the player sideways and
 * is counted. StartStage and Revive reset the flags that all of these methods check, and the
 * slow-motion and bounce totals are kept through UserDataSaver.
 */
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

/// <summary>
/// Aim in slow motion while the finger is down, dash on release, fall under gravity; publishes the
/// run state on the "player" pool.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public MyTimeManager _timeManager;
    public Transform _startPoint;
    public float _dashSpeed = 12f;
    public float _gravity = 9.8f;

    public bool IsRuningLevel;
    public bool HaveWin;
    public bool IsDie;

    // Lifetime totals; the slow-motion time is saved as whole milliseconds.
    public float TotalSlowmoDuration;
    public int TotalNbBounce;

    private Vector2 _velocity;
    private Vector2 _aimStart;
    private Vector3 _dashOrigin;
    private bool _aiming;
    private ListenerRef _listenerRef;

    private void Awake()
    {
        // The total is stored as whole milliseconds, so a saved 2500 reads back as 2.5 seconds.
        TotalSlowmoDuration = UserDataSaver.GetInt("totalSlowmoDurationMs", 0) / 1000f;
        TotalNbBounce = UserDataSaver.GetInt("totalNbBounce", 0);
        _dashOrigin = transform.position;

        var finger = EventListenerCenter.GetPool("finger");
        finger.SubscribeUntilDestroy<Vector2>("down", gameObject, Down);
        finger.SubscribeUntilDestroy<Vector2>("hold", gameObject, Hold);
        finger.SubscribeUntilDestroy<Vector2>("up", gameObject, Up);

        _listenerRef = new ListenerRef();
        // The bool that comes with restartGame is ignored, and every restart only sets
        // timeToRestart on the stageController pool.
        EventDispatcher.Listen<bool>(_listenerRef, "restartGame",
            restart => EventListenerCenter.GetPool("stageController").SetValueAndForceNotify("timeToRestart", true), gameObject);
    }

    private void Down(Vector2 pos)
    {
        // Touches are ignored after a death or a win until StartStage or Revive clears these
        // flags.
        if (IsDie || HaveWin) return;
        // The first touch of a stage starts the run, and until then Update leaves the player
        // still.
        if (!IsRuningLevel)
        {
            IsRuningLevel = true;
            EventListenerCenter.GetPool("player").SetValueAndForceNotify("isRunningLevel", true);
        }
        _timeManager.StartSlowmotion();
        _aimStart = pos;
        _aiming = true;
    }

    private void Hold(Vector2 pos)
    {
        if (_aiming)
            TotalSlowmoDuration += Time.unscaledDeltaTime;
    }

    private void Up(Vector2 pos)
    {
        if (!_aiming) return;
        _aiming = false;
        _timeManager.StartNormalTime();
        // The total is saved on every release and truncated to milliseconds, so 1.2345 s is stored
        // as 1234.
        UserDataSaver.SetInt("totalSlowmoDurationMs", (int)(TotalSlowmoDuration * 1000f));
        // Normal time and the saved total are restored before this check, so a release after dying
        // or winning still ends slow motion but launches no dash.
        if (IsDie || HaveWin) return;
        // Revive puts the player back at this point, which is the start of the last dash.
        _dashOrigin = transform.position;
        var direction = pos - _aimStart;
        // The speed is always _dashSpeed whatever the drag length: a drag of (3,4) with speed 12
        // gives (7.2,9.6). A zero drag leaves the player with no velocity.
        _velocity = direction == Vector2.zero ? Vector2.zero : direction.normalized * _dashSpeed;
    }

    private void Update()
    {
        if (!IsRuningLevel || IsDie || HaveWin) return;
        // Gravity uses the scaled deltaTime, so slow motion also slows the fall.
        _velocity.y -= _gravity * Time.deltaTime;
        transform.position += (Vector3)(_velocity * Time.deltaTime);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (IsDie || HaveWin) return;
        var pool = EventListenerCenter.GetPool("player");
        if (collision.gameObject.CompareTag("Death"))
        {
            IsDie = true;
            _velocity = Vector2.zero;
            pool.SetValueAndForceNotify("die", true);
        }
        else if (collision.gameObject.CompareTag("Finish"))
        {
            HaveWin = true;
            pool.SetValueAndForceNotify("haveWin", true);
            pool.SetValueAndForceNotify("finish", true);
        }
        else
        {
            // Every bounce is counted and saved at once.
            TotalNbBounce++;
            UserDataSaver.SetInt("totalNbBounce", TotalNbBounce);
            // Only the horizontal speed flips, so (5,-2) becomes (-5,-2) and the fall goes on.
            _velocity.x = -_velocity.x;
        }
    }

    public void StartStage()
    {
        transform.position = _startPoint.position;
        _dashOrigin = _startPoint.position;
        _velocity = Vector2.zero;
        // With isRunningLevel false, the next Down starts the stage afresh.
        IsRuningLevel = false;
        HaveWin = false;
        IsDie = false;
        _aiming = false;
        _timeManager.StartNormalTime();
        EventListenerCenter.GetPool("player").SetValueAndForceNotify("isRunningLevel", false);
    }

    public void Revive()
    {
        // HaveWin is left as it is, and the player restarts from where the last dash began with no
        // velocity.
        IsDie = false;
        IsRuningLevel = false;
        transform.position = _dashOrigin;
        _velocity = Vector2.zero;
        EventListenerCenter.GetPool("player").SetValueAndForceNotify("die", false);
        EventListenerCenter.GetPool("player").SetValueAndForceNotify("isRunningLevel", false);
    }
}
