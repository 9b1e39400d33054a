/*
 * Tracks health on a 0–100 scale together with the down and dead states. TakeDamage scales
 * incoming damage, gives feedback to the controlling player and subtracts its magnitude from
 * health. Kill works in two stages: a first call downs the player, and a later forced call on a
 * downed player leads to Die. Heal, lifesteal and regeneration apply health locally offline but
 * only request it over the network online. m_iDiedThisFrame lets Kill act at most once per frame.
 */
using System;
using System.Collections;
using Landfall.Network;
using UnityEngine;
using UnityEngine.Events;

public class PlayerDeath : MonoBehaviour
{
    /// <summary>
    /// Missing health scaled by the health stats. Example: health 60, healthAdd 0.5 and
    /// healthMultiplier 1 give 40 × 1.5 × 1 = 60.
    /// </summary>
    internal float MissingHP()
    {
        return (100f - this.health) * (1f + this.player.stats.healthAdd) * this.player.stats.healthMultiplier;
    }

    private void Awake()
    {
        this.InitReferences();
    }

    private void InitReferences()
    {
        // Static, so the value read by the most recently woken instance is shared by all.
        m_IsNetworkMatch = PhotonServerConnector.IsNetworkMatch;
        Player2dSFX player2dSFX = base.GetComponentInChildren<Player2dSFX>();
        if (player2dSFX)
            player2dSFX.hitmarkAction += this.DoDamage;
        this.sitting = base.GetComponent<Sitting>();
        this.damageEffects = base.GetComponent<DamageEffects>();
        this.ragdoll = base.GetComponent<RagdollHandler>();
        this.standing = base.GetComponent<Standing>();
        this.hip = base.GetComponentInChildren<Hip>().transform;
        this.hasControll = base.GetComponent<HasControl>();
        this.holding = base.GetComponent<Holding>();
        this.shake = base.transform.root.GetComponentInChildren<WobbleShake>();
        this.player = base.GetComponent<Player>();
        this.SFX = base.GetComponentInChildren<Player2dSFX>();
        this.eyes = base.GetComponentInChildren<Eyes>(true);
    }

    private void Start()
    {
        this.m_netPlayer = base.GetComponent<Landfall.Network.NetworkPlayer>();
        if (InventoryUI.instance != null)
        {
            Downedtexttag downedTextTag = InventoryUI.instance.GetComponentInChildren<Downedtexttag>();
            if (downedTextTag != null)
            {
                // Stays null when there is no inventory UI or text tag; its users check it before
                // pulsing.
                this.m_downedEffect = downedTextTag.GetComponent<SendImpulse>();
            }
        }
    }

    /// <summary>
    /// Heals a share of the damage dealt. For example, 20 damage at lifeStealAdd 0.1 calls Heal(2).
    /// The other parameters are ignored.
    /// </summary>
    private void DoDamage(Vector3 hitPos, float dmg, float multiplier, Damagable damagable, float healing)
    {
        if (this.player.stats.lifeStealAdd > 0f)
        {
            this.Heal(dmg * this.player.stats.lifeStealAdd);
        }
    }

    public void ShowScreenHealing(float healing)
    {
        if (this.healingPart != null && hasControll && hasControll.hasControl)
        {
            // The cast happens before doubling, so a healing of 2.7 emits 4 particles.
            this.healingPart.Emit((int)healing * 2);
        }
    }

    /// <summary>
    /// At full health this only plays the full-health particles and leaves health unchanged. Below
    /// it, healing is divided by healthMultiplier, so 10 at a multiplier of 2 adds 5. Offline,
    /// AssignNewHealth clamps the result to 100. Online, local health stays unchanged here and only
    /// a request is sent.
    /// </summary>
    public void Heal(float healing)
    {
        if (this.health >= 100f)
        {
            if (this.bodyHealingPartFull != null)
            {
                this.bodyHealingPartFull.Emit((int)healing);
            }
            return;
        }
        if (this.health < 100f)
        {
            this.ShowScreenHealing(healing);
            if (this.bodyHealingPart != null)
            {
                this.bodyHealingPart.Emit((int)healing);
            }
        }
        healing /= this.player.stats.healthMultiplier;
        if (!m_IsNetworkMatch)
        {
            this.AssignNewHealth(this.health + healing);
            return;
        }
        this.SyncNetworkHealth(this.health + healing);
    }

