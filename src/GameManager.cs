/*
 * Runs the gameplay loop: it ramps the player's speed at fixed intervals, times the bonus level
 * and sequences level changes. Entering or leaving a bonus level, or respawning, first fades the
 * screen out. WaitForPrepare waits slightly longer than that fade, then PrepareLevel switches
 * world, camera and player state and fades back in. WaitForRun re-enables collisions once the
 * fade-in ends. When the object is destroyed, the run's coins and score are written to UserData.
 */
using UnityEngine;
using System.Collections;

public class GameManager : SingletonBehaviour<GameManager>
{
    public enum EGameState
    {
        MainMenu = 0,
        Run = 1,
    }

    private PlayerMove _playerMovment;
    private CharacterManager _playerManager;
    private WorldManager _world;

    public GameObject ShineParticlePrefab;

    public EGameState State;

    [HideInInspector]
    public int PointMultiplier = 1;

    public SpeedUp PlayerSpeedUp;

    public float BonusLevelTimePerLevel = 1.5f;
    public float BonusLevelBaseTime = 6f;
    public float BonusLevelTime= 10;
    private float _bonusLevelTimer;

    private float NormalFarClipPlane;

    private GameObject MenuRoot;

    /// <summary>
    /// Static, so other components read it without a reference; Awake resets it because static
    /// values outlive scene reloads.
    /// </summary>
    public static bool IsBonusLevel = false;

    void Awake()
    {
        IsBonusLevel = false;
        // Example: upgradeLevel_bonusLevel 2 gives 6 + 1.5*2 = 9 seconds.
        BonusLevelTime = BonusLevelBaseTime + BonusLevelTimePerLevel * UserData.upgradeLevel_bonusLevel;
        MenuRoot = GameObject.Find("Menu Root");
    }

    private void Start()
    {
        UserData.firstTime = false;
        _playerMovment = PlayerMove.Instance;
        _playerManager = CharacterManager.Instance;
        _world = WorldManager.Instance;
        NormalFarClipPlane = Camera.main.farClipPlane;

        // With the countdown starting full, the first speed-up comes after a whole BosstTime.
        PlayerSpeedUp._boostTimer = PlayerSpeedUp.BosstTime;
    }

    private void Update()
    {
        UpdateSpeed();

        if (_bonusLevelTimer > 0)
        {
            _bonusLevelTimer -= Time.deltaTime;

            if (_bonusLevelTimer <= 0)
            {

                _world.CloseBonusLevel();
                Hud.RemovePowerUp(CollectableManager.PowerUpType.BonusLevel);
            }
            else
            {
                Hud.SetTimer(CollectableManager.PowerUpType.BonusLevel, _bonusLevelTimer);
            }
        }

        if (_playerMovment.IsDead && IsBonusLevel)
        {
            Debug.Log("lol");
        }

    }

    private void OnDestroy()
    {
        Debug.Log("Coins:" + Hud.Coins);
        // Coins are added to the saved total, while raceCoins and racePoints hold only this run;
        // the Hud values are then zeroed so the next run starts from nothing.
        UserData.coins += Hud.Coins;
        UserData.raceCoins = Hud.Coins;
        UserData.racePoints = Hud.Score;

        Hud.Score = 0;
        Hud.Coins = 0;
        UserData.Save();
    }

    private void UpdateSpeed()
    {
        // While the player is stopped or in a bonus level, the countdown is held full and any ramp
        // in progress is cancelled.
        if (_playerMovment.speed == 0 || IsBonusLevel)
        {
            PlayerSpeedUp._boostTimer = PlayerSpeedUp.BosstTime;
            PlayerSpeedUp._speedUpTimer = 0;
            return;
        }

        PlayerSpeedUp._boostTimer -= Time.deltaTime;
        // When the countdown expires, a ramp lasting SpeedUpTime seconds starts from the current
        // speed, and the countdown restarts.
        if (PlayerSpeedUp._boostTimer <= 0)
        {
            PlayerSpeedUp._speedUpTimer = PlayerSpeedUp.SpeedUpTime;
            PlayerSpeedUp._boostTimer = PlayerSpeedUp.BosstTime;
            PlayerSpeedUp.CurrentSpeed = _playerMovment.speed;
        }

        if (PlayerSpeedUp._speedUpTimer > 0)
        {
            PlayerSpeedUp._speedUpTimer -= Time.deltaTime;
            // s goes from 0 to 1 over the ramp; with SpeedUpTime 1 and 0.25 s left, s = 0.75.
            // Mathf.Lerp clamps s, so the overshoot on the last frame lands exactly on
            // CurrentSpeed + BoostFactor[difficultyLevel]. difficultyLevel must be a valid index
            // into BoostFactor.
            float s = 1-(PlayerSpeedUp._speedUpTimer/PlayerSpeedUp.SpeedUpTime);
            _playerMovment.speed = Mathf.Lerp(PlayerSpeedUp.CurrentSpeed, PlayerSpeedUp.CurrentSpeed + PlayerSpeedUp.BoostFactor[UserData.difficultyLevel], s);

            if(PlayerSpeedUp._speedUpTimer<=0)
            {
                _playerMovment._animation.SpeedUp();
            }
        }
    }

