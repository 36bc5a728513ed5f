/*
 * Drives an AI boss that moves between EvilPlatform columns by walking and by jumping along
 * EvilPlatformPath arcs, steering only through AIControls buttons, movement and aim. Each frame,
 * Update runs a state machine (Walk, JumpToPlatform, Shoot, TimeOut) toward a target column that
 * setTargetPlatform picks according to the current Mode. changeMode and delayed calls switch that
 * Mode among Follow, Attack and Evade. setTargetPlatformPath chooses the next jump off the current
 * platform and avoids the five most recent paths when it can. Breaking the shield makes the boss
 * evade and then attack until the shield regenerates. The hero's death sends it toward the portal
 * platform, and arriving there opens the exit once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class EvilYouBoss : Boss
{
  /// <summary>
  /// Carries the mode cycle: changeMode reschedules itself here every 8 seconds while the shield
  /// holds, and shield breaks and recoveries queue a changeMode 3 seconds out.
  /// </summary>
  private CallDelayer changeModeCallDelayer = new CallDelayer();
  /// <summary>
  /// Holds the periodic 7-second retarget that setTargetPlatform schedules each time it runs.
  /// </summary>
  private CallDelayer retargetCallDelayer = new CallDelayer();

  public Mode _mode = Mode.Follow;
  /// <summary>
  /// Recently chosen jump paths, trimmed to five by setTargetPlatformPath; they are skipped only
  /// while some other path is available.
  /// </summary>
  public Queue<EvilPlatformPath> _lastPlatformPaths = new Queue<EvilPlatformPath>(5);
  /// <summary>
  /// Set once by openPortal; it keeps the portal from opening twice and stops Update's
  /// dead-recovery check.
  /// </summary>
  private bool _portalOpenend;
  
  public EntranceExitPoint exitPoint;
  
  public GameObject evilPlatformsHolder;
  public EvilPlatform[] _evilPlatforms;
  public EvilPlatform portalPlatform;
  
  /// <summary>
  /// Mode decides how setTargetPlatform picks its column and what Walk does on arrival.
  /// </summary>
  public enum Mode
  {
    Evade,
    Follow,
    Attack,
    ToPortal
  }
  
  /// <summary>
  /// Walk and Shoot are ground behaviours, JumpToPlatform follows a path arc in the air, and
  /// TimeOut only relaxes the controls until a delayed setTargetPlatform turns it back into
  /// JumpToPlatform.
  /// </summary>
  public enum State
  {
    Walk,
    JumpToPlatform,
    Shoot,
    TimeOut
  }
  
  public State state;
  
  private EvilPlatform _currentPlatform;
  private int _currentPlatformIndex;
  private Vector2 _currentPlatformPos;
  private EvilPlatform _targetPlatform;
  private int _targetPlatformIndex;
  private Vector2 _targetPlatformPos;
  private EvilPlatformPath _targetPath;
  private Vector2 _targetPathPos;
  private EvilPlatformPath _currentPath;
  private Vector2 _currentPathPos;
  public AIControls _aiControls;
  public EvilHero _hero;
  public AirControlMover _airControlMover;
  /// <summary>
  /// Tweened from 0 to 1 over one second by startFollowPath and passed to GetPointOnPath while
  /// jumping; HOTween finds it by the name string, so renaming it breaks the tween.
  /// </summary>
  public float _platformProgress;
  /// <summary>
  /// Seconds spent in Shoot without a beam duel; see the Shoot branch of Update.
  /// </summary>
  private float _notHittingTimer;
  public LayerMask solidGroundLayerMask;
  
  public Health evilShieldHealth;
  public EvilShield evilShield;
  
  public delegate void OnExitHandler();
  public OnExitHandler onExit;
  
  /// <summary>
  /// Subscribes to shield and hero events before base.Awake; OnDestroy removes the same handlers.
  /// </summary>
  protected override void Awake()
  {
    _aiControls = GetComponent<AIControls>();
    _hero = GetComponent<EvilHero>();
    _airControlMover = GetComponent<AirControlMover>();
    
    evilShieldHealth.onKilled += handleEvilShieldKilled;
    evilShieldHealth.onLosingHealth += handleEvilShieldLosingHealth;
    _hero.onDied += handleOnDied;
    
    base.Awake();
  }
  
  protected override void Start()
  {
    base.Start();
    
    // Every EvilPlatform under the holder, nested ones included, becomes a candidate for both the
    // current-platform and target searches.
    _evilPlatforms = evilPlatformsHolder.GetComponentsInChildren<EvilPlatform>();
    
    setTargetPlatform();
    
    // The first target is chosen with _mode still Follow; one second later changeMode keeps Follow
    // or switches to Attack if the shield is already down.
    changeModeCallDelayer.DelayCall(changeMode, 1, UpdateType.Update);
  }
  
  protected override void OnDestroy()
  {
    evilShieldHealth.onKilled -= handleEvilShieldKilled;
    evilShieldHealth.onLosingHealth -= handleEvilShieldLosingHealth;
    _hero.onDied -= handleOnDied;
    
    base.OnDestroy();
  }
  
  public bool _isDead;
  private float _shieldRecoverTime;
  
  /// <summary>
  /// Death sends the boss toward the portal platform. Update clears _isDead and calls changeMode
  /// once the hero stops burning, unless the portal has already opened.
  /// </summary>
  private void handleOnDied()
  {
    _isDead = true;
    
    if (state == State.Shoot) state = State.Walk;
    
    _mode = Mode.ToPortal;
    setTargetPlatform();
  }
  
  /// <summary>
  /// The boss evades for 3 seconds; then changeMode finds shield health at or below 0 and switches
  /// to Attack without rescheduling itself.
  /// </summary>
  private void handleEvilShieldKilled(Health health)
  {
    evilShield.Disable();
    
    // The Boss is now super mad...
    _mode = Mode.Evade;
    state = State.Walk;
    setTargetPlatform();
    
    changeModeCallDelayer.DelayCall(changeMode, 3, UpdateType.Update);
  }
  
  private void handleEvilShieldLosingHealth(Health h, float health)
  {
    if (health < 5)
    {
      
    }
  }
  
  /// <summary>
  /// Calls Cancel on its delayer first. While the boss is dead it changes nothing. With the shield
  /// up it sets Follow and runs again in 8 seconds. With the shield broken it sets Attack and
  /// stops.
  /// </summary>
  private void changeMode()
  {
    changeModeCallDelayer.Cancel();
    
    if (!_isDead)
    {
      if (evilShieldHealth.health <= 0)
      {
        _mode = Mode.Attack;
      }
      else
      {
        _mode = Mode.Follow;
        
        changeModeCallDelayer.DelayCall(changeMode, 8, UpdateType.Update);
      }
    }
  }
  
  private void changeToFollowMode()
  {
    state = State.Walk;
    _mode = Mode.Follow;
    
    new CallDelayer().DelayCall(changeToAttackMode, 2.5f, UpdateType.Update); // 2.5 second delay before attack
  }
  
  private void changeToAttackMode()
  {
    _mode = Mode.Attack;
  }
  
  protected override void Update()
  {
    // This ends the ToPortal mode set by handleOnDied if the portal has not opened by the time the
    // fire goes out.
    if (_isDead && !_hero.isOnFire && !_portalOpenend)
    {
      _isDead = false;
      changeMode();
    }
    
    base.Update();
    
    DebugDraw2D.Rect(_currentPlatformPos.x, _currentPlatformPos.y, 1.25f, 1.25f, Color.red);
    DebugDraw2D.Cross(_targetPlatformPos, Vector2.one, Color.red);
    if (_targetPath != null)
    {
      DebugDraw2D.Circle(_targetPathPos, Vector2.one, Color.red);
    }
    
    if (state == State.Walk)
    {
      _aiControls.SetButton(Controls.Button.Fire, false);
      GetComponent<GravityMover>().isEnabled = true;
      
      // Current and target positions are both a platform origin plus an integer column, so the
      // comparisons below can reach exact equality once the same column is nearest.
      updateCurrentPlatform();
      // Example: at column 2 with target column 5 on the same platform, walk(1) runs until column
      // 5 is nearest. Evade and Follow then retarget, and Attack starts shooting.
      if (_currentPlatform == _targetPlatform)
      {
        if (_currentPlatformPos.x > _targetPlatformPos.x)
        {
          walk(-1);
        }
        else if (_currentPlatformPos.x < _targetPlatformPos.x)
        {
          walk(1);
        }
        else
        {
          if (_mode == Mode.Evade || _mode == Mode.Follow)
          {
            setTargetPlatform();
          }
          else if (_mode == Mode.Attack)
          {
            state = State.Shoot;
          }
        }
      }
      else
      {
        // A path is kept only while isSamePlatform accepts the platform the boss now stands on;
        // landing elsewhere forces a new choice.
        if (_targetPath == null || !_targetPath.isSamePlatform(_currentPlatform))
        {
          setTargetPlatformPath();
        }
        
        if (_currentPlatformPos.x > _targetPathPos.x)
        {
          walk(-1);
        }
        else if (_currentPlatformPos.x < _targetPathPos.x)
        {
          walk(1);
        }
        else
        {
          // At the takeoff column the jump begins, and walk(0) stops horizontal input.
          jumpToPlatform(_targetPath);
          
          walk(0);
        }
      }
    }
    else if (state == State.JumpToPlatform)
    {
      _jumpingToPlatformTimer += Time.deltaTime;
      // After more than 5 seconds airborne, TimeOut relaxes the controls and setTargetPlatform,
      // delayed 1 to 3 seconds, puts the boss back into JumpToPlatform. The timer is reset only on
      // landing.
      if (_jumpingToPlatformTimer > 5)
      {
        state = State.TimeOut;
        new CallDelayer().DelayCall(setTargetPlatform, Random.Range(1f, 3f), UpdateType.Update);
      }
      
      Vector2 pointOnPath = _currentPath.GetPointOnPath(_platformProgress);
      // Gravity is off while the path point is above the boss, so air control alone lifts it
      // toward the point; it comes back on once the point is below.
      GetComponent<GravityMover>().isEnabled = pointOnPath.y < transform.position.y;
      
      // toPointDir runs from the path point back to the boss, so the aim faces away from where the
      // boss is heading.
      Vector2 toPointDir = ((Vector2) transform.position - pointOnPath).normalized;
      // Sways the aim by up to 5 degrees each way along a sine with a period of about 6.7 seconds
      // (1 / 0.15).
      float angle = Mathf.Sin(Time.timeSinceLevelLoad * 0.15f * Mathf.PI * 2) * 5;
      Vector2 aimDir = MathLap.RotateVec2(new Vector2(Mathf.Clamp(toPointDir.x, -0.5f, 0.5f), Mathf.Clamp(toPointDir.y, -0.5f, -1f)).normalized, angle);
      _aiControls.SetAim(aimDir, 1, 1);
      
      // Air control!
      _airControlMover.SetGoalAirControlVelocity(Vector2.Scale(new Vector2(10, 10), (pointOnPath - (Vector2)transform.position).normalized));
      
      // Fire is held only when the boss is more than 2 units from both the takeoff and landing
      // points. It must also be below the path point plus 2, or more than 3 units from it
      // horizontally.
      _aiControls.SetButton(Controls.Button.Fire,
                            Vector2.Distance(_currentPathPos, (Vector2) transform.position) > 2 && // Taking off
                            Vector2.Distance((Vector2) _currentPath.toPlatform.transform.position + new Vector2(_currentPath.toIndex, 0), (Vector2) transform.position) > 2 && // Too close to target
                            (transform.position.y < pointOnPath.y + 2 || Mathf.Abs(transform.position.x - pointOnPath.x) > 3));
      
      // Once you hit ground, you stop following the path!
      if (_hero.isGrounded)
      {
        _jumpingToPlatformTimer = 0;
        jumpComplete();
      }
    }
    else if (state == State.Shoot)
    {
      // Shoot fires at the nearest target and drifts at quarter speed to stay within 0.5 of the
      // target column's x.
      Transform closest = findClosestTarget();
      if (closest == null)
      {
        state = State.Walk;
      }
      else
      {
        if (_hero.beamDuel != null)
        {
          Vector2 aimDir = ((Vector2) closest.position - (Vector2) transform.position).normalized;
          _aiControls.SetAim(aimDir, 1, 1);
        }
        else
        {
          Vector2 aimDir = ((Vector2) closest.position - (Vector2) transform.position).normalized;
          _aiControls.SetAim(aimDir, 1, 1);
        }
        
        _aiControls.SetButton(Controls.Button.Fire, true);
        
        if (transform.position.x > _targetPlatformPos.x + 0.5f)
        {
          walk(-0.25f);
        }
        else if (transform.position.x < _targetPlatformPos.x - 0.5f)
        {
          walk(0.25f);
        }
      }
      
      // Without a beam duel the timer counts up, and after 1.5 seconds the boss walks to a new
      // target. During a duel it drains at half speed and can go negative. Example: 2 seconds of
      // duel leaves -1, so the next 2.5 seconds without one are tolerated.
      if (_hero.beamAnimator.beamDuel == null)
      {
        _notHittingTimer += Time.deltaTime;
        if (_notHittingTimer > 1.5f)
        {
          _notHittingTimer = 0;
          state = State.Walk;
          setTargetPlatform();
        }
      }
      else
      {
        _notHittingTimer -= 0.5f * Time.deltaTime;
      }
    }
    else if (state == State.TimeOut)
    {
      GetComponent<GravityMover>().isEnabled = true;
      _aiControls.SetButton(Controls.Button.Fire, false);
      _airControlMover.SetGoalAirControlVelocity(Vector2.zero);
    }
    
    // While the shield is broken and the boss is neither duelling nor being hit by a beam, a
    // 5-second countdown runs. A duel, a hit or an intact shield resets it to 5.
    if (evilShieldHealth.health <= 0)
    {
      Debug.Log("shield == null..." + _shieldRecoverTime);
      Debug.Log("_hero.beamDuel = " + _hero.beamDuel);
      if (_hero.beamAnimator.beamDuel == null && !_hero.isBeingHitWithBeam)
      {
        _shieldRecoverTime -= 1 * Time.deltaTime;
        Debug.Log("shield recover..." + _shieldRecoverTime);
        if (_shieldRecoverTime <= 0)
        {
          // Recovery mirrors handleEvilShieldKilled: the boss evades, and 3 seconds later
          // changeMode sees a live shield and returns to Follow.
          evilShieldHealth.Reset();
          evilShield.Enable();
          
          // The Boss is now super mad...
          _mode = Mode.Evade;
          state = State.Walk;
          setTargetPlatform();
          
          changeModeCallDelayer.DelayCall(changeMode, 3, UpdateType.Update);
        }
      }
      else
      {
        _shieldRecoverTime = 5;
      }
    }
    else
    {
      _shieldRecoverTime = 5;
    }
    
    // The portal opens once the boss comes within 4 units of the portal column while in ToPortal.
    if (_mode == Mode.ToPortal && Vector2.Distance(_targetPlatformPos, (Vector2) transform.position) < 4 && !_portalOpenend)
    {
      openPortal();
    }
    
    ObjectPool.debugOverlay.LogVariable("SHIELD", evilShieldHealth.health.ToString());
    ObjectPool.debugOverlay.LogVariable("SH.RECVR", _shieldRecoverTime.ToString());
    ObjectPool.debugOverlay.LogVariable("BEING HIT", _hero.isBeingHitWithBeam.ToString());
  }
  
  /// <summary>
  /// The flag is set before onExit runs, so the exit happens only once. With an exit point, the
  /// portal grows from zero scale to full over one second and is activated; without one, the scene
  /// moves straight to the next level.
  /// </summary>
  private void openPortal()
  {
    _portalOpenend = true;
    
    if (onExit != null) onExit();
    
    if (exitPoint != null)
    {
      exitPoint.portal.transform.localScale = Vector3.zero;
      
      HOTween.To(exitPoint.portal.transform, 1, new TweenParms()
                 .Prop("localScale", Vector3.one)
                 .Ease(EaseType.EaseOutQuad)
                 );
      
      exitPoint.portal.Activate();
    }
    else
    {
      _sceneManager.TransitionToLevel(_sceneManager.GetNextLevelIndex(), SceneManager.TransitionEffect.QuickFadeToBlack, null, null, null);
    }
  }
  
  private void jumpComplete()
  {
    state = State.Walk;
  }
  
  /// <summary>
  /// Clearing _targetPath makes the next Walk frame choose a fresh path. _currentPathPos is the
  /// takeoff point, which the Fire rule uses while airborne.
  /// </summary>
  private void jumpToPlatform(EvilPlatformPath path)
  {
    _targetPath = null;
    _aiControls.SetButton(Controls.Button.Jump, true);
    _currentPath = path;
    _currentPathPos = (Vector2) _currentPath.transform.position + new Vector2(_currentPath.fromIndex, 0);
    state = State.JumpToPlatform;
    
    Vector2 targetPos = (Vector2) _currentPath.toPlatform.transform.position + new Vector2(_currentPath.toIndex, 0);
    Debug.DrawLine(transform.position, targetPos, Color.magenta, 3);
    
    startFollowPath();
  }
  
  /// <summary>
  /// Chooses among the paths attached to the current platform in two stages. First it takes the
  /// takeoff column whose takeoff point is nearest the target, skipping recent paths. Then, among
  /// paths from that column, it takes the one whose landing point is nearest the target. Each stage
  /// repeats without the skip if it found nothing.
  /// </summary>
  private void setTargetPlatformPath()
  {
    EvilPlatformPath[] platformPaths = _currentPlatform.GetComponents<EvilPlatformPath>();
    
    float minDistFromTargetPlatform = float.PositiveInfinity;
    int minDistIndex = -1;
    foreach (EvilPlatformPath path in platformPaths)
    {
      float dist = Vector2.Distance((Vector2) path.transform.position + new Vector2(path.fromIndex, 0), _targetPlatformPos);
      if (!_lastPlatformPaths.Contains(path) && dist < minDistFromTargetPlatform)
      {
        minDistFromTargetPlatform = dist;
        minDistIndex = path.fromIndex;
      }
    }
    
    // If the target platform is too close to all these platforms, choose the best fromIndex anyway...
    if (minDistIndex == -1)
    {
      minDistFromTargetPlatform = float.PositiveInfinity;
      minDistIndex = 0; // Take the first platform
      foreach (EvilPlatformPath path in platformPaths)
      {
        float dist = Vector2.Distance((Vector2) path.transform.position + new Vector2(path.fromIndex, 0), _targetPlatformPos);
        if (dist < minDistFromTargetPlatform)
        {
          minDistFromTargetPlatform = dist;
          minDistIndex = path.fromIndex;
        }
      }
    }
    
    _targetPath = null;
    minDistFromTargetPlatform = float.PositiveInfinity;
    foreach (EvilPlatformPath path in platformPaths)
    {
      if (path.fromIndex == minDistIndex)
      {
        float dist = Vector2.Distance((Vector2) path.toPlatform.transform.position + new Vector2(path.toIndex, 0), _targetPlatformPos);
        if (!_lastPlatformPaths.Contains(path) && dist < minDistFromTargetPlatform)
        {
          minDistFromTargetPlatform = dist;
          _targetPath = path;
        }
      }
    }
    
    // If the target platform path is too close to all these platforms, choose the best path anyway...
    if (_targetPath == null)
    {
      _targetPath = null;
      minDistFromTargetPlatform = float.PositiveInfinity;
      foreach (EvilPlatformPath path in platformPaths)
      {
        if (path.fromIndex == minDistIndex)
        {
          float dist = Vector2.Distance((Vector2) path.toPlatform.transform.position + new Vector2(path.toIndex, 0), _targetPlatformPos);
          if (dist < minDistFromTargetPlatform)
          {
            minDistFromTargetPlatform = dist;
            _targetPath = path;
          }
        }
      }
    }
    
    // Enqueue-then-trim keeps only the five most recent choices.
    _lastPlatformPaths.Enqueue(_targetPath);
    if (_lastPlatformPaths.Count > 5) _lastPlatformPaths.Dequeue();
    
    // The path shares the platform's GameObject, so platform origin plus the takeoff column is in
    // the same coordinates as _currentPlatformPos.
    _targetPathPos = (Vector2) _targetPath.transform.position + new Vector2(minDistIndex, 0);
  }
  
  /// <summary>
  /// Scans every column of every platform and keeps the one nearest the boss, so the boss counts as
  /// on a platform even in mid-air; ties keep the first column found.
  /// </summary>
  private void updateCurrentPlatform()
  {
    float minDistFromPlayer = float.PositiveInfinity;
    foreach (EvilPlatform platform in _evilPlatforms)
    {
      for (int x = 0; x < platform.width; x++)
      {
        float dist = Vector2.Distance(transform.position, (Vector2)platform.transform.position + new Vector2(x, 0));
        
        if (dist < minDistFromPlayer)
        {
          _currentPlatform = platform;
          _currentPlatformIndex = x;
          minDistFromPlayer = dist;
        }
      }
    }
    
    _currentPlatformPos = (Vector2) _currentPlatform.transform.position + new Vector2(_currentPlatformIndex, 0);
  }
  
  private void setTargetPlatform()
  {
    // A retarget delayed from a jump timeout resumes the jump state so the air controls take over
    // again.
    if (state == State.TimeOut) state = State.JumpToPlatform;
    
    // Each platform is added once per column, so random picks favour wide platforms: a width-4
    // platform is four times as likely as a width-1 one. validPlatforms needs both flags, while
    // allPlatforms needs only isReachablePlatform.
    List<EvilPlatform> validPlatforms = new List<EvilPlatform>();
    List<EvilPlatform> allPlatforms = new List<EvilPlatform>();
    foreach (EvilPlatform platform in _evilPlatforms)
    {
      for (int x = 0; x < platform.width; x++)
      {
        if (platform.isDesiredPlatform && platform.isReachablePlatform)
        {
          validPlatforms.Add(platform);
        }
        if (platform.isReachablePlatform)
        {
          allPlatforms.Add(platform);
        }
      }
    }
    
    if (_mode == Mode.Evade)
    {
      // Evade takes any weighted random desired column, regardless of where the targets are.
      _targetPlatform = validPlatforms[Random.Range(0, validPlatforms.Count)];
      _targetPlatformIndex = Random.Range(0, _targetPlatform.width - 1);
    }
    else if (_mode == Mode.ToPortal)
    {
      _targetPlatform = portalPlatform;
      _targetPlatformIndex = 0;
    }
    else if (_mode == Mode.Follow)
    {
      // Follow samples 50 desired columns and keeps the one nearest the closest target within 5
      // units, or the last sample if there is no target. A second pass samples 20 reachable
      // columns and keeps the one nearest the target, or nearest the boss when there is none.
      int iterations = 50;
      float closestToPlayer = 5;
      float minDist = float.PositiveInfinity;
      for (int i = 0; i < iterations; i++)
      {
        EvilPlatform platform = validPlatforms[Random.Range(0, validPlatforms.Count)];
        int x = Random.Range(0, platform.width - 1);
        
        if (findClosestTarget() != null)
        {
          float dist = Vector2.Distance((Vector2) findClosestTarget().position, (Vector2) platform.transform.position + new Vector2(x, 0));
          if (dist < minDist && dist <= closestToPlayer)
          {
            _targetPlatform = platform;
            _targetPlatformIndex = x;
            minDist = dist;
          }
        }
        else
        {
          minDist = -1;
          _targetPlatform = platform;
          _targetPlatformIndex = x;
        }
      }
      
      iterations = 20;
      minDist = float.PositiveInfinity;
      for (int i = 0; i < iterations; i++)
      {
        EvilPlatform platform = allPlatforms[Random.Range(0, allPlatforms.Count)];
        int x = Random.Range(0, platform.width - 1);
        
        Transform target = findClosestTarget();
        if (target == null) target = transform;
        
        float dist = Vector2.Distance((Vector2) target.position, (Vector2) platform.transform.position + new Vector2(x, 0));
        if (dist < minDist)
        {
          _targetPlatform = platform;
          _targetPlatformIndex = x;
          minDist = dist;
        }
      }
    }
    else if (_mode == Mode.Attack)
    {
      // Attack samples 40 reachable columns. Among those with no solid ground between the column
      // and the target, it keeps the one nearest the boss.
      int iterations = 40;
      float minDist;
      
      minDist = float.PositiveInfinity;
      for (int i = 0; i < iterations; i++)
      {
        EvilPlatform platform = allPlatforms[Random.Range(0, allPlatforms.Count)];
        int x = Random.Range(0, platform.width - 1);
        
        Transform target = findClosestTarget();
        if (target == null) target = transform;
        
        Vector2 platformPos = (Vector2) platform.transform.position + new Vector2(x, 0);
        Vector2 direction = (Vector2) target.position - platformPos;
        RaycastHit2D hit = Physics2D.Raycast(platformPos, direction.normalized, direction.magnitude, solidGroundLayerMask);
        
        bool inSight = false;
        if (hit.collider == null)
        {
          inSight = true;
        }
        
        if (inSight)
        {
          float dist = Vector2.Distance((Vector2) transform.position, platformPos);
          if (dist < minDist)
          {
            _targetPlatform = platform;
            _targetPlatformIndex = x;
            minDist = dist;
          }
        }
      }
      // Failsafe
      if (minDist == float.PositiveInfinity)
      {
        // If no sample had a clear line of sight, it falls back to the sampled column nearest the
        // target.
        for (int i = 0; i < iterations; i++)
        {
          EvilPlatform platform = allPlatforms[Random.Range(0, allPlatforms.Count)];
          int x = Random.Range(0, platform.width - 1);
          
          Transform target = findClosestTarget();
          if (target == null) target = transform;
          
          float dist = Vector2.Distance((Vector2) target.position, (Vector2) platform.transform.position + new Vector2(x, 0));
          if (dist < minDist)
          {
            _targetPlatform = platform;
            _targetPlatformIndex = x;
            minDist = dist;
          }
        }
      }
    }
    
    if (state == State.Walk || state == State.JumpToPlatform)
    {
      // Retargets every 7 seconds; each call replaces the pending delayed call, so only one chain
      // runs at a time.
      retargetCallDelayer.DelayCall(setTargetPlatform, 7, UpdateType.Update);
    }
    else
    {
      retargetCallDelayer.DelayCall(setTargetPlatform, 7, UpdateType.Update);
    }
    
    // Converting the chosen column to a world position last gives Walk, Shoot and the portal check
    // a single point to compare against.
    _targetPlatformPos = (Vector2) _targetPlatform.transform.position + new Vector2(_targetPlatformIndex, 0);
  }
  
  /// <summary>
  /// Releases Jump and sets horizontal input; unless shooting, it also aims diagonally down in the
  /// walking direction, e.g. walk(-1) aims at (-1, -1).
  /// </summary>
  private void walk(float direction)
  {
    _aiControls.SetButton(Controls.Button.Jump, false);
    _aiControls.SetHorMove(direction, 1);
    
    if (direction != 0)
    {
      if (state != State.Shoot)
      {
        _aiControls.SetAim(new Vector3(direction, -1), 1, 2);
      }
    }
  }
  
  /// <summary>
  /// HOTween.Kill(this) stops any earlier progress tween, so each jump starts at 0 alone;
  /// updateFollowPath runs on every tween update.
  /// </summary>
  private void startFollowPath()
  {
    _aiControls.SetButton(Controls.Button.Jump, true);
    
    _platformProgress = 0;
    HOTween.Kill(this);
    HOTween.To(this, 1, new TweenParms()
               .Prop("_platformProgress", 1f)
               .Ease(EaseType.Linear)
               .OnUpdate(new TweenDelegate.TweenCallback(updateFollowPath))
               );
  }
  
  private float _jumpingToPlatformTimer = 0;
  
  /// <summary>
  /// Only draws the current path point for debugging.
  /// </summary>
  private void updateFollowPath()
  {
    Vector2 pointOnPath = _currentPath.GetPointOnPath(_platformProgress);
    DebugDraw2D.Rect(pointOnPath.x, pointOnPath.y, 1.25f, 1.25f, Color.red);
  }
}