    private void Update()
    {
        if (this.isDown && !this.dead)
        {
            this.downDmgCounter += Time.deltaTime;
            // Offline, a downed player at zero health is killed with force. Because isDown is
            // already set, Kill goes straight to Die.
            if (this.health <= 0f && !m_IsNetworkMatch)
            {
                this.Kill(true);
                if (this.m_netPlayer)
                {
                    this.m_netPlayer.DieLocal();
                }
            }
        }
        if (player && this.player == Player.localPlayer && this.player.stats.regenerationAdd > 0f)
        {
            this.regCounter += Time.deltaTime;
            // The counter resets to 0 rather than subtracting 1, so overshoot is dropped. Frames
            // of 0.6 s and 0.6 s heal once at 1.2 s and then start again from zero.
            if (this.regCounter > 1f)
            {
                this.regCounter = 0f;
                this.Heal(this.player.stats.regenerationAdd);
            }
        }
        if (this.terminalState && this.muscleFunction > 0f)
        {
            // Drains at one unit per second and can end slightly below zero on the last frame.
            this.muscleFunction -= Time.deltaTime * 1f;
        }
    }

    /// <summary>
    /// Subscribers receive the scaled damage, a force wrapper and the owner id (255 when none).
    /// </summary>
    public void AddOnDamageEvent(Action<Vector3, ForceWrapper, byte> a)
    {
        m_OnDamageEvent += a;
    }

    /// <summary>
    /// Each coroutine clears the flag when its own time ends. So MakeImmuneFor(5) followed one
    /// second later by MakeImmuneFor(1) ends immunity at second 2.
    /// </summary>
    public void MakeImmuneFor(float time)
    {
        StartCoroutine(ImmuneCounterCoroutine(time));
    }

    private IEnumerator ImmuneCounterCoroutine(float time)
    {
        m_Immune = true;
        yield return new WaitForSeconds(time);
        m_Immune = false;
    }

