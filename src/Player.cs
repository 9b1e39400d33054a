/*
 * Holds one character's shared component references, stats and small keyed float store, so other
 * components can reach them through a single object. Awake builds the Inventory and caches input,
 * standing data and the two rotation transforms. Awake calls Initialize itself only outside
 * network matches and boss fights. Initialize caches body parts and handlers and, for the local
 * player, sets the static localPlayer and spawns the inventory UI when needed. Start registers the
 * player with GangstaModeHandler and asks GM_SpawnPlayerAction to spawn it, and OnDestroy undoes
 * the registration. Stat changes go through ChangeStats or StatsChanged, which rescale rigidbodies
 * by a health-derived factor.
 */
using System;
using System.Collections.Generic;
using TABG;
using UnityEngine;
using Landfall.Network;
using UnityEngine.PostProcessing;

public class Player : MonoBehaviour
{

    public bool neverLand;

    public bool isLookingDown;

    public bool isSimplified;

    public CharacterStatMods stats;

    public static Player spectatingPlayer;

    /// <summary>
    /// Set by Initialize(true), so the last player initialized as local wins; nothing in this class
    /// clears it when that player is destroyed.
    /// </summary>
    public static Player localPlayer;

    [HideInInspector]
    public Inventory m_inventory;

    public Transform xRot;

    public Transform yRot;

    /// <summary>
    /// One of the five flags IsInterface combines.
    /// </summary>
    [HideInInspector]
    public static bool usingInterface;

    public Material redMat;
    [HideInInspector]
    public Sitting m_sitting;

    [HideInInspector]
    public InteractionHandler m_interactionHandler;

    [HideInInspector]
    public PlayerCamera m_playerCamera;

    [HideInInspector]
    public HasControl m_hasControl;

    [HideInInspector]
    public Torso m_torso;

    [HideInInspector]
    public StandingDataHandler standingData;

    [HideInInspector]
    public Healing m_healing;

    [HideInInspector]
    public CharacterGearHandler m_characterGearHandler;

    [HideInInspector]
    public HandRight m_rightHand;

    [HideInInspector]
    public Head m_head;

    [HideInInspector]
    public FMODUnity.StudioListener m_studioListener;

    [HideInInspector]
    public PlayerEffects playerEffects;

    [HideInInspector]
    public PlayerDeath m_playerDeath;
    [HideInInspector]
    public Resurection m_resurection;
    [HideInInspector]
    public AltarReviveHandler m_altarSummon;

    [HideInInspector]
    public RigidbodyHolder rigHolder;

    private bool m_forceHolster;

    /// <summary>
    /// xRot only ever gets the horizontal direction (yaw), while yRot gets the full direction
    /// including pitch, unless ignoreY flattens both. A lerpSpeed of 0 snaps; otherwise each call
    /// moves that fraction of the remaining rotation, so 0.1 covers 10% per call. If the target is
    /// straight above or below the head, flatDirection is zero and LookRotation receives a zero
    /// vector.
    /// </summary>
    internal void LookAt(Vector3 position, bool ignoreY = false, float lerpSpeed = 0f)
    {
        Vector3 direction = position - m_head.transform.position;
        Vector3 flatDirection = direction;
        flatDirection.y = 0f;
        if (ignoreY)
        {
            direction = flatDirection;
        }
        if (lerpSpeed != 0f)
        {
            xRot.rotation = Quaternion.Lerp(xRot.rotation, Quaternion.LookRotation(flatDirection), lerpSpeed);
            yRot.rotation = Quaternion.Lerp(yRot.rotation, Quaternion.LookRotation(direction), lerpSpeed);
            return;
        }
        xRot.rotation = Quaternion.LookRotation(flatDirection);
        yRot.rotation = Quaternion.LookRotation(direction);
    }

    private void Update()
    {
    }

