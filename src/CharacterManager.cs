/*
 * Owns the player character's model, tools, health and timed power-ups. SetCharacter builds or
 * picks the visible model under Model. OnRunStart derives life and multiplier duration from saved
 * upgrade levels and pins the immortality trails to the ankle bones. AddPowerUp starts timers that
 * Update counts down each frame, refreshing or clearing the HUD and switching effects off when a
 * timer reaches zero. Start caches PlayerMove and attaches the jetpack or motor tool, remembering
 * its local pose so ShowTool can restore it after HideTool; GameManager calls into these methods
 * during level transitions.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

[AddComponentMenu("")]
public class CharacterManager : SingletonBehaviour<CharacterManager>
{
    public GameObject[] characters;

    public GameObject Ufo;
    public GameObject SpaceUfo;
    public GameObject Model;
    public Transform UfoTrail;
    public Transform SpaceUfoTrail;

    public GameObject chosenCharacter;

    public GameObject Magnet;
    /// <summary>
    /// Seconds left on the magnet. Unlike the other timers, Update keeps counting it down during a
    /// bonus level; zero or less means inactive.
    /// </summary>
    public float MagnetTimer=0;
    
    public Transform JetPackParent;
    public Transform JetPackTool;
    public ParticleSystem[] jetPackParticle;
    public Transform MotorTool;
    private Transform chosenTool;

    /// <summary>
    /// Local pose of chosenTool, captured in Start right after SetTools has parented it, and
    /// reapplied by ShowTool.
    /// </summary>
    private Vector3 chosenToolPosition;
    private Quaternion chosenToolRotation;

    //------STATS-----------------------
    public int Life = 5;
    public int MaxLife = 5;
    /// <summary>
    /// OnRunStart recomputes MaxLife as BaseMaxLife + MaxLifePerLevel * the energy upgrade level,
    /// so the MaxLife value set here is replaced on each run.
    /// </summary>
    public int BaseMaxLife = 2;
    public int MaxLifePerLevel = 1;

    public int activeCharacter;
    public Upgrades CharacterUpgrades;

    /// <summary>
    /// Seconds of double points left; Update pauses it while a bonus level runs.
    /// </summary>
    private float _MultiplierTimer;
    public float _ImmortalTimer;

    /// <summary>
    /// Stored immortality charges; each activation spends one and saves the new count to UserData.
    /// </summary>
    public int ImmortalityNumber = 100;


    public float BaseMultiplierTime = 5f;
    public float BaseMultiplierPerLevel = 1.5f;

    public float MultiplierTime = 10;
    public float ImmortalTime = 10;

    private PlayerMove CharacterMovment;

    public GameObject TrailLeft;
    public GameObject TrailRigt;

    public ParticleSystem FireLeft;
    public ParticleSystem FireRight;
    public ParticleSystem Dust;
    public ParticleSystem Energy;
    public ParticleSystem LifeUp;
    public ParticleSystem DieEffect;

    public bool canDestroyObstacles = false;

    void Awake()
    {
    }

	private void Start ()
    {
        // Must be assigned before SetTools, which reads isJetPack from it.
        CharacterMovment = PlayerMove.Instance;

        SetImmortalEffects(false);

        Ufo.SetActiveRecursively(false);
        SetTools();

        // chosenTool is still null when SetTools took neither the jetpack nor the motor branch,
        // and then no pose is recorded.
        if (chosenTool != null)
        {
            chosenToolPosition = chosenTool.localPosition;
            chosenToolRotation = chosenTool.localRotation;
        }
    }
	
	private void Update ()
    {
        // Immortality and double-points timers only count down outside bonus levels, so their
        // remaining time is frozen while a bonus level runs.
        if (_ImmortalTimer > 0 && !GameManager.IsBonusLevel)
        {
            _ImmortalTimer -= Time.deltaTime;

            if (_ImmortalTimer <= 0)
            {
                RemoveImmortal();
                
            }
            else
            {
                Hud.SetTimer(CollectableManager.PowerUpType.Immortality, _ImmortalTimer);
            }
        }

        if (_MultiplierTimer > 0 && !GameManager.IsBonusLevel)
        {
            _MultiplierTimer -= Time.deltaTime;

            if (_MultiplierTimer <= 0)
            {
                Hud.RemovePowerUp(CollectableManager.PowerUpType.DoublePoints);

                GameManager.Instance.PointMultiplier = 1;
            }
            else
            {
                Hud.SetTimer(CollectableManager.PowerUpType.DoublePoints, _MultiplierTimer);
            }
        }

        if (MagnetTimer > 0)
        {
            MagnetTimer -= Time.deltaTime;

            if (MagnetTimer <= 0)
            {
                Hud.RemovePowerUp(CollectableManager.PowerUpType.BonusLevel);
                Magnet.SetActive(false);
            }
            else
            {
                Hud.SetTimer(CollectableManager.PowerUpType.BonusLevel, MagnetTimer);
            }
        }

    }

    public void SetCharacter()
    {
            if (MenuCharacters.chosenPrefab != null)
            {


                Debug.Log("Models Count: " + Model.transform.childCount);
                // DestroyImmediate removes the child at once, so childCount drops on each pass; a
                // deferred Destroy would leave the count unchanged and the loop would not end.
                while (Model.transform.childCount > 0)
                {
                    DestroyImmediate(Model.transform.GetChild(0).gameObject);

                }

                chosenCharacter = Instantiate(MenuCharacters.chosenPrefab) as GameObject;
                chosenCharacter.transform.parent = Model.transform;

                // Zeroing the local transform places the new model exactly at the Model root,
                // whatever offsets the prefab carries.
                chosenCharacter.transform.localPosition = Vector3.zero;
                chosenCharacter.transform.localRotation = Quaternion.identity;
                chosenCharacter.transform.localScale = Vector3.one;

                chosenCharacter.GetComponentInChildren<SkinnedMeshRenderer>().gameObject.layer = LayerMask.NameToLayer("Character");
            }
            else
            {
                // Without a menu choice, the model already under Model is reused as is.
                chosenCharacter = Model.transform.GetChild(0).gameObject;
            }

            MeshRenderer[] list = chosenCharacter.GetComponentsInChildren<MeshRenderer>();
            foreach (var item in list)
            {
                item.gameObject.layer = LayerMask.NameToLayer("Swiatlo");
            }
       
    }

    private void ShowCharacter(int id)
    {
        characters[id].renderer.enabled = true;
    }

    private void HideCharacter(int id)
    {
        characters[id].renderer.enabled = false;
    }

    public bool UpdateLife(bool remove, Transform heart = null)
    {
        // Adding clamps at MaxLife and removing clamps at 0. Example: with MaxLife 5 and Life 1, a
        // removal gives Life 0, Died true and a return of false; further removals keep Life at 0.
        if (!remove)
        {
            Life = Mathf.Min(Life + 1, MaxLife);
            Hud.AddHeart(heart, false);
        }
        else
        {
            Life = Mathf.Max(Life - 1, 0);
            Hud.RemoveHeart();
        }

        var Died = Life == 0;
        Hud.UpdatePlayerStats(Died, Life, MaxLife);
        return !Died;
    }

    public void MovePlayerUp()
    {
        // Started by name so that StopPlayerUp can stop it with StopCoroutine(string), which only
        // reaches coroutines started by name.
        StartCoroutine("PlayerUp");
    }

    IEnumerator PlayerUp()
    {
        // Raises the object 20 units per second, every frame, until stopped; GameManager starts it
        // on bonus level entry and stops it in PrepareLevel.
        while (true)
        {
            transform.position += Vector3.up * 20 * Time.deltaTime;
            yield return 0;
        }
    }

    public void StopPlayerUp()
    {
        StopCoroutine("PlayerUp");
    }

    public void AddPowerUp(CollectableManager.PowerUpType powerUp)
    {
        switch (powerUp)
        {
            // This case only shows the HUD icon; the bonus level's own duration is counted by
            // GameManager.
            case CollectableManager.PowerUpType.BonusLevel:
                if (MagnetTimer <= 0)
                {
                    Hud.AddPowerUp(powerUp, GameManager.Instance.BonusLevelTime);
                }
                break;
            case CollectableManager.PowerUpType.Magnet:
                if (MagnetTimer <= 0)
                {
                    Hud.AddPowerUp(powerUp, GameManager.Instance.BonusLevelTime);
                    MagnetTimer = GameManager.Instance.BonusLevelTime;
                    Magnet.SetActive(true);
                }
               
                break;
            // Each pickup restarts the full MultiplierTime, but the HUD icon is added only when no
            // multiplier is already running.
            case CollectableManager.PowerUpType.DoublePoints:
                if (_MultiplierTimer <= 0)
                {
                    Hud.AddPowerUp(powerUp, MultiplierTime);
                }

                _MultiplierTimer = MultiplierTime;
                GameManager.Instance.PointMultiplier = 2;

                break;
            case CollectableManager.PowerUpType.Immortality:
                // Activation needs a stored charge; with zero charges the pickup does nothing.
                if (ImmortalityNumber > 0)
                {
                    Audio.Instance.DoubleTap.Play();
                    ScoreScript.Instance.OnAchivment(Achievement.EAchivmentType.ImmortalityUse, true, 1);
                    if (_ImmortalTimer <= 0)
                    {
                        Hud.AddPowerUp(powerUp, ImmortalTime);
                    }

                    SetImmortalEffects(true);

                    _ImmortalTimer = ImmortalTime;
                    ImmortalityNumber--;

                    // Saving the decremented count makes spent charges carry over, since
                    // OnRunStart reloads ImmortalityNumber from this value.
                    UserData.upgradeLevel_immortal = ImmortalityNumber;
                    UserData.Save();
                    CharacterMovment.IsImmortal = true;
                }
                break;
        }
    }

    public void RemoveImmortal()
    {
        Hud.RemovePowerUp(CollectableManager.PowerUpType.Immortality);

        CharacterMovment.IsImmortal = false;
        SetImmortalEffects(false);
        // With the timer at zero, the countdown branch in Update no longer runs on later frames.
        _ImmortalTimer = 0;
    }

    private void SetImmortalEffects(bool enable)
    {
        TrailLeft.active = enable;
        TrailRigt.active = enable;
        
    }

    public void PlayRespawnEffect()
    {
        chosenCharacter.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;
        LifeUp.Play();
    }

    public void StartUfo()
    {
    }

    public bool IsUfoPlaying()
    {
        return false;
    }

    public void ResetModel()
    {
        // Model goes back under the Ufo's parent. Its height depends on the mode: 0 with
        // animations enabled, 0.2 with the jetpack, 0.4 otherwise.
        Model.transform.parent = Ufo.transform.parent;
        
        if (!WorldManager.Instance.DisableAnimations)
        {
            Model.transform.localPosition = Vector3.zero;
        }
        else if (PlayerMove.instance.isJetPack)
        {
            Model.transform.localPosition = new Vector3(0f, .2f, 0f);
        }
        else
        {
            Model.transform.localPosition = new Vector3(0f, .4f, 0f);
        }
        Model.transform.localRotation = Quaternion.identity;
        Ufo.SetActiveRecursively(false);
        Audio.Instance.UfoLandingSound.Stop();
    }

    public void HideTool()
    {
        if (chosenTool != null)
        {
            chosenTool.gameObject.SetActiveRecursively(false);
        }   
    }

    public void ShowTool()
    {
        if (chosenTool != null)
        {
            chosenTool.gameObject.SetActiveRecursively(true);
            // SetTools re-parents the tool for the current mode before the saved local pose is
            // reapplied, so that pose is taken relative to the new parent.
            SetTools();
            chosenTool.localPosition = chosenToolPosition;
            chosenTool.localRotation = chosenToolRotation;
        }
    }
    //-------------------------------JETPACKS AND STUFF---------------------------
    private void SetTools()
    {
        if (CharacterMovment.isJetPack)
        {
            JetPackTool.gameObject.SetActiveRecursively(true);
            MotorTool.gameObject.SetActiveRecursively(false);

            // Expects the character rig to contain a transform whose name ends with Spine2; the
            // first match becomes the jetpack's parent.
            JetPackTool.parent = chosenCharacter.GetComponentsInChildren<Transform>().Where(t => t.gameObject.name.EndsWith("Spine2")).Select(j => j.transform).ToArray()[0];
            chosenTool = JetPackTool;
        }
        else if (WorldManager.Instance.DisableAnimations)
        {
            JetPackTool.gameObject.SetActiveRecursively(false);
            MotorTool.gameObject.SetActiveRecursively(true);
            MotorTool.parent = chosenCharacter.transform;
            chosenTool = MotorTool;
        }
        else
        {
            JetPackTool.gameObject.SetActiveRecursively(false);
            MotorTool.gameObject.SetActiveRecursively(false);
        }
    }

    public void SetJetpackEffect(bool enable)
    {
       foreach(ParticleSystem ps in jetPackParticle)
       {
           ps.gameObject.SetActiveRecursively(enable);
       }
    }
    //----------------------------------------------------------------------------



    public void PlayOnDie()
    {
        DieEffect.Play();
        chosenCharacter.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
    }

    public void OnRunStart()
    {
        // Example: upgradeLevel_energy 3 gives MaxLife 2 + 1*3 = 5, and upgradeLevel_multiplier 2
        // gives MultiplierTime 5 + 1.5*2 = 8 seconds.
        MaxLife = BaseMaxLife + MaxLifePerLevel * UserData.upgradeLevel_energy;

        MultiplierTime = BaseMultiplierTime + BaseMultiplierPerLevel * UserData.upgradeLevel_multiplier;

        ImmortalityNumber = UserData.upgradeLevel_immortal;

        // Each run starts at full health.
        Life = MaxLife;
        Hud.UpdatePlayerStats(false, Life, MaxLife);

       GameObject[] ankleBones = chosenCharacter.GetComponentsInChildren<Transform>().Where(t => t.gameObject.name.EndsWith("LLegAnkle")).Select(j => j.transform.gameObject).ToArray();
       
       // If no bone name ends with LLegAnkle, the left trail keeps its current parent; the right
       // trail below follows the same rule.
       if (ankleBones.Length > 0)
       {
           TrailLeft.transform.parent = ankleBones[0].transform;
           TrailLeft.transform.localPosition = Vector3.zero;
       }
        
       ankleBones = chosenCharacter.GetComponentsInChildren<Transform>().Where(t => t.gameObject.name.EndsWith("RLegAnkle")).Select(j => j.transform.gameObject).ToArray();

       if (ankleBones.Length > 0)
       {
           TrailRigt.transform.parent = ankleBones[0].transform;
           TrailRigt.transform.localPosition = Vector3.zero;
       }
    }
}