    /// <summary>
    /// Guards run first. Dead players ignore all damage, and immune players ignore all damage.
    /// Online, the controlling player ignores everything except down damage and self damage, and
    /// nothing applies before the game has started. Damage is then multiplied by
    /// globalDmgMultiplier and divided by (healthMultiplier + healthAdd). For example, 100 at 1 + 0
    /// becomes 65, which exceeds 60 and also makes the ragdoll fall.
    /// </summary>
    public void TakeDamage(Vector3 damage, Vector3 hitPoint, bool downDamage = false, Rigidbody hitRig = null, bool shouldDamageTimer = false, bool dealSelfDamage = false, ForceWrapper wrapper = null, InternalNetworkOwner netOwner = null, bool giveDMGFeedback = true)
    {
        if (this.dead)
        {
            return;
        }
        if ((this.hasControll.hasControl && m_IsNetworkMatch && !downDamage && !dealSelfDamage) || m_Immune)
        {
            return;
        }
        if (m_IsNetworkMatch && ClientGameHandler.CurrentGameState != GameState.Started)
            return;
        damage *= globalDmgMultiplier;
        damage /= (this.player.stats.healthMultiplier + this.player.stats.healthAdd);

        if (damage.magnitude > 60f)
        {
            this.ragdoll.Fall(0.2f);
        }
        if (hasControll.hasControl)
        {
            if (isDown)
            {
                // A downed, controlled player dealing self damage returns here before any health
                // is lost.
                if (dealSelfDamage)
                {
                    Debug.LogError("Local player should have killed himself now accidently when downed! Did it work?");
                    return;
                }
            }
            if (this.shake)
            {
                this.shake.AddShakeWorld(damage * 0.2f, 0.7f, Vector3.zero, 1f);
            }
            if (downDamage && hasControll && hasControll.hasControl)
            {
                if (m_downedEffect)
                    m_downedEffect.Pulse();
                if (this.hasControll.hasControl)
                {
                    // Down damage shows ten times the screen effect.
                    this.damageEffects.TakeDamage(damage * 10f, true);
                }
            }
            else
            {
                if (this.hasControll.hasControl)
                {
                    if (giveDMGFeedback)
                    {
                        this.damageEffects.TakeDamage(damage, false);
                    }
                }
                if (this.SFX)
                {
                    this.SFX.TakeDamage();
                }
            }
        }
        eyes.Blink();
        TakeDamageAction?.Invoke(damage, hitPoint, downDamage, hitRig);
        if (netOwner != null && netOwner.IsMine() && IsNetownerTakeDamageAction != null)
        {
            IsNetownerTakeDamageAction(damage, hitPoint, downDamage, hitRig);
        }
        GetComponent<MovementHandler>()?.TakeMovementDamage(damage.magnitude);
        if (shouldDamageTimer)
        {
            health -= damage.magnitude;
        }
        else
        {
            health -= damage.magnitude;
        }
        if (this.health <= 0f)
        {
            if (this.SFX)
            {
                this.SFX.PlayHeartBeat();
            }
            if (!PhotonServerConnector.IsNetworkMatch)
            {
                // Offline this only downs a standing player. A player who is already down reaches
                // Die(false), which returns without dying, so the death comes from Update's forced
                // Kill.
                this.Kill(false);
            }
        }
        if (m_OnDamageEvent != null)
        {
            Vector3 hitNormal = Vector3.zero;
            byte sliceID = byte.MaxValue;
            byte materialID = byte.MaxValue;
            // Without a wrapper, subscribers get a zero normal and 255 for both ids.
            if (wrapper == null)
                wrapper = new ForceWrapper(hitNormal, sliceID, materialID);
            byte ownerID = netOwner == null ? byte.MaxValue : netOwner.OwnerID;
            m_OnDamageEvent(damage, wrapper, ownerID);
        }
    }

    public Action DieAction { get; internal set; }

    public Action<Player> DieActionWithPlayer { get; internal set; }

    /// <summary>
    /// Runs at the end of the frame and lets Kill act again.
    /// </summary>
    private IEnumerator DontDieWhenDeadBecauseHealthShit()
    {
        yield return new WaitForEndOfFrame();
        m_iDiedThisFrame = false;
    }

    /// <summary>
    /// When the dead state flips, this assigns CurrentWeapon its own value and reattaches equipped
    /// armor and helmet gear. It then overwrites the health and state flags and resets the ragdoll
    /// values.
    /// </summary>
    public void SetAliveState(bool setDead, bool setDown, float setHealth)
    {
        if (this.dead != setDead)
        {
            this.player.m_weaponHandler.CurrentWeapon = this.player.m_weaponHandler.CurrentWeapon;
            Pickup armor = this.player.m_inventory.GetEquipmentInSlot(Pickup.EquipSlots.ArmorSlot);
            if (armor)
            {
                this.player.m_characterGearHandler.AttachGear(armor.GetComponent<GearPickup>().gear);
            }
            Pickup helmet = this.player.m_inventory.GetEquipmentInSlot(Pickup.EquipSlots.HeadSlot);
            if (helmet)
            {
                this.player.m_characterGearHandler.AttachGear(helmet.GetComponent<GearPickup>().gear);
            }
        }
        this.health = setHealth;
        this.dead = setDead;
        this.isDown = setDown;
        this.ragdoll.notRagdollMultiplier = 1f;
        this.ragdoll.timeToFall = -1f;
    }

