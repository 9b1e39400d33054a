/*
 * Runs a held firearm: it gates each shot on a time counter, spends magazine rounds, spawns and
 * sets up projectiles at one or more muzzle points, and refills the magazine from the owner's
 * inventory after a timed reload. Update advances the fire-rate counters, decays wind-up and
 * first-shot spread, fires the follow-up shots of a burst and, for a gun with its own input
 * handler, fires on input. Shoot and the two Reload coroutines share bullets, reloading,
 * burstsLeft and the counters, and report through UnityEvents and registered actions.
 * LookForAttachments must run after attachments change so shoot positions, muzzle particles and
 * stat multipliers match them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landfall.Network;
using UnityEngine.Events;

public class Gun : TABGWeapon
{
    /// <summary>
    /// Layer mask that Shoot writes into every RaycastTrail, BouncyRayCastTrail and RaycastAllTrail
    /// on a spawned projectile's hits; the shown code uses it nowhere else.
    /// </summary>
    private const int ShootMask = -2015477761;

    /// <summary>
    /// Starts at 3 so that the first forced ChangeFireMode lands on 2. ChangeFireMode checks 2
    /// against hasFullAuto, 1 against hasBurst and 0 against hasSingleFire, and Shoot treats only
    /// the value 1 as burst mode.
    /// </summary>
    [HideInInspector] public int currentFireMode = 3;

    public bool hasSingleFire = true;
    public bool hasBurst = true;
    public bool hasFullAuto = true;
    public bool alwaysAllowHoldToFireGun = false;
    public bool networkSyncProjectile = false;
    private float damageMultiplier = 1;
    public int bulletsInMag = 30;
    private float spreadMultiplier = 1;
    private float fireRateMultiplier = 1;
    private float bulletSpeedMultiplier = 1;
    private float bulletSizeMultiplier = 1;
    public float projectileRecoilMultiplier = 1f;
    public float rateOfFire = .1f;
    public float reloadTime = .5f;

    public UnityEngine.GameObject projectile;
    public UnityEngine.GameObject lastBurstProjectile;
    /// <summary>
    /// Copied from the attachment, and reset to 0 when there is none, then written into every
    /// ProjectileHit this gun spawns.
    /// </summary>
    private float healingMultiplierr;

    /// <summary>
    /// Number of shots one trigger pull fires in burst mode; 0 turns bursts off. burstsLeft counts
    /// the shots of the current burst that have not yet been fired.
    /// </summary>
    public int burst = 0;
    public float rateOfBurst = .05f;
    private int burstsLeft = 0;

    [HideInInspector]public int bullets = 0;
    [HideInInspector]public bool reloading = false;

    private HoldableObject m_holdableObject;
    private NetworkPlayer m_NetworkOwner;

    [HideInInspector]
    public Rigidbody rig;
    private Recoil recoil;
    private bool supressed;
    private AddScreenShake shake;
    /// <summary>
    /// Time since the last shot, scaled by fire-rate and wind-up multipliers in Update; Shoot needs
    /// it to reach rateOfFire unless the shot is a burst follow-up. counter2 is the same clock but
    /// is compared with rateOfBurst to pace follow-up shots.
    /// </summary>
    [HideInInspector]public float counter;
    [HideInInspector]public float counter2;
    /// <summary>
    /// Each entry spawns one projectile per shot. Awake holds a single ShootPosition here, and
    /// LookForAttachments can replace it with several attachment positions.
    /// </summary>
    private Transform[] shootPositions = new Transform[1];
    public AnimationCurve spreadCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public float hipSpreadValue = 2f;
    /// <summary>
    /// Added to the spread whenever the gun is dual-wielded, on top of hip spread if not aiming.
    /// </summary>
    private float dualWeildSpread = 5f;
    public bool ignoreFirstShotMultiplier;
    public float extraSpread = 0;
    public bool useSpreadCurve = false;
    public float windUpPerShot = .15f;
    public float maxWindUp = 1.5f;
    public float minWindUp = 1f;
    public float WindUpRemovedPerSec = .05f;
    /// <summary>
    /// Scales the fire-rate counters. Each shot raises it by windUpPerShot while it is below
    /// maxWindUp, so it can end up at most one step above that cap, and Update eases it back toward
    /// minWindUp.
    /// </summary>
    private float windUpMultiplier = 1;
    public bool hasWindUp = false;
    private ParticleSystem[] muzzlePart = new ParticleSystem[1];
    private ParticleSystem shellParticle;
    /// <summary>
    /// Scales all spread. It starts at 0, each shot adds 0.5 up to 1, and Update decays it toward
    /// 0, so a shot after a pause is tighter: the first two shots from rest get 0 and 0.5.
    /// ignoreFirstShotMultiplier makes Update hold it at 1.
    /// </summary>
    private float firstShotMultiplier;
    public bool OnlyInvokeOutOfBulletEvents = false;
    /// <summary>
    /// Lets the out-of-bullets event fire once per magazine; Shoot clears it on the last round and
    /// both Reload coroutines set it again.
    /// </summary>
    private bool PlayOutOfBulletsEvent = true;
    private GunSFX sfx;
    //events shoot
    public float ShootEventDelayNumber;
    public UnityEvent shootEvent;
    //events out of bullets
    public float OutOfBulletsEventDelayNumber;
    public UnityEvent outOfBulletsEvent;
    //events reload
    public float ReloadEventDelayNumber;
    public UnityEvent reloadEvent;
    //events First shot of a burst
    public UnityEvent FirstShotOfBurstEvent;
    //events Aim Down Sights
    public UnityEvent startADSEvent;
    public UnityEvent stopADSEvent;
    public GameObject m_ammoType;
    /// <summary>
    /// Called with each spawned projectile before Shoot pulls it back and configures its hits.
    /// </summary>
    public System.Action<GameObject> SpawnProjectileAction;
    private Pickup m_ammoPickup;
    public int AmmoItemIndex
    {
        // Gives -1 when the gun has no ammo type, so callers can tell that apart from a real item
        // index.
        get
        {
            if(m_ammoPickup == null)
            {
                return -1;
            }
            return m_ammoPickup.m_itemIndex;
        }
    }
    /// <summary>
    /// Lower-cased prefab name from the loot database, set in Awake and matched by
    /// WeaponNeedsExtraInfo.
    /// </summary>
    private string m_WeaponType;

    [Header("--PARTICLES--")]
    public float shellDelay = 0.1f;

    private GenericInputHandler inputHandler;
    /// <summary>
    /// True when the gun has its own GenericInputHandler; Update then fires it from that input, and
    /// Shoot ignores the reloading flag for it.
    /// </summary>
    private bool standalone = false;

    /// <summary>
    /// Clamps to the base bulletsInMag, not to MagSize, so a stat multiplier that enlarges the
    /// magazine is not counted here.
    /// </summary>
    internal void AddBulletToCurrentMag()
    {
        bullets++;
        bullets = Mathf.Clamp(bullets, 0, bulletsInMag);
        if(player == Player.localPlayer)
        {
            InventoryUI.RepaintInventory();
        }
    }

    /// <summary>
    /// Caches the components the rest of the class relies on. It needs a Pickup on the gun with an
    /// index the loot database knows, and a ShootPosition somewhere among its children.
    /// </summary>
    void Awake()
    {
        ShellParticle shellParticleComponent = GetComponentInChildren<ShellParticle>();
        if (shellParticleComponent)
        {
            shellParticle = shellParticleComponent.GetComponent<ParticleSystem>();
        }
		rig = GetComponent<Rigidbody>();
        sfx = GetComponent<GunSFX>();
        recoil = GetComponent<Recoil>();
        shake = GetComponent<AddScreenShake>();
        shootPositions[0] = GetComponentInChildren<ShootPosition>().transform;
        // The first ParticleSystem among the children serves as the muzzle flash until
        // MoveParticleSystems rebuilds the list.
        muzzlePart[0] = GetComponentInChildren<ParticleSystem>();
        if(m_ammoType)
        {
            m_ammoPickup = m_ammoType.GetComponent<Pickup>();
        }
        Pickup pickup = GetComponent<Pickup>();
        ItemDataEntry entry = LootDatabase.Instance.GetDataEntry(pickup.m_itemIndex);
        m_WeaponType = entry.prefab.name.ToLower();
        m_holdableObject = GetComponent<HoldableObject>();
        inputHandler = GetComponent<GenericInputHandler>();
        if (inputHandler)
        {
            standalone = true;
        }

    }

    void Start()
    {
        // Lets any listener registered on the spawn-weapon action see every new gun before it is
        // used.
        GM_SpawnWeaponAction.instance?.spawnGunAction?.Invoke(gameObject);
        // A gun picked up by a player with an empty magazine starts reloading at once, provided it
        // takes ammo.
        if (m_holdableObject.m_player && bullets == 0 && m_ammoType)
        {
            StartCoroutine(Reload(m_holdableObject.m_player));
        }

        // Starting the counter below rateOfFire adds a delay before the first shot: with
        // rateOfFire 0.1 the counter starts at -0.1 and needs 0.2 of scaled time to reach 0.1.
        if (bullets != 0)
        {
            counter = rateOfFire - 0.2f;
            counter2 = rateOfFire - 0.2f;
        }

        // A gun held by a player this client does not control gets its muzzle particles doubled in
        // size.
        if (m_holdableObject && m_holdableObject.m_player && !m_holdableObject.m_player.m_hasControl.hasControl && muzzlePart != null && muzzlePart[0])
        {
            muzzlePart[0].transform.localScale *= 2f;
        }
    }

    AttachmentShootPosition[] attachmentShootPosition;

    /// <summary>
    /// Rebuilds shoot positions, muzzle particles and stat multipliers from whatever attachments
    /// are now children of the gun, so it must run again after any attachment is added or removed.
    /// </summary>
    public void LookForAttachments()
    {
        attachmentShootPosition = new AttachmentShootPosition[1];
        attachmentShootPosition[0] = GetComponentInChildren<AttachmentShootPosition>();
        if (attachmentShootPosition[0] != null)
        {
            // Collects every AttachmentShootPosition under the same WeaponAttatchment as the first
            // one found. MoveParticleSystems runs before shootPositions is replaced because it
            // looks for particles near the old first muzzle.
            attachmentShootPosition = attachmentShootPosition[0].GetComponentInParent<WeaponAttatchment>().GetComponentsInChildren<AttachmentShootPosition>();
            MoveParticleSystems();
            Transform[] newShootPositions = new Transform[attachmentShootPosition.Length];

            for (int i = 0; i < attachmentShootPosition.Length; i++)
            {
                newShootPositions[i] = attachmentShootPosition[i].transform;
            }
            shootPositions = newShootPositions;
        }
        else
        {
            // The true argument lets an inactive ShootPosition be found too, so removing
            // attachments falls back to the gun's own muzzle.
            shootPositions = new Transform[] { GetComponentInChildren<ShootPosition>(true).transform };
        }

        // A ScopeADS among the children switches on the Railing object, even if the railing is
        // inactive.
        if (GetComponentInChildren<ScopeADS>())
        {
            Railing railing = GetComponentInChildren<Railing>(true);
            if (railing)
            {
                railing.gameObject.SetActive(true);
            }
        }

        attachment = GetComponentInChildren<AttachmentStats>();
        // Without an AttachmentStats the gun is bare again: multipliers 1, healing 0.
        if (attachment)
        {
            damageMultiplier = attachment.damageMultiplier;
            bulletSizeMultiplier = attachment.bulletSizeMultiplier;
            spreadMultiplier = attachment.spreadMultiplier;
            fireRateMultiplier = attachment.fireRateMultiplier;
            bulletSpeedMultiplier = attachment.bulletSpeedMultiplier;
            // Attachment recoil is written into the Recoil component's hiddenMultiplier, which is
            // why the else branch resets it along with the others.
            recoil.hiddenMultiplier = attachment.recoilMultiplier;
            healingMultiplierr = attachment.healingMultiplier;
            supressed = attachment.suppressor;
        }
        else
        {
            damageMultiplier = bulletSizeMultiplier = spreadMultiplier = fireRateMultiplier = bulletSpeedMultiplier = recoil.hiddenMultiplier = 1;
            healingMultiplierr = 0;
            supressed = false;
        }
    }

    /// <summary>
    /// Set on the first call so the muzzle particles are split and moved only once per gun.
    /// </summary>
    bool hasMovedParts = false;

    /// <summary>
    /// Finds every particle system within 0.1 units of the current first muzzle and makes one copy
    /// for each attachment shoot position, reusing the original for index 0 and cloning for the
    /// others. The match is made once per position, so two nearby systems and three positions give
    /// six entries. When the first attachment position has removeMuzzle set, every copy is turned
    /// off. Each copy is moved one frame later by MovePartAfterOneFrame.
    /// </summary>
    private void MoveParticleSystems()
    {
        if (hasMovedParts)
        {
            return;
        }
        hasMovedParts = true;

        List<ParticleSystem> newParticles = new List<ParticleSystem>();
        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < attachmentShootPosition.Length; i++)
        {
            foreach (var item in particles)
            {
                if (Vector3.Distance(item.transform.position, shootPositions[0].position) < 0.1f)
                {
                    ParticleSystem system = item;
                    if(i != 0)
                    {
                        system = Instantiate(item, item.transform.position, item.transform.rotation, item.transform.parent);
                    }
                    newParticles.Add(system);
                    if (attachmentShootPosition[0].removeMuzzle)
                    {
                        system.gameObject.SetActive(false);
                    }
                    StartCoroutine(MovePartAfterOneFrame(system.transform, transform.InverseTransformPoint(attachmentShootPosition[i].transform.position)));
                }
            }
        }

        muzzlePart = newParticles.ToArray();
    }

    /// <summary>
    /// The target is kept as a point in the gun's local space and turned back into a world position
    /// after the wait, so the gun moving in that frame still leaves the particle at the attachment
    /// muzzle.
    /// </summary>
    IEnumerator MovePartAfterOneFrame(Transform toMove, Vector3 localPos)
    {
        yield return new WaitForSeconds(0);
        toMove.position = transform.TransformPoint(localPos);
    }

    void Update()
    {   
        // A dual-wielded gun reloads on its own when empty. It also calls ReloadGun when the
        // magazine is full, and Reload then returns at once because bullets already equals
        // MagSize.
        if (isDualWeilding && !reloading)
        {
            if (bullets == MagSize() || bullets <= 0)
            {
                ReloadGun();
            }
        }

        if (m_holdableObject.isHeld && m_holdableObject.m_player)
        {
            // Both counters grow by frame time times the attachment multiplier, wind-up and the
            // player's rate-of-fire stat. The stat is given the missing health: at 70 health it
            // receives 30. With every factor at 1 and rateOfFire 0.1, a shot is allowed every 0.1
            // s; doubling fireRateMultiplier halves that.
            counter += Time.deltaTime * fireRateMultiplier * windUpMultiplier * m_holdableObject.m_player.stats.GetRateOfFire(Mathf.Abs(m_holdableObject.m_player.m_playerDeath.health - 100f));
			counter2 += Time.deltaTime * fireRateMultiplier * windUpMultiplier * m_holdableObject.m_player.stats.GetRateOfFire(Mathf.Abs(m_holdableObject.m_player.m_playerDeath.health - 100f));
            if (hasWindUp && windUpMultiplier > minWindUp)
            {
                windUpMultiplier = Mathf.Lerp(windUpMultiplier, minWindUp, Time.deltaTime * WindUpRemovedPerSec);
            }
        }
        
        // Follow-up shots of a burst come from here, not from input. They pass burstShot so the
        // rateOfFire check is skipped, reuse the last shot's aim state, and have no shooter or
        // network action.
        if(burstsLeft > 0)
        {
            if (counter2 > rateOfBurst)
            {
                Shoot(null, LastShotWasADS, null, true);
            }
        }

        if (ignoreFirstShotMultiplier)
        {
            firstShotMultiplier = 1;
        }
        else
        {
            if (firstShotMultiplier > 0)
            {
                // Decays by a factor of deltaTime times 5 per frame, so the tighter first shot
                // comes back after a short pause.
                firstShotMultiplier = Mathf.Lerp(firstShotMultiplier, 0, Time.deltaTime * 5);
            }
        }

        if (inputHandler)
        {
            if (inputHandler.space)
            {
                Attack();
            }
        }
    }

    /// <summary>
    /// Hip-fire with no shooter, no network callback and no sync direction.
    /// </summary>
    public void Attack()
    {
        Shoot(null, false, null);
    }


    

    /// <summary>
    /// Fires one shot: it checks the rate and ammo, updates burst, wind-up and event state, spends
    /// a round, spawns a projectile at each shoot position, sets up its hits, applies recoil, shake
    /// and sound, and then reports through networkShootAction. directionWrapper, when given,
    /// replaces the position and rotation at every shoot position and carries the sync index for a
    /// remote projectile.
    /// </summary>
    public void Shoot(Transform shooter, bool ADS, System.Action<Landfall.Network.ShootWrapper> networkShootAction = null, bool burstShot = false, Landfall.Network.ShootDirectionWrapper directionWrapper = null, bool forceShoot = false)
    {
        bool isRemotePlayer = false;
        if (m_holdableObject && m_holdableObject.m_player)
        {
            isRemotePlayer = !m_holdableObject.m_player.m_hasControl.hasControl;
        }

        if (counter < rateOfFire && !burstShot)
        {
            return;
        }
        // Reloading and ammo checks apply only to a player this client controls, so a shot
        // reported for a remote player is always shown. forceShoot lets a local shot go ahead with
        // an empty magazine.
        if(!isRemotePlayer)
        {
            if (reloading && !standalone)
            {
                return;
            }
            if (bullets <= 0 && m_ammoType)
            {
                // The empty click plays only on the frame the Fire action reports WasPressed, so
                // holding the trigger does not repeat it.
                if (TABGInput.PlayerActions.Instance.Fire.WasPressed)
                {
                    sfx.PlayEmptySound();
                }
                if (!forceShoot)
                    return;
            }
        }
        

        if (hasWindUp && windUpMultiplier < maxWindUp)
        {
            windUpMultiplier += windUpPerShot;
        }

        // A new pull in burst mode loads the whole burst, and this shot counts as the first. With
        // burst 3 the value goes 3 to 2 here, and the two follow-ups from Update take it to 1 and
        // then 0.
        if (burst > 0 && !burstShot && currentFireMode == 1)
        {
            burstsLeft = burst;
        }
        if (burstsLeft > 0)
        {
            burstsLeft--;
        }

        if (shellParticle)
        {
            shellParticle.Play();
        }


        // bullets is checked before the decrement, so 1 means this shot spends the last round.
        if(bullets == 1 && m_OutOfBulletsAction != null)
        {
            m_OutOfBulletsAction.Invoke();
        }
        // On the last round, while the flag is set, the shoot event is skipped if
        // OnlyInvokeOutOfBulletEvents is on, and the out-of-bullets event fires. Clearing the flag
        // stops it firing again until a reload; a later last round goes to the plain shoot-event
        // branch.
        if (PlayOutOfBulletsEvent && bullets == 1)
        {
            if (!OnlyInvokeOutOfBulletEvents)
            {
                if (0 < ShootEventDelayNumber)
                {
                    StartCoroutine(ShootEventdelay());
                }
                else
                {
                    shootEvent.Invoke();
                }
            }
            if (0 < OutOfBulletsEventDelayNumber)
            {
                StartCoroutine(OutOfBulletsEventdelay());
            }
            else
            {
                outOfBulletsEvent.Invoke();
            }
            PlayOutOfBulletsEvent = false;
        }
        else
        {
            if (0 < ShootEventDelayNumber)
            {
                StartCoroutine(ShootEventdelay());
            }
            else
            {
                shootEvent.Invoke();
            }
        }

        // With burst 3 this is true when burstsLeft is 2, which is the first shot of a burst.
        if (burstsLeft == burst - 1)
        {
            FirstShotOfBurstEvent.Invoke();
        }

        bullets--;

        if(m_OnShootAction != null)
        {
            m_OnShootAction.Invoke();
        }
        if (m_OnBurstStartAction != null && !burstShot && currentFireMode == 1)
        {
            m_OnBurstStartAction.Invoke();
        }

        if (m_holdableObject && m_holdableObject.m_player)
        {
            // Keeps the inventory's record of this slot's ammo in step with bullets;
            // ReturnBulletsInMag later reads that record.
            m_holdableObject.m_player.m_inventory.SetWeaponAmmo(weaponSlot, bullets);
        }

        if(player == Player.localPlayer)
        {
            InventoryUI.RepaintInventory();
        }

        counter = 0;
		counter2 = 0;

        foreach (var item in muzzlePart)
        {
            if (item)
            {
                item.Play();
            }
        }

        // With no HoldableObject the gun counts as owned here; with one but no player it does not.
        // The value goes to every hit's SetOwnership and to the projectile sync watcher.
        bool ownedByMe = false;
        if (m_holdableObject)
        {
            if (m_holdableObject.m_player)
            {
                ownedByMe = m_holdableObject.m_player.m_hasControl.hasControl;
            }
        }
        else
        {
            ownedByMe = true;
        }

        // Keeps only the projectile from the last shoot position; the sync watcher below is taken
        // from that one.
        GameObject spawnedProjectile = null;

        for (int i = 0; i < shootPositions.Length; i++)
        {
            if (projectile)
            {
                Vector3 position = shootPositions[i].position;
                Quaternion rotation = shootPositions[i].rotation;
                if(directionWrapper != null)
                {
                    position = directionWrapper.Position;
                    rotation = directionWrapper.Direction;
                }

                // Any shot that leaves burstsLeft at 0 uses lastBurstProjectile when one is set,
                // and that includes every shot outside burst mode. The recoil multiplier for that
                // projectile is set before the spawn, and AddRecoil after the loop uses it.
                if (burstsLeft == 0 && lastBurstProjectile)
                {
                    recoil.projectileMultiplier = projectileRecoilMultiplier;
                    spawnedProjectile = Instantiate(lastBurstProjectile, position, rotation);
                }
                else
                {
                    recoil.projectileMultiplier = 1;
                    spawnedProjectile = Instantiate(projectile, position, rotation);
                }
                SpawnProjectileAction?.Invoke(spawnedProjectile);
                // Pulls the projectile 0.05 units back along its own forward axis after the spawn
                // callback has run.
                spawnedProjectile.transform.position += spawnedProjectile.transform.forward * -.05f;
                if (m_holdableObject.m_player)
                {
                    m_NetworkOwner = m_holdableObject.m_player.GetComponent<NetworkPlayer>();
                    if(m_NetworkOwner != null)
                    {
                        byte ownerIndex = m_NetworkOwner.Index;
                        NetworkOwner owner = spawnedProjectile.AddComponent<NetworkOwner>();
                        owner.Init(ownerIndex, m_NetworkOwner.transform);
                    }
                }

                CountEvent events = spawnedProjectile.GetComponent<CountEvent>();
                if (events)
                {
                    events.enabled = true;
                }

                TrejectoryCalculator trajecotry = spawnedProjectile.GetComponent<TrejectoryCalculator>();
                if (trajecotry)
                {
                    trajecotry.enabled = true;
                }

                Pickup pickup = spawnedProjectile.GetComponent<Pickup>();
                if (pickup)
                {
                    pickup.shouldNotBeCulled = true;
                }
                ProjectileHit[] hits = spawnedProjectile.GetComponentsInChildren<ProjectileHit>();

                int len = hits.Length;
                for (int x = 0; x < len; x++)
                {
                    if(player)
                    {
                        player.SpawnProjectileAction?.Invoke(hits[x]);
                    }
                    MoveTransform move = hits[x].GetComponent<MoveTransform>();
                    if (move && m_holdableObject.m_player)
                    {
                        // Projectile speed is scaled by both the player's bullet-speed stat and
                        // the attachment multiplier.
                        move.startForce *= m_holdableObject.m_player.stats.bulletSpeedMultiplier * bulletSpeedMultiplier;
                    }
                    // Attachment visuals go on the bullet object named by PublicGameObject:
                    // material, trail colour and an added effect parented to the hit. newEffect
                    // holds only the last effect spawned.
                    if (attachment)
                    {
                        PublicGameObject publicGameObject = hits[x].GetComponent<PublicGameObject>();
                        GameObject newBullet = null;
                        if (publicGameObject)
                        {
                            newBullet = publicGameObject.publicGameObject;
                        }

                        if (newBullet)
                        {
                            if (attachment.bulletMaterial)
                            {
                                MeshRenderer bulletModel = newBullet.GetComponentInChildren<MeshRenderer>();
                                if (bulletModel)
                                {
                                    bulletModel.sharedMaterial = attachment.bulletMaterial;
                                }
                            }
                            if (attachment.setColor)
                            {
                                BulletTrail trail = newBullet.GetComponentInChildren<BulletTrail>();
                                if (trail)
                                {
                                    trail.SetColor(attachment.trailGradient);
                                }
                            }
                        }

                        if (attachment.addedEffect)
                        {
                            newEffect = Instantiate(attachment.addedEffect, hits[x].transform.position, hits[x].transform.rotation);
                            newEffect.transform.parent = hits[x].transform;
                        }
                    }

                    // Damage is multiplied in place on the fresh instance, so each shot scales the
                    // prefab's value once.
                    hits[x].damage *= damageMultiplier;
                    hits[x].healingMultiplier = healingMultiplierr;
                    hits[x].gunThatShotMe = transform;
					hits[x].SetOwnership(ownedByMe);

                    // Hits ignore the root of the seat the shooter sits in.
                    if (player && player.m_sitting.isSeated)
                    {
                        hits[x].AddIgnoredRoot(player.m_sitting.currentSeat.transform.root);
                    }

                    RaycastTrail rt = hits[x].GetComponent<RaycastTrail>();
                    if (rt)
                    {
                        rt.mask = ShootMask;
                    }

                    BouncyRayCastTrail br = hits[x].GetComponent<BouncyRayCastTrail>();
                    if (br)
                    {
                        br.mask = ShootMask;
                    }
                    RaycastAllTrail ra = hits[x].GetComponent<RaycastAllTrail>();
                    if (ra)
                    {
                        ra.mask = ShootMask;
                    }

                    SpawnerHolder holder = hits[x].GetComponent<SpawnerHolder>();
                    if(holder && shooter)
                    {
                        holder.spawner = shooter;
                    }
                }

                // Stored so Update can fire the rest of a burst with the same aim state; it is set
                // only when the gun has a projectile.
                LastShotWasADS = ADS;

                RandomizeRotation[] randomizer = spawnedProjectile.GetComponentsInChildren<RandomizeRotation>();

                // Example: hip-firing with hipSpreadValue 2, extraSpread 0, no dual wield, a
                // spreadAdd of 0, every multiplier 1 and firstShotMultiplier 0.5 adds 1 to each
                // RandomizeRotation's spread. Aiming drops the hip value, and useSpreadCurve
                // rescales the total by the curve at a random point. No spread is added when no
                // player holds the gun.
                float spread = 0;
                if (!ADS)
                {
                    spread = hipSpreadValue;
                }
                if (isDualWeilding)
                {
                    spread += dualWeildSpread;
                }
                for (int x = 0; x < randomizer.Length; x++)
                {
                    float sp = extraSpread + spread;
                    if (useSpreadCurve)
                    {
                        sp = spreadCurve.Evaluate(Random.value) * sp;
                    }
                    if (m_holdableObject.m_player)
                        randomizer[x].spread += (sp + m_holdableObject.m_player.stats.spreadAdd) * m_holdableObject.m_player.stats.spreadMultiplier * firstShotMultiplier * spreadMultiplier;
                }
            }
        }

        if (recoil)
        {
            recoil.AddRecoil(ADS);
        }

        if (shake)
        {
            if (ADS)
            {
                shake.DoShake(.5f);
            }
            else
            {
                shake.DoShake(1);
            }
        }

        if (sfx)
        {
            if (!supressed)
            {
                sfx.PlayShootSound(shootPositions[0].position);
            }
            else
            {
                sfx.PlaySupressedSound(shootPositions[0].position);
            }
        }

        ProjectileSyncWatcher projectileWatcher = null;


        if(networkSyncProjectile)
        {
            // Int Random.Range excludes its upper bound, so local sync ids are always negative.
            var random = Random.Range(int.MinValue, 0);
            projectileWatcher = spawnedProjectile.GetComponent<ProjectileSyncWatcher>();
            if (projectileWatcher != null)
            {
                if (directionWrapper != null)
                {
                    // int.MaxValue in SyncIndex means no sync index was sent, so the watcher is
                    // left as it is.
                    if (directionWrapper.SyncIndex != int.MaxValue)
                    {
                        projectileWatcher.Init(directionWrapper.SyncIndex, ownedByMe);
                    }
                }
                else
                {
                    if (ownedByMe)
                    {
                        projectileWatcher.LocalInit(random);
                    }
                    else
                    {
                        Debug.LogError("Wants to remote Sync projectile but no directioWrapper?");
                    }
                }
            }
        }
        ShootWrapper wrapper = null;
        // The full form carries the first muzzle's position and rotation along with the watcher;
        // the other form sends WeaponType.A and the watcher.
        if (WeaponNeedsExtraInfo())
        {
            wrapper = new ShootWrapper(shootPositions[0].position, shootPositions[0].rotation, projectileWatcher);
        }
        else
        {
            wrapper = new ShootWrapper(true, WeaponType.A, projectileWatcher);
        }
        networkShootAction?.Invoke(wrapper);

        // Raised after the shot, so the next shot's spread uses the larger value.
        firstShotMultiplier = Mathf.Clamp(firstShotMultiplier + 0.5f, 0, 1);

    }

    /// <summary>
    /// True for networked-sync projectiles and for weapons whose lower-cased prefab name is exactly
    /// "rocket launcher" or "mgl".
    /// </summary>
    private bool WeaponNeedsExtraInfo()
    {
        if(networkSyncProjectile)
        {
            return true;
        }
        switch (m_WeaponType)
        {
            case "rocket launcher":
                return true;
            case "mgl":
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Starts a reload that takes a given ammo count, not the inventory's count, and always returns
    /// 0.
    /// </summary>
    public int ReloadGun(int ammo)
    {
        if (!m_ammoType)
            return 0;
        StartCoroutine(Reload(player, ammo));

        return 0;
    }

    /// <summary>
    /// Starts a reload and returns inventory ammo minus the rounds the magazine lacks, counted
    /// before any ammo leaves the inventory, because the coroutine removes it only after its wait.
    /// With 50 rounds held, MagSize 30 and 10 loaded it returns 30; with 5 held it returns -15.
    /// </summary>
    public int ReloadGun()
    {
        if (!m_ammoType)
            return 0;
        StartCoroutine(Reload(player));
        return player.m_inventory.HowManyExistsInInventoryOfType(m_ammoPickup.m_itemIndex) - (MagSize() - bullets);
    }

    /// <summary>
    /// Reloads from the inventory. Ammo being dragged in the inventory UI is left out of the count.
    /// The coroutine stops at once when there is no ammo, a reload is already running or the
    /// magazine is full. Otherwise it plays sounds and events, cancels any remaining burst, waits
    /// half of reloadTime divided by the player's reload speed, and then moves the ammo into the
    /// magazine.
    /// </summary>
    public IEnumerator Reload(Player player)
    {
        int ammo = player.m_inventory.HowManyExistsInInventoryOfType(m_ammoPickup.m_itemIndex);

        if (InventoryUI.IsDragging)
        {
            if (InventoryUI.IsDraggingObject() == m_ammoPickup.m_itemIndex)
            {
                ammo -= InventoryUI.DraggingAmount;
            }
        }

        if (ammo <= 0)
            yield break;

        if (reloading)
            yield break;

        if (bullets == MagSize() && MagSize() != 0)
            yield break;
        InventoryUI.StartUsingItem(m_ammoPickup.m_itemIndex);
        if (m_OnReloadAction != null)
            m_OnReloadAction.Invoke();
        int bulletsToReload = MagSize() - bullets;
        if (sfx)
        {
            sfx.PlayReloadSound();
        }

        if (burstsLeft > 0)
        {
            burstsLeft = 0;
        }

        if (0 < ReloadEventDelayNumber)
        {
            StartCoroutine(ReloadEventdelay());
        }
        else
        {
            reloadEvent.Invoke();
        }
        PlayOutOfBulletsEvent = true;

        // Takes no more than the magazine lacks: 50 held with 20 missing takes 20, and 5 held
        // takes 5.
        if (ammo > bulletsToReload)
        {
            ammo = Mathf.FloorToInt(bulletsToReload);
        }
        // Set before the first yield, and StartCoroutine runs the body up to that point at once,
        // so a second reload started in the same frame already sees it and stops.
        reloading = true;
        float reloadMultiplier = 1;
        if (m_holdableObject.m_player)
        {
            reloadMultiplier = m_holdableObject.m_player.stats.reloadSpeedMultiplier;
        }

        // With reloadTime 0.5 and a speed multiplier of 1 the wait is 0.25 s; a multiplier of 2
        // makes it 0.125 s.
        yield return new WaitForSeconds((reloadTime * .5f) / reloadMultiplier);
        // Adds what RemoveItem reports, which may differ from the amount asked for.
        int reload = player.m_inventory.RemoveItem(m_ammoPickup.m_itemIndex, ammo);

        if (reload > 0)
        {
            bullets += reload;
            player.m_inventory.SetWeaponAmmo(weaponSlot, Mathf.FloorToInt(bullets));
        }
        reloading = false;
        InventoryUI.RepaintInventory();
        if(m_DoneReloadIngAction != null)
        {
            m_DoneReloadIngAction.Invoke();
        }
        if (m_holdableObject.m_player)
        {
            m_holdableObject.m_player.m_player2dSFX.PlayReloadDone(transform.position);
        }
        InventoryUI.StopUsingItem();
    }

    /// <summary>
    /// Magazine size after the player's stat, rounded down: 30 with a 1.5 multiplier gives 45, and
    /// with 1.25 it gives 37. Without a player it is bulletsInMag.
    /// </summary>
    int MagSize()
    {
        float magSize = 1;
        if (m_holdableObject.m_player)
            magSize = m_holdableObject.m_player.stats.magSizeMultiplier;

        return Mathf.FloorToInt(bulletsInMag * magSize);
    }

    /// <summary>
    /// Reload variant for a caller-supplied ammo count: that count is not checked against the
    /// inventory, the dragged-item count is ignored, any remaining burst is kept, and bullets grows
    /// by the computed amount whatever RemoveItem does. The timing and events match the other
    /// overload.
    /// </summary>
    public IEnumerator Reload(Player player, int ammo)
    {
		if (ammo <= 0)
            yield break;

        if (reloading)
            yield break;
        
        if (bullets == MagSize() && MagSize() != 0)
            yield break;

        int bulletsToReload = MagSize() - bullets;
        if (bulletsToReload > ammo)
        {
            bulletsToReload = ammo;
        }
        
        if (sfx)
        {
            sfx.PlayReloadSound();
        }

        if (0 < ReloadEventDelayNumber)
        {
            StartCoroutine(ReloadEventdelay());
        }
        else
        {
            reloadEvent.Invoke();
        }
        PlayOutOfBulletsEvent = true;
        if (m_OnReloadAction != null)
            m_OnReloadAction.Invoke();
        reloading = true;
        float reloadMultiplier = 1;
        if (m_holdableObject.m_player)
        {
            reloadMultiplier = m_holdableObject.m_player.stats.reloadSpeedMultiplier;
        }

        yield return new WaitForSeconds((reloadTime * .5f) / reloadMultiplier);

        player.m_inventory.RemoveItem(m_ammoPickup.m_itemIndex, bulletsToReload);
        bullets += bulletsToReload;
        reloading = false;
        player.m_inventory.SetWeaponAmmo(weaponSlot, bullets);
        InventoryUI.RepaintInventory();
        if (m_DoneReloadIngAction != null)
            m_DoneReloadIngAction.Invoke();

        if (m_holdableObject.m_player)
        {
            m_holdableObject.m_player.m_player2dSFX.PlayReloadDone(transform.position);
        }
    }

    /// <summary>
    /// Puts the inventory's recorded ammo for the slot back into the inventory as loose ammo, then
    /// zeroes both that record and bullets.
    /// </summary>
    public void ReturnBulletsInMag(Pickup.EquipSlots equipSlot, Inventory invetory)
    {
        if (!m_ammoType)
            return;
        invetory.AddItem(m_ammoType.GetComponent<Pickup>().m_itemIndex, invetory.GetWeaponAmmo(equipSlot));
        invetory.SetWeaponAmmo(equipSlot, 0);
        bullets = 0;
    }

    /// <summary>
    /// Steps the mode down from full auto (2) to burst (1) to single (0) and then wraps to 2,
    /// skipping modes the gun lacks. The recursive call with changeByForce false checks the wrapped
    /// value again without another step or kick. Example: with no full auto and no single fire, a
    /// gun in burst goes 1 to 0, wraps to 2, then steps down to 1. With no mode at all it logs and
    /// returns -1.
    /// </summary>
    public int ChangeFireMode(bool changeByForce = true)
    {
        if (!hasSingleFire && !hasBurst && !hasFullAuto)
        {
            Debug.LogError("WHAT UP FAM. YOU THOUGH YOU WOULD GIVE YOUR GUN NO FIRE MODES. THINK AGAIN");
            return -1;
        }

        // Gives the gun a small upward kick on every mode change, not again on the re-check.
        if(changeByForce)
        {
            rig.AddForce(Vector3.up * 2, ForceMode.VelocityChange);
            currentFireMode--;
        }

        if(currentFireMode == 2 && !hasFullAuto)
        {
            currentFireMode--;
        }
        if(currentFireMode == 1 && !hasBurst)
        {
            currentFireMode--;
        }
        if(currentFireMode == 0 && !hasSingleFire)
        {
            currentFireMode = 2;
            ChangeFireMode(false);
        }
        if (currentFireMode < 0)
        {
            currentFireMode = 2;
            ChangeFireMode(false);
        }
        

        return currentFireMode;
    }

    /// <summary>
    /// The three delay coroutines fire their UnityEvent after the set delay; the callers use them
    /// only when the delay is above 0.
    /// </summary>
    IEnumerator ShootEventdelay()
    {
        yield return new WaitForSeconds(ShootEventDelayNumber);
        shootEvent.Invoke();
    }

    IEnumerator OutOfBulletsEventdelay()
    {
        yield return new WaitForSeconds(OutOfBulletsEventDelayNumber);
        outOfBulletsEvent.Invoke();
    }

    IEnumerator ReloadEventdelay()
    {
        yield return new WaitForSeconds(ReloadEventDelayNumber);
        reloadEvent.Invoke();
    }

    GameObject newEffect;

    /// <summary>
    /// Multicast hooks combined with += by the Add methods below, so adding the same action twice
    /// runs it twice. OnDestroy clears them all.
    /// </summary>
    private System.Action m_OnReloadAction;
    private System.Action m_OnShootAction;
    private System.Action m_OnBurstStartAction;
    private System.Action m_DoneReloadIngAction;
    private System.Action m_OutOfBulletsAction;

    public void AddReloadAction(System.Action action)
    {
        m_OnReloadAction += action;
    }

    public void AddShootAction(System.Action action)
    {
        m_OnShootAction += action;
    }

    public void AddBurstStartAction(System.Action action)
    {
        m_OnBurstStartAction += action;
    }

    public void AddOutOfBulletsAction(System.Action action)
    {
        m_OutOfBulletsAction += action;
    }

    public void AddDoneReloadingAction(System.Action action)
    {
        m_DoneReloadIngAction += action;
    }

    private void OnDestroy()
    {
        m_DoneReloadIngAction = null;
        m_OutOfBulletsAction = null;
        m_OnShootAction = null;
        m_OnBurstStartAction = null;
        m_OnReloadAction = null;
    }

    /// <summary>
    /// Null until LookForAttachments finds an AttachmentStats; Shoot skips the attachment visuals
    /// while it is null.
    /// </summary>
    AttachmentStats attachment;
    bool LastShotWasADS = false;
}