    /// <summary>
    /// Returns true when any one of the five flags or open states is set; the order of checks does
    /// not change the result.
    /// </summary>
    public static bool IsInterface()
    {
        if (usingInterface)
        {
            return true;
        }
        if (Landfall.Network.MapHandler.isMiniMap)
        {
            return true;
        }
        if (BlessingsMenu.IsOpen)
        {
            return true;
        }
        if (CA_BuyMenu.IsOpen)
        {
            return true;
        }
        if (Minigame_Healing.isHealing)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Linear search by name that returns the first match; a missing name returns defaultValue
    /// without storing it.
    /// </summary>
    internal float LoadFloat(string floatName, float defaultValue)
    {
        for (int i = 0; i < savedFloats.Count; i++)
        {
            if (savedFloats[i].floatName == floatName)
            {
                return savedFloats[i].value;
            }
        }
        return defaultValue;
    }

    /// <summary>
    /// Offline, this returns localPlayer whatever object asks. Online, it returns the Player on the
    /// asking object's NetworkOwner root, or null when either the NetworkOwner or its root is
    /// missing.
    /// </summary>
    internal static Player GetNetWorkOwner(GameObject objectAsking)
    {
        if (!PhotonServerConnector.IsNetworkMatch)
        {
            return localPlayer;
        }
        NetworkOwner networkOwner = objectAsking.GetComponent<NetworkOwner>();
        if (networkOwner == null || networkOwner.OwnerRoot() == null)
        {
            return null;
        }
        return networkOwner.OwnerRoot().GetComponent<Player>();
    }

    /// <summary>
    /// Overwrites the existing entry with that name or appends a new one. Only this method adds to
    /// savedFloats, so each name appears at most once.
    /// </summary>
    internal void SaveFloat(string floatName, float valueToSave)
    {
        for (int i = 0; i < savedFloats.Count; i++)
        {
            if (savedFloats[i].floatName == floatName)
            {
                savedFloats[i].value = valueToSave;
                return;
            }
        }
        savedFloats.Add(new SavedFloat(floatName, valueToSave));
    }

    /// <summary>
    /// Setting true switches the weapon handler to the holster slot before storing the flag.
    /// Setting false only clears the flag and equips nothing. Needs m_weaponHandler, which
    /// Initialize assigns.
    /// </summary>
    public bool ForceHolster
    {
        get
        {
            return m_forceHolster;
        }
        set
        {
            if (value)
            {
                m_weaponHandler.CurrentWeapon = Pickup.EquipSlots.HolsterSlot;
            }
            m_forceHolster = value;
        }
    }

    public Torso Torso
    {
        get
        {
            return m_torso;
        }
    }


    /// <summary>
    /// Searches the children on every access, unlike m_hip, which Initialize caches once.
    /// </summary>
    public Hip Hip
    {
        get
        {
            return base.transform.GetComponentInChildren<Hip>();
        }
    }
    [HideInInspector]
    public Hip m_hip;

    private void Awake()
    {
        if (!PhotonServerConnector.IsNetworkMatch && !BossFightHandler.IN_BOSS_FIGHT)
        {
            // Offline, a character with control is initialized as the local player and any other
            // as a remote one. Requires a HasControl component on this object.
            if (GetComponent<HasControl>().hasControl)
            {
                Initialize(true);
            }
            else
            {
                Initialize(false);
            }
        }
        else if (m_weaponDebugger)
        {
            m_weaponDebugger.enabled = false;
        }
        m_inventory = new Inventory();
        input = GetComponent<InputHandler>();
        standingData = GetComponent<StandingDataHandler>();
        m_inventory.Initialize(this);
        xRot = GetComponentInChildren<RotateByMouseInput>().transform;
        yRot = GetComponentInChildren<MouseYLook>().transform;
    }

    /// <summary>
    /// Moves the root so that the hip ends up at newPos, or by newPos when posIsDelta is set.
    /// Example: hip at (10,2,0) and newPos (12,2,0) gives an offset of (2,0,0). With posIsDelta,
    /// the same newPos moves the root by (12,2,0). Each MakeSureIDontGoThroughThings in the
    /// children is reset after the root has moved.
    /// </summary>
    public void MovePlayer(Vector3 newPos, bool posIsDelta = false)
    {
        Vector3 hipPosition = Hip.transform.position;
        Vector3 offset = newPos - hipPosition;
        if (posIsDelta)
        {
            offset = newPos;
        }
        base.transform.position += offset;

        foreach (MakeSureIDontGoThroughThings item in GetComponentsInChildren<MakeSureIDontGoThroughThings>())
        {
            item.ResetMe();
        }
    }

    /// <summary>
    /// Later members rely on these cached references, such as m_hip in LockPlayer and
    /// m_weaponHandler in ForceHolster. The camera is found even when inactive. The listener and
    /// post-processing are read from it, so a missing PlayerCamera throws here.
    /// </summary>
    public void Initialize(bool local)
    {
        m_playerModel = TransformExtension.FindChildRecursively(base.transform, "TabsUnit");
        m_playerCamera = GetComponentInChildren<PlayerCamera>(true);
        m_hasControl = GetComponent<HasControl>();
        m_torso = GetComponentInChildren<Torso>();
        m_hip = GetComponentInChildren<Hip>();
        footLeft = GetComponentInChildren<FootLeft>();
        footRight = GetComponentInChildren<FootRight>();
        m_sitting = GetComponent<Sitting>();
        m_interactionHandler = GetComponent<InteractionHandler>();
        m_weaponHandler = GetComponent<WeaponHandler>();
        m_holding = GetComponent<Holding>();
        m_weaponDebugger = GetComponent<WeaponDebugger>();
        vehicleFollower = GetComponentInChildren<VehicleFollower>();
        skyDiving = GetComponent<Skydiving>();
        playerEffects = GetComponentInChildren<PlayerEffects>();
        m_healing = GetComponent<Healing>();
        m_characterGearHandler = GetComponent<CharacterGearHandler>();
        m_rightHand = GetComponentInChildren<HandRight>();
        m_head = GetComponentInChildren<Head>();
        m_playerDeath = GetComponent<PlayerDeath>();
        m_studioListener = m_playerCamera.GetComponent<FMODUnity.StudioListener>();
        PostProcessingBehaviour postProcessing = m_playerCamera.GetComponent<PostProcessingBehaviour>();
        m_player2dSFX = GetComponentInChildren<Player2dSFX>();
        m_resurection = GetComponent<Resurection>();
        m_altarSummon = GetComponent<AltarReviveHandler>();
        m_cameraMovement = GetComponentInChildren<CameraMovement>();
        BlessingMenu = GetComponentInChildren<BlessingsMenu>();
        rigHolder = GetComponent<RigidbodyHolder>();
        // Only the local player keeps the camera's audio listener and post-processing enabled.
        m_studioListener.enabled = local;
        postProcessing.enabled = local;
        if (local)
        {
            localPlayer = this;
            // The head is moved to layer 13 with all its children, but the model object is moved
            // alone.
            m_head.gameObject.SetLayerRecursively(13);
            m_playerModel.gameObject.layer = 13;
            m_characterCamera = GetComponentInChildren<UICharacterCamera>();
            m_characterCamera.Initialize();
            // Spawns the inventory UI only outside the menu scene and only when no instance exists
            // yet.
            if(Application.loadedLevelName != ReloadScene.MENU_SCENE && InventoryUI.instance == null)
            {
                Instantiate(m_inventoryPrefab);
            }
        }
    }

    private void Start()
    {
        // Without an inventory UI, the player is neither registered nor spawned.
        if (InventoryUI.instance == null)
            return;

        GangstaModeHandler.Instance.RegisterNewPlayer(this);
        if (localPlayer == this)
        {
            // The local player gets SpawnLocalPlayer and then also the general SpawnPlayer call.
            // Both are skipped when no spawn action instance exists.
            GM_SpawnPlayerAction.instance?.SpawnLocalPlayer(gameObject);
        }
        GM_SpawnPlayerAction.instance?.SpawnPlayer(gameObject);
    }

    /// <summary>
    /// Does nothing unless an AssignAllStreamers exists in the scene. Otherwise it hands over the
    /// hip, makes the torso rigidbody kinematic and disables Gravity on the root. Uses m_hip, so
    /// Initialize must have run.
    /// </summary>
    public void LockPlayer()
    {
        AssignAllStreamers assignAllStreamers = UnityEngine.Object.FindObjectOfType<AssignAllStreamers>();
        if (assignAllStreamers)
        {
            assignAllStreamers.AssignToStreamer(m_hip.transform);
            this.Torso.GetComponent<Rigidbody>().isKinematic = true;
            base.transform.root.GetComponent<Gravity>().enabled = false;
        }
    }
    private void OnDestroy()
    {
        // Checks HasInstance before touching Instance during teardown.
        if (GangstaModeHandler.HasInstance)
        {
            GangstaModeHandler.Instance.UnregisterPlayer(this);
        }
        if (m_SpawnedInventory != null)
        {
            Destroy(m_SpawnedInventory);
        }
    }
    /// <summary>
    /// Adds or subtracts the mods through the stat type's operators. Rigs are rescaled only when
    /// the mod carries health, but the knockback multiplier is always recomputed as 1 / Health().
    /// For example, a Health() of 2 gives 0.5, and 0 gives infinity, since float division does not
    /// throw.
    /// </summary>
    internal void ChangeStats(CharacterStatMods statMods, bool add)
    {
        if (add)
        {
            stats = stats + statMods;
        }
        else
        {
            stats = stats - statMods;
        }
        if (statMods.healthAdd != 0f)
        {
            GetComponentInChildren<RigidbodyToggler>().ScaleRigs(GetHealth());
        }
        stats.selfKnockbackMultiplier = 1f / stats.Health();
    }

    /// <summary>
    /// Same recomputation as ChangeStats, without changing stats and always rescaling, for stats
    /// that were changed in place.
    /// </summary>
    internal void StatsChanged()
    {
        GetComponentInChildren<RigidbodyToggler>().ScaleRigs(GetHealth());
        stats.selfKnockbackMultiplier = 1f / stats.Health();
    }

    /// <summary>
    /// Computes 1 + 0.4 × (Health^0.7 − 1), a damped scale. Health 1 gives 1. Health 2 gives 2^0.7
    /// ≈ 1.625, so 1 + 0.4 × 0.625 = 1.25. Health 0 gives 0.6.
    /// </summary>
    private float GetHealth()
    {
        float extra = Mathf.Pow(stats.Health(), 0.7f) - 1f;
        extra *= 0.4f;
        return 1f + extra;
    }



    /// <summary>
    /// Destroyed with the player in OnDestroy; this class never assigns it.
    /// </summary>
    [SerializeField]
    private GameObject m_SpawnedInventory;
    [SerializeField]
    public Player2dSFX m_player2dSFX;
    public Damagable bodyDamagable;
    public Damagable headDamagable;
    public System.Action<ProjectileHit> SpawnProjectileAction;

    /// <summary>
    /// Per-instance store behind SaveFloat and LoadFloat; it lives only as long as this Player.
    /// </summary>
    private List<SavedFloat> savedFloats = new List<SavedFloat>();

    [HideInInspector]
    public Holding m_holding;
    [HideInInspector]
    public GroundPickup m_groundPickup;
    [HideInInspector]
    public WeaponDebugger m_weaponDebugger;
    [HideInInspector]
    public WeaponHandler m_weaponHandler;
    [HideInInspector]
    public CameraMovement m_cameraMovement;

    [HideInInspector]
    public BlessingsMenu BlessingMenu { get; private set; }

    [SerializeField]
    private GameObject m_inventoryPrefab;
    private Transform m_playerModel;
    private UICharacterCamera m_characterCamera;

    public InputHandler input;
    public Skydiving skyDiving;
    [HideInInspector]
    public FootRight footRight;
    [HideInInspector]
    public FootLeft footLeft;
    internal VehicleFollower vehicleFollower;

    public bool isFriendly = true;
}