    /// <summary>
    /// Does nothing unless forced and not already dead. DieAction subscribers run before the
    /// weapons are destroyed and the gear is removed. The object is given ten seconds on
    /// RemoveAfterSeconds.
    /// </summary>
    private void Die(bool force = false)
    {
        if (this.dead)
        {
            return;
        }
        if (!force)
        {
            return;
        }
        if (this.DieAction != null)
        {
            this.DieAction.Invoke();
        }
        if (DieActionWithPlayer != null)
        {
            DieActionWithPlayer.Invoke(player);
        }
        GameObject weapon = this.player.m_inventory.GetEquipmentPickup(Pickup.EquipSlots.WeaponSlot01);
        if (weapon)
        {
            UnityEngine.Object.Destroy(weapon);
        }
        weapon = this.player.m_inventory.GetEquipmentPickup(Pickup.EquipSlots.WeaponSlot02);
        if (weapon)
        {
            UnityEngine.Object.Destroy(weapon);
        }
        weapon = this.player.m_inventory.GetEquipmentPickup(Pickup.EquipSlots.WeaponSlot03);
        if (weapon)
        {
            UnityEngine.Object.Destroy(weapon);
        }
        this.health = 0f;
        this.player.m_characterGearHandler.RemoveGear(Gear.GearType.ARMOR);
        this.player.m_characterGearHandler.RemoveGear(Gear.GearType.HELMET);
        if (this.player == Player.localPlayer)
        {
            this.damageEffects.TakeDamage(Vector3.up * 50f, true);
            if (this.SFX)
            {
                this.SFX.TakeDamage();
                this.SFX.Die();
            }
            // Relies on InventoryUI.instance existing for the local player.
            InventoryUI.instance.PlayLockoutScreen(UILockedOutScreen.LockedDoorMode.Death, 2f);
        }
        this.dead = true;
        this.ragdoll.notRagdollMultiplier = 0f;
        base.gameObject.FetchComponent<RemoveAfterSeconds>().seconds = 10f;
        this.sitting.GetOut();
    }

    /// <summary>
    /// The frame guard is set before the dead check, so even a call on a dead player blocks further
    /// calls this frame. Example: a first Kill downs the player, a second call in the same frame
    /// returns, and a forced call in a later frame reaches Die.
    /// </summary>
    public void Kill(bool networkForce = false)
    {
        if (m_iDiedThisFrame)
            return;
        m_iDiedThisFrame = true;
        StartCoroutine(DontDieWhenDeadBecauseHealthShit());
        if (player && player.m_holding)
        {
            player.m_holding.isGMode = false;
        }
        if (this.dead)
        {
            return;
        }
        debugDeathEvent.Invoke();
        if (!this.isDown)
        {
            this.GetDowned();
            return;
        }
        if (this.isDown)
        {
            this.Die(networkForce);
        }
    }

    public void GetDowned()
    {
        if (this.player == Player.localPlayer)
        {
            InventoryUI.SetState(false);
            // Online, the weapon is dropped only when a teammate is still alive; offline, it is
            // always dropped.
            if ((this.m_netPlayer && this.m_netPlayer.GetVeryAliveTeamMateCount() > 0) || !PhotonServerConnector.IsNetworkMatch)
            {
                Pickup weapon = this.player.m_inventory.GetEquipmentInSlot(Pickup.EquipSlots.WeaponSlot01);
                if (weapon)
                {
                    this.player.m_inventory.RemoveAllAttatchmentsFromSlot(Pickup.EquipSlots.WeaponSlot01);
                    this.player.m_interactionHandler.Drop(weapon.m_itemIndex, 1, true, Pickup.EquipSlots.WeaponSlot01, false, false);
                }
                this.player.m_weaponHandler.CurrentWeapon = Pickup.EquipSlots.WeaponSlot01;
            }
        }
        this.isDown = true;
        this.ragdoll.Fall(2f);
        if (PhotonServerConnector.IsNetworkMatch && m_netPlayer && m_netPlayer.GetVeryAliveTeamMateCount() > 0 && PhotonServerConnector.IsNetworkMatch)
        {
            // Assigned directly rather than through AssignNewHealth, so the 100 cap does not
            // apply.
            this.health = 300f;
        }
    }