    public void OnBonusLevelEnter()
    {
        // No transition starts once the player is dead.
        if (_playerMovment.IsDead)
        {
            return;
        }

        _playerMovment.ControllEnabled = false;
        PlayerMove.Instance.enabled = false;
        PlayerMove.Instance.SetColliders(false);
        CharacterManager.Instance.MovePlayerUp();

        CameraFade.StartAlphaFade(Color.black, false, 0.5f, 0.1f);

        // The 0.6 s wait outlasts the 0.5 s fade-out, so the switch happens on a black screen; the
        // fade back in then takes 1 s.
        StartCoroutine(WaitForPrepare(.6f, true, 1f, Color.black));
    }

    public void EnableMenu(bool enable)
    {
        MenuRoot.SetActive(enable);
    }

    public void OnBonusLevelExit()
    {
        _playerMovment.ControllEnabled = false;
        Camera.main.GetComponent<SmoothFollow>().enabled = false;
        CameraFade.StartAlphaFade(Color.black, false, 0.5f, 0.1f);

        StartCoroutine(WaitForPrepare(.6f, false, 1f, Color.black));
    }


    public void Respawn()
    {
        PlayerMove.Instance.enabled = false;
        CameraFade.StartAlphaFade(Color.white, false, 0.25f, 0.1f);
        // A quicker white flash: a 0.25 s fade, with the switch after 0.35 s.
        StartCoroutine(WaitForPrepare(.35f, false, 0.25f, Color.white));
    }

    private void PrepareLevel(bool bonusLevel, float fadeTime, Color color)
    {
        CharacterManager.Instance.StopPlayerUp();

        // The previous value is kept so that OnNormalLevel can tell a return from a bonus level
        // apart from a respawn.
        bool wasBonusLevel = IsBonusLevel;
        IsBonusLevel = bonusLevel;

        Camera.main.GetComponent<SmoothFollow>().enabled = true;
        if (IsBonusLevel)
        {
            _bonusLevelTimer = BonusLevelTime;
            Camera.main.farClipPlane = 140;
            WorldManager.Instance.OnBonusLevel();
            CharacterManager.Instance.AddPowerUp(CollectableManager.PowerUpType.BonusLevel);
            CharacterManager.Instance.HideTool();
        }
        else
        {
            Camera.main.farClipPlane = NormalFarClipPlane;
            WorldManager.Instance.OnNormalLevel(wasBonusLevel);
            _playerMovment.Stop();
            CharacterManager.Instance.ShowTool();
        }

        // A dead player is revived, and the model is put back in its normal pose, before play
        // resumes.
        if (PlayerMove.Instance.IsDead)
        {
            PlayerMove.Instance.IsDead = false;
            CharacterManager.Instance.ResetModel();
            Hud.Score = -10;
            Hud.AddPoints();
            Hud.Coins = -1;
            Hud.AddCoin();
        }

        // Collisions stay off through the fade-in; RunLevel turns them back on fadeTime + 0.1 s
        // later.
        CharacterCollision.Instance.IsCollisionEnabled = false;

        PlayerMove.Instance.collisions.CleanCollisions();
        PlayerMove.Instance.enabled = true;
        _playerMovment.ControllEnabled = true;

        if (!wasBonusLevel)
        {
            PlayerMove.Instance.ImmportalParticles.Stop();
            PlayerMove.Instance.ImmportalParticles.gameObject.SetActiveRecursively(false);
        }

        CameraFade.StartAlphaFade(color, true, fadeTime, 0.1f);

        StartCoroutine(WaitForRun(fadeTime + .1f));
    }

    private void RunLevel()
    {
        CharacterCollision.Instance.IsCollisionEnabled = true;

        // Colliders are restored only on normal levels; on a bonus level they stay off from
        // OnBonusLevelEnter.
        if (!IsBonusLevel)
        {
            _playerMovment.SetColliders(true);
        }

        CameraFade.Die();
    }

    IEnumerator WaitForPrepare(float seconds, bool bonusLevel, float fadeTime, Color color)
    {
        yield return new WaitForSeconds(seconds);

        PrepareLevel(bonusLevel, fadeTime, color);
    }

    IEnumerator WaitForRun(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        RunLevel();
    }

    public static void LoadMenu()
    {
        MenuManager.startElement = "summary_screen";
        Application.LoadLevel(0);
    }
}