    public void Ressurect()
    {
        this.health = 15f;
        this.isDown = false;
        this.dead = false;
        this.ragdoll.notRagdollMultiplier = 1f;
        this.isBeingHelpedUp = false;
    }

    /// <summary>
    /// Gives hit feedback and movement damage only; health is not changed and globalDmgMultiplier
    /// is not applied. For example, 90 along any non-zero direction exceeds 80 and makes the
    /// ragdoll fall. A zero direction normalizes to a zero vector.
    /// </summary>
    public void DamagePlayer(float dmg, Vector3 dir)
    {
        Vector3 damage = dir.normalized * dmg;
        if (this.hasControll.hasControl || this.hasControll.hasVisualControl)
        {
            this.damageEffects.TakeDamage(damage, false);
            if (this.SFX)
            {
                this.SFX.TakeDamage();
            }
            if (this.isDown && this.m_downedEffect !=null)
            {
                this.m_downedEffect.Pulse();
            }
        }
        if (damage.magnitude > 80f)
        {
            this.ragdoll.Fall(0.5f);
        }
        eyes.Blink();
        TakeDamageAction?.Invoke(damage, Vector3.zero, false, null);
        GetComponent<MovementHandler>()?.TakeMovementDamage(damage.magnitude);
    }
    /// <summary>
    /// Static, so it scales TakeDamage for every PlayerDeath.
    /// </summary>
    public static float globalDmgMultiplier = 0.65f;

    public void AssignNewHealth(float newHealth)
    {
        this.health = newHealth;
        // The lower bound of −1 keeps health ≤ 0 checks reachable. For example, 95 + 10 is stored
        // as 100.
        this.health = Mathf.Clamp(this.health, -1f, 100f);
    }

    public void SyncNetworkHealth(float newHealth)
    {
        // Does nothing when this object has no NetworkPlayer.
        this.m_netPlayer?.RequestNewHealthState(newHealth);
    }

    public float muscleFunction = 1f;

    /// <summary>
    /// Nominally 0–100, but it can reach 300 while downed online.
    /// </summary>
    public float health = 100f;

    private DamageEffects damageEffects;

    private RagdollHandler ragdoll;

    private Transform hip;

    private HasControl hasControll;

    private Holding holding;

    public bool isDown;

    public bool isBeingHelpedUp;

    public float secondsOfDownLeft;

    private float downDmgCounter;

    private WobbleShake shake;

    private Player player;

    private SendImpulse m_downedEffect;
    public UnityEvent debugDeathEvent;

    private Player2dSFX SFX;

    private Landfall.Network.NetworkPlayer m_netPlayer;

    private Eyes eyes;

    /// <summary>
    /// Applies the damage after the delay as down damage with shouldDamageTimer set.
    /// </summary>
    private IEnumerator DelayDamage(Vector3 damage, float delay)
    {
        yield return new WaitForSeconds(delay);
        this.TakeDamage(damage, Vector3.zero, true, null, true, false, null, null, true);
    }
    public TimeHandler.TimeTransition downTimeCurve;
    private Standing standing;
    private static bool m_IsNetworkMatch;
    /// <summary>
    /// Raised by TakeDamage after its guards, and by DamagePlayer.
    /// </summary>
    public Action<Vector3, Vector3, bool, Rigidbody> TakeDamageAction;
    public Action<Vector3, Vector3, bool, Rigidbody> IsNetownerTakeDamageAction;
    private Sitting sitting;

    public bool dead;

    private bool isFrozen;

    public bool terminalState;

    public ParticleSystem healingPart;

    public ParticleSystem bodyHealingPart;

    public ParticleSystem bodyHealingPartFull;

    private float regCounter;
    private System.Action<Vector3, ForceWrapper, byte> m_OnDamageEvent;
    private bool m_Immune;
    private bool m_iDiedThisFrame;
}
