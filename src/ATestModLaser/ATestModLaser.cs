/*
 * Turns the stock Commando body into a new Risk of Rain 2 survivor, as a BepInEx plugin that uses
 * R2API. It clones the body, swaps in a model from the asset bundle, and registers projectiles,
 * tracer and orb effects, buffs, skills, a skin and a doppelganger master. Awake runs each setup
 * step once in a fixed order, and static prefab and buff-index fields carry each step's results to
 * later steps and to the hooks. During play, a Stun1s hit from a body whose base name token is
 * "Tristana" plants one of two charge buffs and attaches TristanaSourceTargeting and
 * TristanaBombComponent to the target. Later hits add counter stacks, and the charge blasts when
 * the timed marker runs out or when its carrier dies (for the explosive charge, only when this
 * body makes the kill), while a RecalculateStats hook multiplies attack speed by 2.1 under the
 * attack-speed buff.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using R2API.Utils;
using UnityEngine;
using RoR2;
using UnityEngine.Networking;
using R2API;
using BepInEx;
using BepInEx.Configuration;
using EntityStates.AlternateMoves;
using RoR2.Skills;
using KinematicCharacterController;
using EntityStates;
using RoR2.Audio;
using RoR2.Projectile;
using Test_Mod_Laser;

namespace ATestModLaser
{
    /// <summary>
    /// BepInDependency makes BepInEx load R2API before this plugin, and the submodule attribute
    /// asks R2API to load each listed API; every API the setup below calls, such as LoadoutAPI,
    /// LanguageAPI, BuffAPI, PrefabAPI, EffectAPI, SurvivorAPI and OrbAPI, has to appear in that
    /// list.
    /// </summary>
    [BepInDependency(R2API.R2API.PluginGUID)]

    [BepInPlugin(MODUID, "Tristana", "1.1.1")]

    [R2APISubmoduleDependency(nameof(LoadoutAPI), nameof(LanguageAPI), nameof(BuffAPI), nameof(PrefabAPI), nameof(ItemAPI), nameof(EffectAPI), nameof(PrefabAPI), nameof(SurvivorAPI), nameof(SoundAPI), nameof(OrbAPI), nameof(ResourcesAPI), nameof(DifficultyAPI))]

    public class ATestModLaser : BaseUnityPlugin
    {

        /// <summary>
        /// GUID given to BepInPlugin; BepInEx identifies the plugin by it, so changing it makes the
        /// loader treat this as a different plugin.
        /// </summary>
        public const string MODUID = "com.ExampleAuthor.TristanaSurvivor";
        /// <summary>
        /// Body prefab built by CreatePrefab from a clone of CommandoBody. It is static because
        /// RegisterCharacter, SkillSetup, SkinSetup, CreateDoppelganger and the catalog delegates
        /// all read it, so CreatePrefab must run before any of them.
        /// </summary>
        public static GameObject characterPrefab;
        /// <summary>
        /// Display copy of the body's ModelBase, made in RegisterCharacter and handed to the
        /// SurvivorDef as its displayPrefab.
        /// </summary>
        public GameObject characterDisplay;
        /// <summary>
        /// Master cloned from CommandoMonsterMaster in CreateDoppelganger, with its bodyPrefab
        /// pointed at characterPrefab.
        /// </summary>
        public GameObject doppelganger;
        /// <summary>
        /// Projectile cloned from MageFireBoltBasic with the bundle's cannonball ghost and the
        /// EngiGrenadeExplosion impact effect; it reaches ProjectileCatalog through a delegate
        /// added in RegisterCharacter.
        /// </summary>
        public static GameObject smallCannonBullet;
        /// <summary>
        /// Same base projectile as smallCannonBullet, but with the explosive-ball ghost, an ignite
        /// impact effect and a 10-unit blast radius.
        /// </summary>
        public static GameObject explosiveBullet;
        /// <summary>
        /// Projectile cloned from MageLightningboltBasic, given a 20-unit blast with no falloff, a
        /// large upward force and a spin applied on start.
        /// </summary>
        public static GameObject blastBullet;
        /// <summary>
        /// Bundle asset "StickyBomb", prepared in RegisterCharacter as an orb effect; its
        /// components are added to the loaded asset itself, not to a clone.
        /// </summary>
        public static GameObject explosiveChargeBullet;
        /// <summary>
        /// Counterpart of explosiveChargeBullet, built from the bundle asset "TeamStickyBomb".
        /// </summary>
        public static GameObject teamExplosiveChargeBullet;
        public static GameObject bombTicker;
        public float tristBombSize;
        /// <summary>
        /// Copy of the Commando tracer, recoloured green in RegisterCharacter and registered with
        /// EffectAPI.
        /// </summary>
        public static GameObject tracerEffectPrefab;
        public bool bombTickerActive;
        /// <summary>
        /// Index returned by BuffAPI.Add in RegisterBuff; until RegisterBuff runs it holds the
        /// default BuffIndex value. RecalculateStats multiplies attack speed by 2.1 while a body
        /// has this buff.
        /// </summary>
        public static BuffIndex attackSpeedBuff;
        /// <summary>
        /// Marker for the explosive charge, applied for 4 seconds by TakeDamage. When its final
        /// stack runs out, OnBuffFinalStackLost sets off a blast; when this body kills a carrier,
        /// OnCharacterDeath does.
        /// </summary>
        public static BuffIndex tristbombset;
        /// <summary>
        /// Stackable counter read at detonation: each stack adds 1 to the blast radius and half the
        /// source's damage to the blast damage.
        /// </summary>
        public static BuffIndex tristbombstack;
        /// <summary>
        /// Marker for the unstable charge. Unlike tristbombset, hits from any attacker with a
        /// CharacterBody add stacks to it, and a kill by any attacker sets it off.
        /// </summary>
        public static BuffIndex tristteambombset;
        /// <summary>
        /// Counter for the unstable charge: each stack adds 0.5 to the radius and a quarter of the
        /// source's damage.
        /// </summary>
        public static BuffIndex tristteambombstack;
        public uint tristBombSFX;
        /// <summary>
        /// Filled by Configuration from the BepInEx config; static so it can be read without a
        /// reference to the plugin instance.
        /// </summary>
        public static ConfigEntry<bool> tristVoiceConfig;
        /// <summary>
        /// Primary colour of the SurvivorDef; tristTeamBombBuffColor uses the same RGBA values.
        /// </summary>
        private static readonly Color characterColor = new Color32(93, 188, 210, 255);
        /// <summary>
        /// Shared by the attack-speed buff and both explosive-charge buffs.
        /// </summary>
        private static readonly Color tristSpeedBuffColor = new Color(0.36f, 0.54f, 0.24f);
        /// <summary>
        /// Used by the two unstable-charge buffs.
        /// </summary>
        private static readonly Color tristTeamBombBuffColor = new Color32(93, 188, 210, 255);

        /// <summary>
        /// Unity calls this once when the plugin loads, and the order of steps matters.
        /// PopulateAssets must fill Assets before CreatePrefab loads the model and portrait,
        /// CreatePrefab must build characterPrefab before RegisterCharacter and CreateDoppelganger
        /// use it, and SkinSetup reads the CharacterModel that CreatePrefab added. The hooks fire
        /// only during play, after RegisterBuff has filled the buff indices they compare against.
        /// </summary>
        public void Awake()
        {
            Configuration();
            Assets.PopulateAssets();
            CreatePrefab();
            RegisterCharacter();
            CreateDoppelganger();
            RegisterBuff();
            Hook();
            SkinSetup();

        }

        /// <summary>
        /// Strips the Commando's ModelBase, CameraPivot and AimOrigin children from the cloned body
        /// and returns the bundle's "mdlTristana" object, which CreatePrefab parents under a new
        /// ModelBase. Object.Destroy is deferred to the end of the frame, so the old children still
        /// exist while same-named replacements are created. Find returns null for a missing child,
        /// and the .gameObject read then throws.
        /// </summary>
        private static GameObject CreateModel(GameObject main)
        {
            UnityEngine.Object.Destroy(main.transform.Find("ModelBase").gameObject);
            UnityEngine.Object.Destroy(main.transform.Find("CameraPivot").gameObject);
            UnityEngine.Object.Destroy(main.transform.Find("AimOrigin").gameObject);
            // The asset is returned as loaded, with no Instantiate call.
            return Assets.MainAssetBundle.LoadAsset<GameObject>("mdlTristana");
        }

        /// <summary>
        /// Builds characterPrefab. It clones CommandoBody through PrefabAPI, replaces the model
        /// hierarchy with ModelBase holding CameraPivot, AimOrigin and the model, and rewires each
        /// Commando component that pointed at the old hierarchy. It then adds the model-side parts:
        /// CharacterModel, HurtBoxGroup, FootstepHandler, RagdollController and AimAnimator.
        /// Components are fetched with GetComponent, so each one must already exist on the Commando
        /// clone, or the assignment that follows throws.
        /// </summary>
        internal static void CreatePrefab()
        {


            characterPrefab = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody"), "Tristana_Body");
            // With localPlayerAuthority set, the owning client, and not only the server, may drive
            // this NetworkIdentity.
            characterPrefab.GetComponent<NetworkIdentity>().localPlayerAuthority = true;
            GameObject model = CreateModel(characterPrefab);
            GameObject modelBase = new GameObject("ModelBase");
            modelBase.transform.parent = characterPrefab.transform;
            // The offsets are relative: ModelBase sits 0.81 below the root, so AimOrigin at 1.4
            // ends 0.59 above the root and CameraPivot at 1.6 ends 0.79 above it.
            modelBase.transform.localPosition = new Vector3(0f, -0.81f, 0f);
            modelBase.transform.localRotation = Quaternion.identity;
            modelBase.transform.localScale = new Vector3(1f, 1f, 1f);
            GameObject cameraPivot = new GameObject("CameraPivot");
            cameraPivot.transform.parent = modelBase.transform;
            cameraPivot.transform.localPosition = new Vector3(0f, 1.6f, 0f);
            cameraPivot.transform.localRotation = Quaternion.identity;
            cameraPivot.transform.localScale = new Vector3(1f, 1f, 1f);
            GameObject aimOrigin = new GameObject("AimOrigin");
            aimOrigin.transform.parent = modelBase.transform;
            aimOrigin.transform.localPosition = new Vector3(0f, 1.4f, 0f);
            aimOrigin.transform.localRotation = Quaternion.identity;
            aimOrigin.transform.localScale = new Vector3(1f, 1f, 1f);
            Transform modelTransform = model.transform;
            modelTransform.parent = modelBase.transform;
            modelTransform.localPosition = Vector3.zero;
            // Shrinks the bundle model to one hundredth of its authored size inside ModelBase.
            modelTransform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            modelTransform.localRotation = Quaternion.identity;

            // Points the turning logic at ModelBase, so a turn rotates the whole visual hierarchy
            // instead of the root. driveFromRootRotation is off, so turns are computed here and do
            // not come from the animator's root rotation.
            CharacterDirection characterDirection = characterPrefab.GetComponent<CharacterDirection>();
            characterDirection.moveVector = Vector3.zero;
            characterDirection.targetTransform = modelBase.transform;
            characterDirection.overrideAnimatorForwardTransform = null;
            characterDirection.rootMotionAccumulator = null;
            // The animator is the first Animator under the bundle model; AimAnimator below is
            // added to the same model.
            characterDirection.modelAnimator = model.GetComponentInChildren<Animator>();
            characterDirection.driveFromRootRotation = false;
            characterDirection.turnSpeed = 720f;

            CharacterBody characterBody = characterPrefab.GetComponent<CharacterBody>();
            // -1 leaves the index unassigned here; the body enters BodyCatalog through the
            // getAdditionalEntries delegate in RegisterCharacter.
            characterBody.bodyIndex = -1;
            // The hooks in this class recognise this survivor by comparing baseNameToken with the
            // literal "Tristana", so renaming it switches off the charge, burn-explosion and
            // stacking logic. It is not the LanguageAPI token TRISTANA_NAME that the SurvivorDef
            // uses.
            characterBody.baseNameToken = "Tristana";
            characterBody.subtitleNameToken = "TRISTANA_SUBTITLE";
            // Sets ImmuneToExecutes as the body's only flag.
            characterBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            characterBody.rootMotionInMainState = false;
            characterBody.mainRootSpeed = 0f;
            // Each level past the first adds the level stat once. At level 5, max health is 100 +
            // 4 × 24 = 196, and damage below is 13 + 4 × 2.4 = 22.6.
            characterBody.baseMaxHealth = 100f;
            characterBody.levelMaxHealth = 24f;
            characterBody.baseRegen = 1f;
            characterBody.levelRegen = 0.2f;
            characterBody.baseMaxShield = 0f;
            characterBody.levelMaxShield = 0f;
            characterBody.baseMoveSpeed = 7f;
            characterBody.levelMoveSpeed = 0f;
            characterBody.baseAcceleration = 80f;
            characterBody.baseJumpPower = 15f;
            characterBody.levelJumpPower = 0f;
            characterBody.baseDamage = 13f;
            characterBody.levelDamage = 2.4f;
            characterBody.baseAttackSpeed = 1f;
            characterBody.levelAttackSpeed = 0f;
            characterBody.baseCrit = 5f;
            characterBody.levelCrit = 0f;
            characterBody.baseArmor = 0f;
            characterBody.levelArmor = 0f;
            characterBody.baseJumpCount = 1;
            // Sprinting multiplies the base speed of 7: 7 × 1.45 = 10.15.
            characterBody.sprintingSpeedMultiplier = 1.45f;
            characterBody.wasLucky = false;
            characterBody.hideCrosshair = false;
            characterBody.aimOriginTransform = aimOrigin.transform;
            characterBody.hullClassification = HullClassification.Human;
            // Needs Assets.PopulateAssets to have run, which Awake ensures.
            characterBody.portraitIcon = Assets.charPortrait;
            characterBody.isChampion = false;
            characterBody.currentVehicle = null;
            characterBody.skinIndex = 0U;

            CharacterMotor characterMotor = characterPrefab.GetComponent<CharacterMotor>();
            characterMotor.walkSpeedPenaltyCoefficient = 1f;
            // Rewires the motor to the reconfigured CharacterDirection, which now turns ModelBase.
            characterMotor.characterDirection = characterDirection;
            characterMotor.muteWalkMotion = false;
            characterMotor.mass = 100f;
            characterMotor.airControl = 0.25f;
            characterMotor.disableAirControlUntilCollision = false;
            characterMotor.generateParametersOnAwake = true;

            InputBankTest inputBank = characterPrefab.GetComponent<InputBankTest>();
            inputBank.moveVector = Vector3.zero;

            CameraTargetParams cameraTargetParams = characterPrefab.GetComponent<CameraTargetParams>();
            // Reuses the camera parameters of a freshly loaded CommandoBody, so the camera framing
            // matches the Commando's.
            cameraTargetParams.cameraParams = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<CameraTargetParams>().cameraParams;
            cameraTargetParams.cameraPivotTransform = null;
            cameraTargetParams.aimMode = CameraTargetParams.AimType.Standard;
            cameraTargetParams.recoil = Vector2.zero;
            cameraTargetParams.idealLocalCameraPos = Vector3.zero;
            cameraTargetParams.dontRaycastToPivot = false;

            ModelLocator modelLocator = characterPrefab.GetComponent<ModelLocator>();
            // Replaces the references that pointed at the Commando children removed by
            // CreateModel.
            modelLocator.modelTransform = modelTransform;
            modelLocator.modelBaseTransform = modelBase.transform;
            modelLocator.dontReleaseModelOnDeath = false;
            modelLocator.autoUpdateModelTransform = true;
            modelLocator.dontDetatchFromParent = false;
            modelLocator.noCorpse = false;
            modelLocator.normalizeToFloor = false;
            modelLocator.preserveModel = false;
            // The CharacterModel sits on the model, not on the root. Its single renderer entry is
            // the first SkinnedMeshRenderer under the model, and SkinSetup later reads these
            // renderer infos. Reading Renderer.material gives that renderer an instanced material,
            // and that instance becomes the default material.
            CharacterModel characterModel = model.AddComponent<CharacterModel>();
            characterModel.body = characterBody;
            characterModel.baseRendererInfos = new CharacterModel.RendererInfo[]
            {
                new CharacterModel.RendererInfo
                {
                    defaultMaterial = model.GetComponentInChildren<SkinnedMeshRenderer>().material,
                    renderer = model.GetComponentInChildren<SkinnedMeshRenderer>(),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            characterModel.autoPopulateLightInfos = true;
            characterModel.invisibilityCount = 0;
            characterModel.temporaryOverlays = new List<TemporaryOverlay>();

            TeamComponent teamComponent = characterPrefab.GetComponent<TeamComponent>();

            teamComponent.hideAllyCardDisplay = false;
            // The prefab itself carries no team.
            teamComponent.teamIndex = TeamIndex.None;

            HealthComponent healthComponent = characterPrefab.GetComponent<HealthComponent>();
            healthComponent.health = 90f;
            healthComponent.shield = 0f;
            healthComponent.barrier = 0f;
            healthComponent.magnetiCharge = 0f;
            healthComponent.body = null;
            healthComponent.dontShowHealthbar = false;
            healthComponent.globalDeathEventChanceCoefficient = 1f;

            characterPrefab.GetComponent<Interactor>().maxInteractionDistance = 3f;
            characterPrefab.GetComponent<InteractionDriver>().highlightInteractor = true;

            CharacterDeathBehavior characterDeathBehavior = characterPrefab.GetComponent<CharacterDeathBehavior>();



            // GetComponent returns the first EntityStateMachine on the root, so the death state
            // runs on whichever state machine the Commando clone holds first.
            characterDeathBehavior.deathStateMachine = characterPrefab.GetComponent<EntityStateMachine>();
            // GenericCharacterDeath is the stock death state.
            characterDeathBehavior.deathState = new SerializableEntityStateType(typeof(GenericCharacterDeath));

            SfxLocator sfxLocator = characterPrefab.GetComponent<SfxLocator>();
            sfxLocator.deathSound = "Play_ui_player_death";
            sfxLocator.barkSound = "";
            sfxLocator.openSound = "";
            sfxLocator.landingSound = "Play_char_land";
            sfxLocator.fallDamageSound = "Play_char_land_fall_damage";
            sfxLocator.aliveLoopStart = "";
            sfxLocator.aliveLoopStop = "";

            Rigidbody rigidbody = characterPrefab.GetComponent<Rigidbody>();
            rigidbody.mass = 100f;
            rigidbody.drag = 0f;
            rigidbody.angularDrag = 0f;
            // The rigidbody is kinematic and has gravity off, so the body is moved by the
            // kinematic and character motors rather than by physics.
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
            rigidbody.interpolation = RigidbodyInterpolation.None;
            rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            rigidbody.constraints = RigidbodyConstraints.None;

            CapsuleCollider capsuleCollider = characterPrefab.GetComponent<CapsuleCollider>();
            capsuleCollider.isTrigger = false;
            capsuleCollider.material = null;
            capsuleCollider.center = new Vector3(0f, 0f, 0f);
            capsuleCollider.radius = 0.5f;
            capsuleCollider.height = 1.82f;
            // Direction 1 aligns the capsule with the Y axis. A radius of 0.5 and a height of 1.82
            // make it 1 unit wide and 1.82 tall, centred on the root.
            capsuleCollider.direction = 1;

            KinematicCharacterMotor kinematicCharacterMotor = characterPrefab.GetComponent<KinematicCharacterMotor>();
            kinematicCharacterMotor.CharacterController = characterMotor;
            kinematicCharacterMotor.Capsule = capsuleCollider;
            kinematicCharacterMotor.Rigidbody = rigidbody;
            capsuleCollider.radius = 0.5f;
            capsuleCollider.height = 1.82f;
            capsuleCollider.center = new Vector3(0f, 0f, 0f);
            capsuleCollider.material = null;
            kinematicCharacterMotor.DetectDiscreteCollisions = false;
            kinematicCharacterMotor.GroundDetectionExtraDistance = 0f;
            // Steps up to 0.2 units high and slopes up to 55 degrees count as stable ground.
            kinematicCharacterMotor.MaxStepHeight = 0.2f;
            kinematicCharacterMotor.MinRequiredStepDepth = 0.1f;
            kinematicCharacterMotor.MaxStableSlopeAngle = 55f;
            kinematicCharacterMotor.MaxStableDistanceFromLedge = 0.5f;
            kinematicCharacterMotor.PreventSnappingOnLedges = false;
            kinematicCharacterMotor.MaxStableDenivelationAngle = 55f;
            kinematicCharacterMotor.RigidbodyInteractionType = RigidbodyInteractionType.None;
            kinematicCharacterMotor.PreserveAttachedRigidbodyMomentum = true;
            kinematicCharacterMotor.HasPlanarConstraint = false;
            kinematicCharacterMotor.PlanarConstraintAxis = Vector3.up;
            kinematicCharacterMotor.StepHandling = StepHandlingMethod.None;
            kinematicCharacterMotor.LedgeHandling = true;
            kinematicCharacterMotor.InteractiveRigidbodyHandling = true;
            kinematicCharacterMotor.SafeMovement = false;

            HurtBoxGroup hurtBoxGroup = model.AddComponent<HurtBoxGroup>();
            // Makes the first CapsuleCollider under the bundle model the only hurtbox and moves it
            // to the entityPrecise layer. If the model has no CapsuleCollider,
            // GetComponentInChildren returns null and this line throws.
            HurtBox hurtBox = model.GetComponentInChildren<CapsuleCollider>().gameObject.AddComponent<HurtBox>();
            hurtBox.gameObject.layer = LayerIndex.entityPrecise.intVal;
            hurtBox.healthComponent = healthComponent;
            hurtBox.isBullseye = true;
            hurtBox.damageModifier = HurtBox.DamageModifier.Normal;
            hurtBox.hurtBoxGroup = hurtBoxGroup;
            hurtBox.indexInGroup = 0;


            // The one hurtbox is also the main hurtbox and the only bullseye, which is why
            // bullseyeCount is 1 and indexInGroup is 0.
            hurtBoxGroup.hurtBoxes = new HurtBox[]
            {
                hurtBox
            };
            hurtBoxGroup.mainHurtBox = hurtBox;
            hurtBoxGroup.bullseyeCount = 1;

            FootstepHandler footstepHandler = model.AddComponent<FootstepHandler>();
            footstepHandler.baseFootstepString = "Play_player_footstep";
            footstepHandler.sprintFootstepOverrideString = "";
            footstepHandler.enableFootstepDust = true;
            // Footsteps use the stock dust prefab and the stock player footstep event.
            footstepHandler.footstepDustPrefab = Resources.Load<GameObject>("Prefabs/GenericFootstepDust");

            RagdollController ragdollController = model.AddComponent<RagdollController>();
            // No bones and no components are listed for ragdolling.
            ragdollController.bones = null;
            ragdollController.componentsToDisableOnRagdoll = null;

            // Limits aiming to a pitch from -50 to 55 degrees and a yaw within ±44 degrees, fed by
            // the body's input bank and its CharacterDirection.
            AimAnimator aimAnimator = model.AddComponent<AimAnimator>();
            aimAnimator.inputBank = inputBank;
            aimAnimator.directionComponent = characterDirection;
            aimAnimator.pitchRangeMax = 55f;
            aimAnimator.pitchRangeMin = -50f;
            aimAnimator.yawRangeMin = -44f;
            aimAnimator.yawRangeMax = 44f;
            aimAnimator.pitchGiveupRange = 30f;
            aimAnimator.yawGiveupRange = 10f;
            aimAnimator.giveupDuration = 8f;
            // Both are added to the root, so every body spawned from this prefab carries them.
            characterPrefab.AddComponent<TristanaTracker>();
            characterPrefab.AddComponent<TristanaController>();
        }
        /// <summary>
        /// Binds the "Disable Voice Lines" boolean under "General Configuration", with false as the
        /// default.
        /// </summary>
        private void Configuration()
        {
            tristVoiceConfig = Config.Bind("General Configuration", "Disable Voice Lines", false, "Disables Tristana's Voice Lines");
        }
        /// <summary>
        /// Registers what the survivor needs apart from the body and the buffs: the display prefab,
        /// three projectiles, the recoloured tracer, two orb effects, language strings and the
        /// SurvivorDef. It then sets up item displays, skills and the BodyCatalog entry. Each
        /// catalog delegate reads its static field when that catalog is built, so the field must
        /// hold the finished prefab by then.
        /// </summary>
        private void RegisterCharacter()
        {
            // Clones the body's ModelBase, found through the ModelLocator that CreatePrefab filled
            // in, and gives it a NetworkIdentity.
            characterDisplay = PrefabAPI.InstantiateClone(characterPrefab.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "ExampleSurvivorDisplay");
            characterDisplay.AddComponent<NetworkIdentity>();
            smallCannonBullet = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/projectiles/MageFireBoltBasic"), "Cannonball");

            // The ghost is the projectile's visual. It clones a bundle asset and gets a
            // NetworkIdentity and a ProjectileGhostController before it is set as the ghostPrefab.
            var ghost = PrefabAPI.InstantiateClone(Assets.cannonBallAsset, "TwitchArrowModel");
            ghost.AddComponent<NetworkIdentity>();
            ghost.AddComponent<ProjectileGhostController>();

            // A proc coefficient of 1 gives this projectile full weight for on-hit item effects.
            smallCannonBullet.GetComponent<ProjectileController>().procCoefficient = 1f;
            smallCannonBullet.GetComponent<ProjectileDamage>().damage = 1f;
            smallCannonBullet.GetComponent<ProjectileDamage>().damageType = DamageType.Generic;
            smallCannonBullet.GetComponent<ProjectileController>().ghostPrefab = ghost;
            smallCannonBullet.GetComponent<ProjectileImpactExplosion>().impactEffect = Resources.Load<GameObject>("prefabs/effects/impacteffects/EngiGrenadeExplosion");

            // Unity's overloaded bool check skips registration if the clone is missing;
            // registering makes the prefab spawnable over the network.
            if (smallCannonBullet) PrefabAPI.RegisterNetworkPrefab(smallCannonBullet);

            // The delegate runs when ProjectileCatalog collects its entries, and it adds whatever
            // smallCannonBullet holds at that moment.
            ProjectileCatalog.getAdditionalEntries += delegate (List<GameObject> list)
            {
                list.Add(smallCannonBullet);
            };

            explosiveBullet = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/projectiles/MageFireBoltBasic"), "Explosiveball");
            var ghost1 = PrefabAPI.InstantiateClone(Assets.explosiveBallAsset, "TwitchArrowModel");
            ghost1.AddComponent<NetworkIdentity>();
            ghost1.AddComponent<ProjectileGhostController>();
            explosiveBullet.GetComponent<ProjectileController>().procCoefficient = 1f;
            explosiveBullet.GetComponent<ProjectileDamage>().damage = 1f;
            explosiveBullet.GetComponent<ProjectileController>().ghostPrefab = ghost1;
            explosiveBullet.GetComponent<ProjectileImpactExplosion>().impactEffect = Resources.Load<GameObject>("prefabs/effects/impacteffects/IgniteExplosionVFX");
            // 10-unit blast radius for the explosive ball; its other settings come from
            // MageFireBoltBasic.
            explosiveBullet.GetComponent<ProjectileImpactExplosion>().blastRadius = 10f;
            if (explosiveBullet) PrefabAPI.RegisterNetworkPrefab(explosiveBullet);

            ProjectileCatalog.getAdditionalEntries += delegate (List<GameObject> list)
            {
                list.Add(explosiveBullet);
            };

            blastBullet = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/projectiles/MageLightningboltBasic"), "Blastball");
            var ghost2 = PrefabAPI.InstantiateClone(Assets.blastBallAsset, "TwitchArrowModel");
            ghost2.AddComponent<NetworkIdentity>();
            ghost2.AddComponent<ProjectileGhostController>();
            blastBullet.GetComponent<ProjectileController>().procCoefficient = 1f;
            blastBullet.GetComponent<ProjectileDamage>().damage = 1f;
            blastBullet.GetComponent<ProjectileController>().ghostPrefab = ghost2;
            // FalloffModel.None deals full damage across the whole 20-unit radius, and
            // bonusBlastForce adds an upward push of 19000 to the bodies hit.
            blastBullet.GetComponent<ProjectileImpactExplosion>().falloffModel = BlastAttack.FalloffModel.None;
            blastBullet.GetComponent<ProjectileImpactExplosion>().blastRadius = 20;
            blastBullet.GetComponent<ProjectileImpactExplosion>().bonusBlastForce = Vector3.up * 19000;
            // ApplyTorqueOnStart spins the projectile around every axis at launch.
            blastBullet.AddComponent<ApplyTorqueOnStart>().localTorque = new Vector3(100f, 100f, 100f);
            if (blastBullet) PrefabAPI.RegisterNetworkPrefab(blastBullet);

            ProjectileCatalog.getAdditionalEntries += delegate (List<GameObject> list)
            {
                list.Add(blastBullet);
            };

            // A copy of the Commando tracer is recoloured, so the game's own tracer keeps its look.
            tracerEffectPrefab = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/effects/tracers/TracerCommandoDefault"), "TracerTristana", false);

            // Each LineRenderer gets its own Material.Instantiate copy tinted green, so only this
            // tracer copy changes colour; the line's colour runs from green at the start to a pale
            // tint at the end.
            Material material = null;
            foreach (LineRenderer lineRenderer in tracerEffectPrefab.GetComponentsInChildren<LineRenderer>())
            {
                // Skips renderers that Unity reports as destroyed.
                if (lineRenderer)
                {
                    material = Material.Instantiate(lineRenderer.material);
                    material.SetColor("_TintColor", new Color(0.18039216f, 0.78039217f, 0.03137255f));
                    lineRenderer.material = material;
                    lineRenderer.startColor = new Color(0.18039216f, 0.78039217f, 0.03137255f);
                    lineRenderer.endColor = new Color(0.9019608f, 1f, 0.9098039f);
                }
            }
            // Registers the tracer with EffectAPI so EffectManager can spawn it.
            EffectAPI.AddEffect(tracerEffectPrefab);

            // Loads the sticky-bomb model straight from the bundle and adds VFX, effect and orb
            // components to it. A NetworkIdentity is added before it is registered as a network
            // prefab, and it is also registered with EffectAPI, the same way as the tracer.
            explosiveChargeBullet = Assets.MainAssetBundle.LoadAsset<GameObject>("StickyBomb");

            VFXAttributes vfxAttrib = explosiveChargeBullet.AddComponent<VFXAttributes>();
            vfxAttrib.vfxIntensity = VFXAttributes.VFXIntensity.Low;
            vfxAttrib.vfxPriority = VFXAttributes.VFXPriority.Medium;

            EffectComponent effectComponent = explosiveChargeBullet.AddComponent<EffectComponent>();
            RoR2.Orbs.OrbEffect orbEffect = explosiveChargeBullet.AddComponent<RoR2.Orbs.OrbEffect>();
            // The two start velocities share an upward component of 10 and differ only sideways,
            // by ±5 on X and Z. Both end velocities are zero, and the ease-in-out curve maps 0–1
            // onto 0–1.
            orbEffect.startVelocity1 = new Vector3(-5f, 10f, -5f);
            orbEffect.startVelocity2 = new Vector3(5f, 10f, 5f);
            orbEffect.endVelocity1 = new Vector3(0f, 0f, 0f);
            orbEffect.endVelocity2 = new Vector3(0f, 0f, 0f);
            orbEffect.movementCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            explosiveChargeBullet.AddComponent<NetworkIdentity>();


            if (explosiveChargeBullet) PrefabAPI.RegisterNetworkPrefab(explosiveChargeBullet);

            EffectAPI.AddEffect(explosiveChargeBullet);

            OrbAPI.AddOrb(typeof(ExplosiveChargeOrb));

            // Repeats the explosiveChargeBullet setup on the "TeamStickyBomb" asset, paired with
            // TeamExplosiveChargeOrb.
            teamExplosiveChargeBullet = Assets.MainAssetBundle.LoadAsset<GameObject>("TeamStickyBomb");

            VFXAttributes teamVfxAttrib = teamExplosiveChargeBullet.AddComponent<VFXAttributes>();
            teamVfxAttrib.vfxIntensity = VFXAttributes.VFXIntensity.Low;
            teamVfxAttrib.vfxPriority = VFXAttributes.VFXPriority.Medium;

            EffectComponent teamEffectComponent = teamExplosiveChargeBullet.AddComponent<EffectComponent>();
            RoR2.Orbs.OrbEffect teamOrbEffect = teamExplosiveChargeBullet.AddComponent<RoR2.Orbs.OrbEffect>();
            teamOrbEffect.startVelocity1 = new Vector3(-5f, 10f, -5f);
            teamOrbEffect.startVelocity2 = new Vector3(5f, 10f, 5f);
            teamOrbEffect.endVelocity1 = new Vector3(0f, 0f, 0f);
            teamOrbEffect.endVelocity2 = new Vector3(0f, 0f, 0f);
            teamOrbEffect.movementCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            teamExplosiveChargeBullet.AddComponent<NetworkIdentity>();


            if (teamExplosiveChargeBullet) PrefabAPI.RegisterNetworkPrefab(teamExplosiveChargeBullet);

            EffectAPI.AddEffect(teamExplosiveChargeBullet);

            OrbAPI.AddOrb(typeof(TeamExplosiveChargeOrb));

            // The description opens a colour tag in its first line and closes it in the last tip,
            // with a blank line after each line. The text becomes the TRISTANA_DESCRIPTION token.
            string desc = "Risk of Rain 2 featuring Tristana from League of Legends.<color=#CCD3E0>" + Environment.NewLine + Environment.NewLine;
            desc = desc + "< ! > Effective use of her passive will help deal with large crowds of enemies." + Environment.NewLine + Environment.NewLine;
            desc = desc + "< ! > Rocket Jump can give her access to far away locations earlier than other survivors." + Environment.NewLine + Environment.NewLine;
            desc = desc + "< ! > Combine Rocket Jump and Buster Shot for a bit of extra mobility." + Environment.NewLine + Environment.NewLine;
            desc = desc + "< ! > Buster Shot's knockback is based on the targets mass and the direction the shot is flying.</color>" + Environment.NewLine + Environment.NewLine;

            LanguageAPI.Add("TRISTANA_NAME", "Tristana");
            LanguageAPI.Add("TRISTANA_DESCRIPTION", desc);
            // TRISTANA_SUBTITLE matches the subtitleNameToken set on the body in CreatePrefab.
            LanguageAPI.Add("TRISTANA_SUBTITLE", "Yordle Gunner");

            // The SurvivorDef refers to language tokens, needs no unlockable, shows
            // characterDisplay on the select screen and spawns characterPrefab.
            SurvivorDef survivorDef = new SurvivorDef
            {
                name = "TRISTANA_NAME",
                unlockableName = "",
                descriptionToken = "TRISTANA_DESCRIPTION",
                primaryColor = characterColor,
                bodyPrefab = characterPrefab,
                displayPrefab = characterDisplay
            };
            SurvivorAPI.AddSurvivor(survivorDef);

            // Item displays and skills are set up here, once characterPrefab exists; SkillSetup
            // replaces the Commando's skill components.
            ItemDisplays.ItemDisplaySetup();
            SkillSetup();
            // Adds the body to BodyCatalog when the catalog gathers its extra entries.
            BodyCatalog.getAdditionalEntries += delegate (List<GameObject> list)
            {
                list.Add(characterPrefab);
            };


        }

        /// <summary>
        /// Gives the model one default skin. It adds a ModelSkinController and finds the main
        /// SkinnedMeshRenderer through the private mainSkinnedMeshRenderer field. If that field is
        /// unset, it falls back to the first SkinnedMeshRenderer in baseRendererInfos and writes it
        /// back. If neither gives a renderer, mainRenderer stays null and the mesh replacement
        /// below throws when it reads sharedMesh.
        /// </summary>
        private void SkinSetup()
        {
            GameObject modelGameObject = characterPrefab.GetComponentInChildren<ModelLocator>().modelTransform.gameObject;
            CharacterModel characterModel = modelGameObject.GetComponent<CharacterModel>();

            // A fresh skin controller is always added to the model.
            ModelSkinController skinController = modelGameObject.AddComponent<ModelSkinController>();

            // GetFieldValue, from R2API.Utils, reads the private field by reflection.
            SkinnedMeshRenderer mainRenderer = characterModel.GetFieldValue<SkinnedMeshRenderer>("mainSkinnedMeshRenderer");

            if (!mainRenderer)
            {
                var rendererInfos = characterModel.GetFieldValue<CharacterModel.RendererInfo[]>("baseRendererInfos");
                if (rendererInfos != null)
                {
                    foreach (var info in rendererInfos)
                    {
                        // The loop stops at the first entry whose renderer is a
                        // SkinnedMeshRenderer; with the single entry that CreatePrefab adds, that
                        // is the model's first skinned renderer.
                        if (info.renderer is SkinnedMeshRenderer)
                        {
                            mainRenderer = (SkinnedMeshRenderer)info.renderer;
                            break;
                        }
                    }
                    if (mainRenderer != null)
                    {
                        characterModel.SetFieldValue<SkinnedMeshRenderer>("mainSkinnedMeshRenderer", mainRenderer);
                    }
                }
            }

            LanguageAPI.Add("TRISTANA_DEFAULT_SKIN_NAME", "Default");

            // The default skin replaces the main renderer's mesh with its own shared mesh, so
            // applying the skin keeps the current mesh. The icon is generated from four colours.
            LoadoutAPI.SkinDefInfo defaultSkin = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                Icon = LoadoutAPI.CreateSkinIcon(Color.blue, Color.cyan, Color.green, Color.white),
                MeshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        renderer = mainRenderer,
                        mesh = mainRenderer.sharedMesh
                    }
                },
                Name = "TRISTANA_DEFAULT_SKIN_NAME",
                NameToken = "TRISTANA_DEFAULT_SKIN_NAME",
                RendererInfos = characterModel.baseRendererInfos,
                RootObject = modelGameObject,
                UnlockableName = ""
            };

            // RendererInfo is a struct, so CopyTo gives the skin its own array of independent
            // copies; later edits to the skin's renderer infos leave the model's baseRendererInfos
            // untouched.
            var defaultRendererinfos = defaultSkin.RendererInfos;
            CharacterModel.RendererInfo[] dupArray = new CharacterModel.RendererInfo[defaultRendererinfos.Length];
            defaultRendererinfos.CopyTo(dupArray, 0);

            defaultSkin.RendererInfos = dupArray;
            // Empty arrays, so the skin swaps no minion skins and no projectile ghosts.
            defaultSkin.MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0];
            defaultSkin.ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0];
            var billySkinDef = LoadoutAPI.CreateNewSkinDef(defaultSkin);

            // The controller holds a single skin, so index 0, the body's skinIndex, selects it.
            skinController.skins = new SkinDef[]
            {
                billySkinDef
            };
        }

        /// <summary>
        /// Registers five buffs with BuffAPI and stores the returned indices in the static fields
        /// the hooks compare against. Each charge has two buffs: a non-stacking marker, which
        /// decides whether and when the charge blasts, and a stacking counter, whose count sets the
        /// blast's size and damage. The attack-speed buff does not stack, so RecalculateStats only
        /// checks whether it is present.
        /// </summary>
        private void RegisterBuff()
        {
            // Uses a stock icon path; the charge buffs below load their icons from
            // "@ATestModLaser" asset paths.
            BuffDef tristAttackSpeedBuff = new BuffDef
            {
                buffColor = tristSpeedBuffColor,
                canStack = false,
                eliteIndex = EliteIndex.None,
                iconPath = "textures/bufficons/texBuffFullCritIcon",
                isDebuff = false,
                name = "TristanaAttackSpeedBuff"
            };
            attackSpeedBuff = BuffAPI.Add(new CustomBuff(tristAttackSpeedBuff));

            BuffDef tristChargeBuff = new BuffDef
            {
                buffColor = tristSpeedBuffColor,
                canStack = false,
                eliteIndex = EliteIndex.None,
                iconPath = "@ATestModLaser:Assets/ExampleSurvivor/TristanaAssets/TristBuffBomb1.png",
                isDebuff = true,
                name = "Explosive Charge DeBuff",
            };
            tristbombset = BuffAPI.Add(new CustomBuff(tristChargeBuff));

            BuffDef tristChargeCounter = new BuffDef
            {
                buffColor = tristSpeedBuffColor,
                canStack = true,
                eliteIndex = EliteIndex.None,
                iconPath = "@ATestModLaser:Assets/ExampleSurvivor/TristanaAssets/TristBuffBomb2.png",
                isDebuff = true,
                name = "Explosive Charge Counter",
            };
            tristbombstack = BuffAPI.Add(new CustomBuff(tristChargeCounter));

            BuffDef tristTeamBomb = new BuffDef
            {
                buffColor = tristTeamBombBuffColor,
                canStack = false,
                eliteIndex = EliteIndex.None,
                iconPath = "@ATestModLaser:Assets/ExampleSurvivor/TristanaAssets/TristBuffBomb1.png",
                isDebuff = true,
                name = "Unstable Charge DeBuff",
            };
            tristteambombset = BuffAPI.Add(new CustomBuff(tristTeamBomb));

            BuffDef tristteambombcounter = new BuffDef
            {
                buffColor = tristTeamBombBuffColor,
                canStack = true,
                eliteIndex = EliteIndex.None,
                iconPath = "@ATestModLaser:Assets/ExampleSurvivor/TristanaAssets/TristBuffBomb2.png",
                isDebuff = true,
                name = "Unstable Charge Counter",
            };
            tristteambombstack = BuffAPI.Add(new CustomBuff(tristteambombcounter));
        }

        /// <summary>
        /// Installs MonoMod On hooks. Each handler receives the original method as orig and calls
        /// it itself, so leaving out an orig call skips the game's own logic for that method.
        /// </summary>
        private void Hook()
        {
            On.RoR2.GlobalEventManager.OnCharacterDeath += this.GlobalEventManager_OnCharacterDeath;
            On.RoR2.CharacterBody.RecalculateStats += this.CharacterBody_RecalculateStats;
            On.RoR2.HealthComponent.TakeDamage += this.HealthComponent_TakeDamage;
            On.RoR2.CharacterBody.OnBuffFinalStackLost += this.CharacterBody_OnBuffFinalStackLost;
            On.RoR2.CharacterBody.FixedUpdate += this.CharacterBody_FixedUpdate;
        }

        /// <summary>
        /// Adds up to three blasts when a character dies, all spawned before the original
        /// OnCharacterDeath runs. A killer whose base name token is "Tristana" sets off a burn
        /// explosion on burning or ignited victims, plus the explosive charge if the victim holds
        /// tristbombset. An unstable charge goes off whoever the killer is. The early returns skip
        /// the blasts and the original handler alike.
        /// </summary>
        private void GlobalEventManager_OnCharacterDeath(On.RoR2.GlobalEventManager.orig_OnCharacterDeath orig, GlobalEventManager self, DamageReport report)
        {
            if (self == null) { return; }
            if (report == null) { return; }
            if (report.attackerBody == null) { return; }
            // Only kills credited to a body whose base name token is "Tristana" get the on-fire
            // explosion and the explosive-charge detonation; the unstable charge, which any
            // attacker stacks, goes off whoever kills its carrier.
            if (report.attackerBody.baseNameToken == "Tristana")
            {

                // The burn explosion fires if the victim is burning or if the killing hit carried
                // IgniteOnHit. Its damage comes from Util.OnKillProcDamage, given the killer's
                // damage and 1 as the second argument.
                if (report.victimBody.HasBuff(BuffIndex.OnFire) || report.damageInfo.damageType.HasFlag(DamageType.IgniteOnHit))
                {
                    Vector3 explodePosition = report.victimBody.corePosition;
                    float explosionBaseRadius = 1f;
                    float damageFinal = Util.OnKillProcDamage(report.attackerBody.damage, explosionBaseRadius);

                    // A DelayBlast on the stock explode-on-death prefab carries the blast: a
                    // 24-unit radius, sweet-spot falloff, a timer of 0.2 and the killer as
                    // attacker. Its TeamFilter takes the killer's team, and NetworkServer.Spawn
                    // spawns it on the clients.
                    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(self.explodeOnDeathPrefab, explodePosition, Quaternion.identity);
                    DelayBlast component = gameObject.GetComponent<DelayBlast>();
                    component.position = explodePosition;
                    component.baseDamage = damageFinal;
                    component.baseForce = 100f;
                    component.bonusForce = Vector3.up * 100f;
                    component.radius = 24f;
                    component.attacker = report.damageInfo.attacker;
                    component.inflictor = null;
                    // Crit is rolled against the killer's crit chance, with its master passed for
                    // luck.
                    component.crit = Util.CheckRoll(report.attackerBody.crit, report.attackerMaster);
                    component.maxTimer = 0.2f;
                    component.damageColorIndex = DamageColorIndex.Item;
                    component.falloffModel = BlastAttack.FalloffModel.SweetSpot;
                    gameObject.GetComponent<TeamFilter>().teamIndex = report.attackerTeamIndex;
                    NetworkServer.Spawn(gameObject);
                }

                // Reached only for a kill by this body. With n stacks, the radius is 12 + n and
                // the damage is the killer's damage × (2 + 0.5n). For a killer with 20 damage and
                // 4 stacks, that gives a radius of 16 and 20 × 2 + 20 × 2 = 80 damage.
                if (report.victimBody.HasBuff(tristbombset))
                {
                    // The victim's bomb component goes with this detonation, so its loop stops and
                    // it cannot set the same charge off again.
                    if (report.victimBody.gameObject.GetComponent<TristanaBombComponent>())
                    {
                        UnityEngine.Object.Destroy(report.victimBody.gameObject.GetComponent<TristanaBombComponent>());
                    }

                    // The explosion sound is posted on the victim's object.
                    AkSoundEngine.PostEvent("StickyBomb_Explode", report.victimBody.gameObject);
                    float numberOfStacks = report.victimBody.GetBuffCount(tristbombstack);
                    Vector3 explodePosition = report.victimBody.corePosition;
                    float baseDamage = 2f;
                    float addedDamage = 0.5f;
                    float explosionBaseRadius = 12 + 1f * numberOfStacks;
                    // These read the killer's CharacterBody from damageInfo.attacker, not the
                    // source stored when the charge was planted.
                    float baseTristDamage = report.damageInfo.attacker.GetComponent<CharacterBody>().damage * baseDamage;
                    float tristBuffDamage = report.damageInfo.attacker.GetComponent<CharacterBody>().damage * (numberOfStacks * addedDamage);

                    // The quick omni explosion effect is scaled to the blast radius.
                    EffectManager.SpawnEffect(Resources.Load<GameObject>("Prefabs/Effects/OmniEffect/OmniExplosionVFXQuick"), new EffectData
                    {
                        origin = explodePosition,
                        scale = explosionBaseRadius,
                        rotation = Quaternion.identity
                    }, true);

                    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(self.explodeOnDeathPrefab, explodePosition, Quaternion.identity);
                    DelayBlast component = gameObject.GetComponent<DelayBlast>();
                    component.position = explodePosition;
                    component.baseDamage = baseTristDamage + tristBuffDamage;
                    component.baseForce = 100f;
                    component.bonusForce = Vector3.up * 100f;
                    component.radius = explosionBaseRadius;
                    component.attacker = report.damageInfo.attacker;
                    component.inflictor = null;
                    component.crit = Util.CheckRoll(report.attackerBody.crit, report.attackerMaster);
                    // A timer of 0, against the burn explosion's 0.2, and linear falloff instead
                    // of sweet spot.
                    component.maxTimer = 0;
                    component.damageColorIndex = DamageColorIndex.Item;
                    component.falloffModel = BlastAttack.FalloffModel.Linear;
                    // Charge blasts take the killer's team, like the burn explosion.
                    gameObject.GetComponent<TeamFilter>().teamIndex = report.attackerTeamIndex;
                    NetworkServer.Spawn(gameObject);
                }
            }

            // Checked on every death, whoever the killer is. With n stacks the radius is 12 + 0.5n
            // and the damage is the killer's damage × (1 + 0.25n): 4 stacks and 20 damage give a
            // radius of 14 and 20 + 20 = 40 damage. Damage, crit and team all come from the
            // killer.
            if (report.victimBody.HasBuff(tristteambombset))
            {
                // As with the explosive charge, the bomb component is removed along with the
                // detonation.
                if (report.victimBody.gameObject.GetComponent<TristanaBombComponent>())
                {
                    UnityEngine.Object.Destroy(report.victimBody.gameObject.GetComponent<TristanaBombComponent>());
                }
                AkSoundEngine.PostEvent("StickyBomb_Explode", report.victimBody.gameObject);
                float numberOfStacks = report.victimBody.GetBuffCount(tristteambombstack);
                Vector3 explodePosition = report.victimBody.corePosition;
                float baseDamage = 1f;
                float addedDamage = 0.25f;
                float explosionBaseRadius = 12 + 0.5f * numberOfStacks;
                float baseTristDamage = report.damageInfo.attacker.GetComponent<CharacterBody>().damage * baseDamage;
                float tristBuffDamage = report.damageInfo.attacker.GetComponent<CharacterBody>().damage * (numberOfStacks * addedDamage);

                EffectManager.SpawnEffect(Resources.Load<GameObject>("Prefabs/Effects/OmniEffect/OmniExplosionVFXQuick"), new EffectData
                {
                    origin = explodePosition,
                    scale = explosionBaseRadius,
                    rotation = Quaternion.identity
                }, true);
                GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(self.explodeOnDeathPrefab, explodePosition, Quaternion.identity);
                DelayBlast component3 = gameObject2.GetComponent<DelayBlast>();
                component3.position = explodePosition;
                component3.baseDamage = baseTristDamage + tristBuffDamage;
                component3.baseForce = 100f;
                component3.bonusForce = Vector3.up * 100f;
                component3.radius = explosionBaseRadius;
                component3.attacker = report.damageInfo.attacker;
                component3.inflictor = null;
                component3.crit = Util.CheckRoll(report.attackerBody.crit, report.attackerMaster);
                component3.maxTimer = 0f;
                component3.damageColorIndex = DamageColorIndex.Item;
                component3.falloffModel = BlastAttack.FalloffModel.Linear;
                gameObject2.GetComponent<TeamFilter>().teamIndex = report.attackerTeamIndex;
                NetworkServer.Spawn(gameObject2);
            }

            // The original death handling runs after the extra blasts have been spawned.
            orig.Invoke(self, report);
        }
        /// <summary>
        /// Runs the original stat calculation first and then scales its result, since calling orig
        /// afterwards would recompute attackSpeed over the change. An attack speed of 1.0 becomes
        /// 2.1 while the buff is present, which is the 110% bonus named in the Charge Jump
        /// description. The value is written through reflection.
        /// </summary>
        private void CharacterBody_RecalculateStats(On.RoR2.CharacterBody.orig_RecalculateStats orig, CharacterBody self)
        {
            orig.Invoke(self);
            if (self)
            {
                if (self.HasBuff(attackSpeedBuff))
                {
                    self.SetPropertyValue("attackSpeed", self.attackSpeed * 2.1f);
                }

            }
        }

        /// <summary>
        /// Runs before the original TakeDamage, so it can rewrite damageType on the DamageInfo the
        /// original then applies. It acts only when the attacker is set and both victim and
        /// attacker have a CharacterBody. On this body's hits, SlowOnHit and Stun1s act as markers:
        /// SlowOnHit makes a hit add a second charge stack, and Stun1s plants a charge. Both are
        /// replaced with Generic, so these hits neither slow nor stun.
        /// </summary>
        private void HealthComponent_TakeDamage(On.RoR2.HealthComponent.orig_TakeDamage orig, HealthComponent self, DamageInfo di)
        {
            if (self != null) if (di.attacker != null) if (self.GetComponent<CharacterBody>() != null) if (di.attacker.GetComponent<CharacterBody>())
                    {
                        // Read before the Tristana branch clears the marker, for the unstable charge below.
                        bool chargingHit = di.damageType.HasFlag(DamageType.SlowOnHit);
                        if (di.attacker.GetComponent<CharacterBody>().baseNameToken == "Tristana")
                        {
                            // Hits with a proc coefficient of 0 add nothing. A normal hit adds one
                            // stack and a hit marked SlowOnHit adds two, so three normal hits and
                            // one marked hit leave 5 stacks.
                            if (self.body.HasBuff(tristbombset) && di.procCoefficient > 0)
                            {
                                if (di.damageType.HasFlag(DamageType.SlowOnHit))
                                {
                                    self.body.AddBuff(tristbombstack);
                                }

                                self.body.AddBuff(tristbombstack);
                                AkSoundEngine.PostEvent("StickyBombCharge", self.body.gameObject);
                            }
                            if (di.damageType.HasFlag(DamageType.SlowOnHit))
                            {
                                // Assigning Generic replaces the whole damage type, so any other
                                // flag on the hit is dropped as well.
                                di.damageType = DamageType.Generic;
                            }
                        }
                        // Any attacker with a CharacterBody stacks the unstable charge. Only this
                        // body's SlowOnHit hits add the extra stack, which is why chargingHit was
                        // read before the branch above cleared the flag.
                        if (self.body.HasBuff(tristteambombset) && di.procCoefficient > 0)
                        {
                            if (chargingHit && di.attacker.GetComponent<CharacterBody>().baseNameToken == "Tristana")
                            {
                                di.damageType = DamageType.Generic;
                                self.body.AddBuff(tristteambombstack);
                            }

                            self.body.AddBuff(tristteambombstack);
                            AkSoundEngine.PostEvent("StickyBombCharge", self.body.gameObject);
                        }
                        // Stun1s hits from other attackers pass through unchanged. Planting runs
                        // after the stacking branches, so the hit that plants a charge on an
                        // unmarked target adds no stack itself.
                        if (di.damageType.HasFlag(DamageType.Stun1s))
                        {
                            if (di.attacker.GetComponent<CharacterBody>().baseNameToken == "Tristana")
                            {
                                di.damageType = DamageType.Generic;
                                // The charge type follows the attacker's current secondary skill,
                                // matched against the name tokens set in SkillSecondarySetup;
                                // renaming those tokens breaks the match.
                                if (di.attacker.GetComponent<CharacterBody>().skillLocator.GetSkill(SkillSlot.Secondary).skillNameToken == "expCharge_skillName")
                                {
                                    // This 4-second timed marker is what later runs out and
                                    // triggers OnBuffFinalStackLost.
                                    self.body.AddTimedBuff(tristbombset, 4f);
                                }
                                else if (di.attacker.GetComponent<CharacterBody>().skillLocator.GetSkill(SkillSlot.Secondary).skillNameToken == "unsCharge_skillName")
                                {
                                    self.body.AddTimedBuff(tristteambombset, 4f);
                                }
                                else
                                {
                                    // If the secondary is neither charge, no buff is applied, yet
                                    // the components below are still added.
                                    Chat.AddMessage("debug skill name token failed");
                                }

                                // Stores the attacker, its damage at this moment and its team, for
                                // OnBuffFinalStackLost to use when the marker runs out.
                                self.body.gameObject.AddComponent<TristanaSourceTargeting>();
                                self.body.gameObject.GetComponent<TristanaSourceTargeting>().source = di.attacker;
                                self.body.gameObject.GetComponent<TristanaSourceTargeting>().sourceDamage = di.attacker.GetComponent<CharacterBody>().damage;
                                self.body.gameObject.GetComponent<TristanaSourceTargeting>().sourceTeam = di.attacker.GetComponent<CharacterBody>().teamComponent.teamIndex;
                                // OnBuffFinalStackLost and OnCharacterDeath both check for this
                                // component and remove it.
                                self.body.gameObject.AddComponent<TristanaBombComponent>();
                            }
                        }
                    }
            // The original applies the DamageInfo, including any damageType rewritten above.
            orig.Invoke(self, di);
        }

        /// <summary>
        /// Fires whenever a body loses the last stack of any buff, but acts only on the two charge
        /// markers. For either marker it removes the bomb component and plays the sound on every
        /// peer, while the counters, damage and blast are handled only where NetworkServer is
        /// active. It reads the TristanaSourceTargeting that TakeDamage adds when planting, and
        /// throws if that component is absent.
        /// </summary>
        private void CharacterBody_OnBuffFinalStackLost(On.RoR2.CharacterBody.orig_OnBuffFinalStackLost orig, CharacterBody self, BuffDef bd)
        {
            orig.Invoke(self, bd);
            BuffIndex buffType = bd.buffIndex;
            // A dead carrier whose bomb component is gone was detonated by OnCharacterDeath, so its
            // charge running out on the body sets off nothing more.
            if (!self.healthComponent.alive && !self.gameObject.GetComponent<TristanaBombComponent>()) return;

            if (buffType == tristbombset)
            {
                if (self.gameObject.GetComponent<TristanaBombComponent>())
                {
                    UnityEngine.Object.Destroy(self.gameObject.GetComponent<TristanaBombComponent>());
                }
                AkSoundEngine.PostEvent("StickyBomb_Explode", self.gameObject);
                if (NetworkServer.active)
                {
                    // The count is read before the loop strips every counter stack, so the blast
                    // still uses it: 3 stacks mean three RemoveBuff calls and a radius of 15.
                    float numberOfStacks = self.GetBuffCount(tristbombstack);
                    for (int i = 0; i < numberOfStacks; i++)
                    {
                        self.RemoveBuff(tristbombstack);
                    }

                    // The source is the attacker that TakeDamage stored when the charge was
                    // planted, and it supplies the blast's damage, crit and kill credit. A source
                    // that has died or left since gives its damage at planting and no crit.
                    GameObject explodeAttacker = self.gameObject.GetComponent<TristanaSourceTargeting>().source;
                    float sourceDamage = explodeAttacker ? explodeAttacker.GetComponent<CharacterBody>().damage : self.gameObject.GetComponent<TristanaSourceTargeting>().sourceDamage;

                    Vector3 explodePosition = self.corePosition;
                    float baseDamage = 2f;
                    float addedDamage = 0.5f;
                    // Same formula as the death blast, but scaled by sourceDamage: a live source
                    // with 20 damage and 4 stacks gives a radius of 16 and 80 damage.
                    float explosionBaseRadius = 12 + 1f * numberOfStacks;
                    float baseTristDamage = sourceDamage * baseDamage;
                    float tristBuffDamage = sourceDamage * (numberOfStacks * addedDamage);

                    EffectManager.SpawnEffect(Resources.Load<GameObject>("Prefabs/Effects/OmniEffect/OmniExplosionVFXQuick"), new EffectData
                    {
                        origin = explodePosition,
                        scale = explosionBaseRadius,
                        rotation = Quaternion.identity
                    }, true);

                    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(GlobalEventManager.instance.explodeOnDeathPrefab, explodePosition, Quaternion.identity);
                    DelayBlast component = gameObject.GetComponent<DelayBlast>();
                    component.position = explodePosition;
                    component.baseDamage = baseTristDamage + tristBuffDamage;
                    component.baseForce = 100f;
                    component.bonusForce = Vector3.up * 100f;
                    component.radius = explosionBaseRadius;
                    component.attacker = explodeAttacker;
                    component.inflictor = null;
                    // Crit needs a live source; if the source is gone, the blast never crits.
                    component.crit = explodeAttacker && explodeAttacker.GetComponent<CharacterBody>().RollCrit();
                    component.maxTimer = 0;
                    component.damageColorIndex = DamageColorIndex.Item;
                    component.falloffModel = BlastAttack.FalloffModel.Linear;
                    // The team stored at planting, not the carrier's team, goes to the blast's
                    // TeamFilter.
                    gameObject.GetComponent<TeamFilter>().teamIndex = self.gameObject.GetComponent<TristanaSourceTargeting>().sourceTeam;
                    NetworkServer.Spawn(gameObject);
                }
            }
            // Unstable version: with n stacks, the radius is 12 + 0.5n and the damage is
            // sourceDamage × (1 + 0.25n).
            if (buffType == tristteambombset)
            {
                if (self.gameObject.GetComponent<TristanaBombComponent>())
                {
                    UnityEngine.Object.Destroy(self.gameObject.GetComponent<TristanaBombComponent>());
                }
                AkSoundEngine.PostEvent("StickyBomb_Explode", self.gameObject);
                if (NetworkServer.active)
                {
                    float numberOfStacks = self.GetBuffCount(tristteambombstack);
                    for (int i = 0; i < numberOfStacks; i++)
                    {
                        self.RemoveBuff(tristteambombstack);
                    }

                    GameObject explodeAttacker = self.gameObject.GetComponent<TristanaSourceTargeting>().source;
                    // Uses the source's current damage while it still exists, and the damage
                    // stored at planting otherwise.
                    float sourceDamage = explodeAttacker ? explodeAttacker.GetComponent<CharacterBody>().damage : self.gameObject.GetComponent<TristanaSourceTargeting>().sourceDamage;
                    Vector3 explodePosition = self.corePosition;
                    float baseDamage = 1f;
                    float addedDamage = 0.25f;
                    float explosionBaseRadius = 12 + 0.5f * numberOfStacks;
                    float baseTristDamage = sourceDamage * baseDamage;
                    float tristBuffDamage = sourceDamage * (numberOfStacks * addedDamage);

                    EffectManager.SpawnEffect(Resources.Load<GameObject>("Prefabs/Effects/OmniEffect/OmniExplosionVFXQuick"), new EffectData
                    {
                        origin = explodePosition,
                        scale = explosionBaseRadius,
                        rotation = Quaternion.identity
                    }, true);
                    GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(GlobalEventManager.instance.explodeOnDeathPrefab, explodePosition, Quaternion.identity);
                    DelayBlast component3 = gameObject2.GetComponent<DelayBlast>();
                    component3.position = explodePosition;
                    component3.baseDamage = baseTristDamage + tristBuffDamage;
                    component3.baseForce = 100f;
                    component3.bonusForce = Vector3.up * 100f;
                    component3.radius = explosionBaseRadius;
                    component3.attacker = explodeAttacker;
                    component3.inflictor = null;
                    component3.crit = explodeAttacker && explodeAttacker.GetComponent<CharacterBody>().RollCrit();
                    component3.maxTimer = 0f;
                    component3.damageColorIndex = DamageColorIndex.Item;
                    component3.falloffModel = BlastAttack.FalloffModel.Linear;
                    gameObject2.GetComponent<TeamFilter>().teamIndex = self.gameObject.GetComponent<TristanaSourceTargeting>().sourceTeam;
                    NetworkServer.Spawn(gameObject2);
                }
            }

        }

        /// <summary>
        /// Passes straight through to the original FixedUpdate and adds nothing.
        /// </summary>
        private void CharacterBody_FixedUpdate(On.RoR2.CharacterBody.orig_FixedUpdate orig, CharacterBody self)
        {
            orig.Invoke(self);

        }

        /// <summary>
        /// DestroyImmediate removes the Commando's GenericSkill components at once rather than at
        /// frame end, so they are gone before new ones are added to the same prefab. After the
        /// passive, each slot method creates its own GenericSkill and SkillFamily, in the order
        /// primary, secondary, utility, special.
        /// </summary>
        private void SkillSetup()
        {
            foreach (GenericSkill obj in characterPrefab.GetComponentsInChildren<GenericSkill>())
            {
                UnityEngine.Object.DestroyImmediate(obj);
            }

            PassiveSetup();
            SkillPrimarySetup();
            SkillSecondarySetup();
            SkillUtilitySetup();
            SkillSpecialSetup();
        }

        /// <summary>
        /// The passive is only text and an icon; the burn explosion it describes is implemented in
        /// the OnCharacterDeath hook.
        /// </summary>
        private void PassiveSetup()
        {
            SkillLocator component = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("TRISTANA_PASSIVE_NAME", "Explosive Shot");
            LanguageAPI.Add("TRISTANA_PASSIVE_DESCRIPTION", "Killing enemies while they are on fire causes them to explode for <style=cIsDamage>100% damage</style>.");
            component.passiveSkill.enabled = true;
            component.passiveSkill.skillNameToken = "TRISTANA_PASSIVE_NAME";
            component.passiveSkill.skillDescriptionToken = "TRISTANA_PASSIVE_DESCRIPTION";
            component.passiveSkill.icon = Assets.iconP;

        }

        /// <summary>
        /// Builds the primary family from Cannon Shot and Shell Ammo. Every slot follows the same
        /// pattern: register the entity-state types, make a SkillDef, create a one-variant
        /// SkillFamily and put it into the GenericSkill's private _skillFamily field by reflection.
        /// It then fills variant 0 and grows the array by one with Array.Resize for each extra
        /// variant.
        /// </summary>
        private void SkillPrimarySetup()
        {
            LoadoutAPI.AddSkill(typeof(EntityStates.Lannevio.PrimaryAttack));
            LoadoutAPI.AddSkill(typeof(EntityStates.AlternateMoves.ShellAmmo));

            SkillLocator component = characterPrefab.GetComponent<SkillLocator>();
            // Keyword text for the two-stack rule that TakeDamage applies to SlowOnHit hits.
            LanguageAPI.Add("KEYWORD_CHARGING", "<style=cKeywordName>Charging</style>" +
                "<style=cSub>Adds <style=cIsDamage>2</style> stacks of charge instead of <style=cIsDamage>1</style>.</style></style>");

            LanguageAPI.Add("cmdo_skill0_name", "Cannon Shot");
            LanguageAPI.Add("cmdo_skill0_description", "<style=cIsUtility>Charging.</style> Fire a cannonball for <style=cIsDamage>300% damage</style>.");

            SkillDef skillDef1 = ScriptableObject.CreateInstance<SkillDef>();
            skillDef1.activationState = new SerializableEntityStateType(typeof(EntityStates.Lannevio.PrimaryAttack));
            skillDef1.activationStateMachineName = "Weapon";
            skillDef1.baseMaxStock = 1;
            // No recharge interval, with one stock used per activation.
            skillDef1.baseRechargeInterval = 0f;
            skillDef1.beginSkillCooldownOnSkillEnd = false;
            skillDef1.canceledFromSprinting = false;
            skillDef1.fullRestockOnAssign = true;
            skillDef1.interruptPriority = InterruptPriority.Any;
            skillDef1.isBullets = false;
            skillDef1.isCombatSkill = true;
            skillDef1.mustKeyPress = false;
            skillDef1.noSprint = true;
            skillDef1.rechargeStock = 1;
            skillDef1.requiredStock = 1;
            skillDef1.shootDelay = 0f;
            skillDef1.stockToConsume = 1;
            skillDef1.icon = Assets.icon1;
            skillDef1.skillDescriptionToken = "cmdo_skill0_description";
            skillDef1.skillName = "cmdo_skill0_name";
            skillDef1.skillNameToken = "cmdo_skill0_name";
            skillDef1.keywordTokens = new string[]
            {
                "KEYWORD_CHARGING",
            };
            LoadoutAPI.AddSkillDef(skillDef1);

            component.primary = characterPrefab.AddComponent<GenericSkill>();
            SkillFamily skillFamily1 = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily1.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(skillFamily1);
            // Reading the family back through skillFamily returns the same object that was stored,
            // so changes to its variants reach the registered family.
            component.primary.SetFieldValue("_skillFamily", skillFamily1);
            SkillFamily skillFamily = component.primary.skillFamily;

            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef1,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(skillDef1.skillNameToken, false, null)
            };

            LanguageAPI.Add("tristshellammo_name", "Shell Ammo");
            LanguageAPI.Add("tristshellammo_description", "Fire a small calibur cannonball for <style=cIsDamage>150% damage</style>.");

            SkillDef skillDef2 = ScriptableObject.CreateInstance<SkillDef>();
            skillDef2.activationState = new SerializableEntityStateType(typeof(EntityStates.AlternateMoves.ShellAmmo));
            skillDef2.activationStateMachineName = "Weapon";
            skillDef2.baseMaxStock = 1;
            skillDef2.baseRechargeInterval = 0f;
            skillDef2.beginSkillCooldownOnSkillEnd = false;
            skillDef2.canceledFromSprinting = false;
            skillDef2.fullRestockOnAssign = true;
            skillDef2.interruptPriority = InterruptPriority.Any;
            skillDef2.isBullets = false;
            skillDef2.isCombatSkill = true;
            skillDef2.mustKeyPress = false;
            skillDef2.noSprint = true;
            skillDef2.rechargeStock = 1;
            skillDef2.requiredStock = 1;
            skillDef2.shootDelay = 0f;
            skillDef2.stockToConsume = 1;
            skillDef2.icon = Assets.icon6;
            skillDef2.skillDescriptionToken = "tristshellammo_description";
            skillDef2.skillName = "tristshellammo_name";
            skillDef2.skillNameToken = "tristshellammo_name";
            LoadoutAPI.AddSkillDef(skillDef2);

            // Array.Resize builds a new array one slot longer and assigns it back to variants; the
            // new last slot receives the alternative skill.
            Array.Resize<SkillFamily.Variant>(ref skillFamily.variants, skillFamily.variants.Length + 1);
            skillFamily.variants[skillFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = skillDef2,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(skillDef2.skillNameToken, false, null)
            };
        }

        private void SkillSecondarySetup()
        {
            LoadoutAPI.AddSkill(typeof(EntityStates.Lannevio.ExampleState));
            LoadoutAPI.AddSkill(typeof(EntityStates.AlternateMoves.ExplosiveCharge));
            LoadoutAPI.AddSkill(typeof(EntityStates.AlternateMoves.TeamCharge));
            SkillLocator component = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("cmdo_skill1_name", "Explosive Shot");
            LanguageAPI.Add("cmdo_skill1_description", "Fire a molten projectile dealing <style=cIsDamage>350% damage</style> and <style=cIsUtility>igniting</style> all targets hit.");

            SkillDef skillDef1 = ScriptableObject.CreateInstance<SkillDef>();
            skillDef1.activationState = new SerializableEntityStateType(typeof(EntityStates.Lannevio.ExampleState));
            skillDef1.activationStateMachineName = "Weapon";
            skillDef1.baseMaxStock = 1;
            // A 3-second recharge that starts when the skill activates, because
            // beginSkillCooldownOnSkillEnd is false; the two charge skills below start theirs when
            // the skill ends.
            skillDef1.baseRechargeInterval = 3f;
            skillDef1.beginSkillCooldownOnSkillEnd = false;
            skillDef1.canceledFromSprinting = true;
            skillDef1.fullRestockOnAssign = true;
            skillDef1.interruptPriority = InterruptPriority.Skill;
            skillDef1.isBullets = false;
            skillDef1.isCombatSkill = true;
            skillDef1.mustKeyPress = false;
            skillDef1.noSprint = true;
            skillDef1.rechargeStock = 1;
            skillDef1.requiredStock = 1;
            skillDef1.shootDelay = 0.5f;
            skillDef1.stockToConsume = 1;
            skillDef1.icon = Assets.icon2;
            skillDef1.skillDescriptionToken = "cmdo_skill1_description";
            skillDef1.skillName = "cmdo_skill1_name";
            skillDef1.skillNameToken = "cmdo_skill1_name";
            LoadoutAPI.AddSkillDef(skillDef1);

            component.secondary = characterPrefab.AddComponent<GenericSkill>();
            SkillFamily skillFamily1 = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily1.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(skillFamily1);
            component.secondary.SetFieldValue("_skillFamily", skillFamily1);
            SkillFamily skillFamily = component.secondary.skillFamily;

            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef1,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(skillDef1.skillNameToken, false, null)
            };

            // The detonation's extra 200% and the 50% per hit match the hooks' base multiplier of
            // 2 and 0.5 per stack.
            LanguageAPI.Add("expCharge_skillName", "Explosive Charge");
            LanguageAPI.Add("expCharge_skillDescription", "Stick an enemy with explosives dealing <style=cIsDamage>100%</style> damage and <style=cIsDamage>200%</style> more on detonation. Damage from Tristana increases the <style=cIsDamage>damage</style> by <style=cIsDamage>50%</style> and <style=cIsUtility>Radius</style> by <style=cIsUtility>1</style> per hit.");

            SkillDef skillDef2 = ScriptableObject.CreateInstance<SkillDef>();
            skillDef2.activationState = new SerializableEntityStateType(typeof(ExplosiveCharge));
            skillDef2.activationStateMachineName = "Weapon";
            skillDef2.baseMaxStock = 1;
            skillDef2.baseRechargeInterval = 6f;
            skillDef2.beginSkillCooldownOnSkillEnd = true;
            skillDef2.canceledFromSprinting = false;
            skillDef2.fullRestockOnAssign = true;
            skillDef2.interruptPriority = InterruptPriority.Skill;
            skillDef2.isBullets = false;
            skillDef2.isCombatSkill = true;
            skillDef2.mustKeyPress = false;
            skillDef2.noSprint = true;
            skillDef2.rechargeStock = 1;
            skillDef2.requiredStock = 1;
            skillDef2.shootDelay = 0.5f;
            skillDef2.stockToConsume = 1;
            skillDef2.icon = Assets.icon5;
            skillDef2.skillDescriptionToken = "expCharge_skillDescription";
            skillDef2.skillName = "expCharge_skillName";
            // "expCharge_skillName" is the exact string TakeDamage compares to choose
            // tristbombset.
            skillDef2.skillNameToken = "expCharge_skillName";
            LoadoutAPI.AddSkillDef(skillDef2);

            Array.Resize<SkillFamily.Variant>(ref skillFamily.variants, skillFamily.variants.Length + 1);
            skillFamily.variants[skillFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = skillDef2,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(skillDef2.skillNameToken, false, null)
            };

            // The 100% on detonation and the 25% per hit match the unstable blast's base
            // multiplier of 1 and 0.25 per stack.
            LanguageAPI.Add("unsCharge_skillName", "Unstable Charge");
            LanguageAPI.Add("unsCharge_skillDescription", "Stick an enemy with unstable explosives dealing <style=cIsDamage>100%</style> damage and <style=cIsDamage>100%</style> more on detonation. Damage from Any procable source increases the <style=cIsDamage>damage</style> by <style=cIsDamage>25%</style> and <style=cIsUtility>Radius</style> by <style=cIsUtility>.5</style> per hit.");

            SkillDef skillDef3 = ScriptableObject.CreateInstance<SkillDef>();
            skillDef3.activationState = new SerializableEntityStateType(typeof(TeamCharge));
            skillDef3.activationStateMachineName = "Weapon";
            skillDef3.baseMaxStock = 1;
            skillDef3.baseRechargeInterval = 8f;
            skillDef3.beginSkillCooldownOnSkillEnd = true;
            skillDef3.canceledFromSprinting = false;
            skillDef3.fullRestockOnAssign = true;
            skillDef3.interruptPriority = InterruptPriority.Skill;
            skillDef3.isBullets = false;
            skillDef3.isCombatSkill = true;
            skillDef3.mustKeyPress = false;
            skillDef3.noSprint = true;
            skillDef3.rechargeStock = 1;
            skillDef3.requiredStock = 1;
            skillDef3.shootDelay = 0.5f;
            skillDef3.stockToConsume = 1;
            skillDef3.icon = Assets.icon7;
            skillDef3.skillDescriptionToken = "unsCharge_skillDescription";
            skillDef3.skillName = "unsCharge_skillName";
            // "unsCharge_skillName" is the exact string TakeDamage compares to choose
            // tristteambombset.
            skillDef3.skillNameToken = "unsCharge_skillName";
            LoadoutAPI.AddSkillDef(skillDef3);

            Array.Resize<SkillFamily.Variant>(ref skillFamily.variants, skillFamily.variants.Length + 1);
            skillFamily.variants[skillFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = skillDef3,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(skillDef3.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Builds the utility family from Rocket Jump and Charge Jump.
        /// </summary>
        private void SkillUtilitySetup()
        {
            LoadoutAPI.AddSkill(typeof(EntityStates.Lannevio.RocketJunp));
            LoadoutAPI.AddSkill(typeof(EntityStates.AlternateMoves.ChargeJunp));
            SkillLocator component = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("cmdo_skill2_name", "Rocket Jump");
            LanguageAPI.Add("cmdo_skill2_description", "Tristana launches herself into the air dealing <style=cIsDamage>500% damage</style> on impact.");

            SkillDef skillDef1 = ScriptableObject.CreateInstance<SkillDef>();
            skillDef1.activationState = new SerializableEntityStateType(typeof(EntityStates.Lannevio.RocketJunp));
            skillDef1.activationStateMachineName = "Weapon";
            skillDef1.baseMaxStock = 1;
            skillDef1.baseRechargeInterval = 5f;
            skillDef1.beginSkillCooldownOnSkillEnd = true;
            skillDef1.canceledFromSprinting = false;
            skillDef1.fullRestockOnAssign = true;
            skillDef1.interruptPriority = InterruptPriority.Skill;
            skillDef1.isBullets = false;
            skillDef1.isCombatSkill = true;
            skillDef1.mustKeyPress = false;
            skillDef1.noSprint = true;
            skillDef1.rechargeStock = 1;
            skillDef1.requiredStock = 1;
            skillDef1.shootDelay = 0.5f;
            skillDef1.stockToConsume = 1;
            skillDef1.icon = Assets.icon3;
            skillDef1.skillDescriptionToken = "cmdo_skill2_description";
            skillDef1.skillName = "cmdo_skill2_name";
            skillDef1.skillNameToken = "cmdo_skill2_name";
            LoadoutAPI.AddSkillDef(skillDef1);

            component.utility = characterPrefab.AddComponent<GenericSkill>();
            SkillFamily skillFamily1 = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily1.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(skillFamily1);
            component.utility.SetFieldValue("_skillFamily", skillFamily1);
            SkillFamily skillFamily = component.utility.skillFamily;

            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef1,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(skillDef1.skillNameToken, false, null)
            };

            LanguageAPI.Add("chargeJump_skillName", "Charge Jump");
            LanguageAPI.Add("chargeJump_skillDescription", "Tristana launches herself into the air dealing <style=cIsDamage>200% damage</style> and gaining <style=cIsUtility>110% attack speed</style> on landing");

            SkillDef skillDef2 = ScriptableObject.CreateInstance<SkillDef>();
            skillDef2.activationState = new SerializableEntityStateType(typeof(EntityStates.AlternateMoves.ChargeJunp));
            skillDef2.activationStateMachineName = "Weapon";
            skillDef2.baseMaxStock = 1;
            skillDef2.baseRechargeInterval = 7f;
            skillDef2.beginSkillCooldownOnSkillEnd = true;
            skillDef2.canceledFromSprinting = false;
            skillDef2.fullRestockOnAssign = true;
            skillDef2.interruptPriority = InterruptPriority.Skill;
            skillDef2.isBullets = false;
            skillDef2.isCombatSkill = true;
            skillDef2.mustKeyPress = false;
            skillDef2.noSprint = true;
            skillDef2.rechargeStock = 1;
            skillDef2.requiredStock = 1;
            skillDef2.shootDelay = 0.5f;
            skillDef2.stockToConsume = 1;
            // Charge Jump reuses the primary skill's icon1.
            skillDef2.icon = Assets.icon1;
            skillDef2.skillDescriptionToken = "chargeJump_skillDescription";
            skillDef2.skillName = "chargeJump_skillName";
            skillDef2.skillNameToken = "chargeJump_skillName";
            LoadoutAPI.AddSkillDef(skillDef2);

            Array.Resize<SkillFamily.Variant>(ref skillFamily.variants, skillFamily.variants.Length + 1);
            skillFamily.variants[skillFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = skillDef2,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(skillDef2.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// The special slot holds only Buster Shot, so its family keeps a single variant.
        /// </summary>
        private void SkillSpecialSetup()
        {
            LoadoutAPI.AddSkill(typeof(EntityStates.Lannevio.CannonShot));
            SkillLocator component = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("cmdo_skill3_name", "Buster Shot");
            LanguageAPI.Add("cmdo_skill3_description", "Fires a giant cannonball dealing <style=cIsDamage>1200% damage</style> and <style=cIsUtility>knocking back</style> most enemies.");

            SkillDef skillDef1 = ScriptableObject.CreateInstance<SkillDef>();
            skillDef1.activationState = new SerializableEntityStateType(typeof(EntityStates.Lannevio.CannonShot));
            skillDef1.activationStateMachineName = "Weapon";
            skillDef1.baseMaxStock = 1;
            skillDef1.baseRechargeInterval = 12f;
            skillDef1.beginSkillCooldownOnSkillEnd = true;
            skillDef1.canceledFromSprinting = false;
            skillDef1.fullRestockOnAssign = true;
            // PrioritySkill ranks above the Skill and Any priorities used by the other slots.
            skillDef1.interruptPriority = InterruptPriority.PrioritySkill;
            skillDef1.isBullets = false;
            skillDef1.isCombatSkill = true;
            skillDef1.mustKeyPress = false;
            skillDef1.noSprint = true;
            skillDef1.rechargeStock = 1;
            skillDef1.requiredStock = 1;
            skillDef1.shootDelay = 0.5f;
            skillDef1.stockToConsume = 1;
            skillDef1.icon = Assets.icon4;
            skillDef1.skillDescriptionToken = "cmdo_skill3_description";
            skillDef1.skillName = "cmdo_skill3_name";
            skillDef1.skillNameToken = "cmdo_skill3_name";
            LoadoutAPI.AddSkillDef(skillDef1);

            component.special = characterPrefab.AddComponent<GenericSkill>();
            SkillFamily skillFamily1 = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily1.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(skillFamily1);
            component.special.SetFieldValue("_skillFamily", skillFamily1);
            SkillFamily skillFamily = component.special.skillFamily;

            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef1,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(skillDef1.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Clones the Commando AI master with network registration, adds it to MasterCatalog and
        /// points it at characterPrefab, so the cloned master spawns this body; CreatePrefab must
        /// have run first.
        /// </summary>
        private void CreateDoppelganger()
        {
            doppelganger = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterMasters/CommandoMonsterMaster"), "Tristana_doppelganger", true);

            // As with the other catalogs, the delegate reads the field when MasterCatalog collects
            // its entries.
            MasterCatalog.getAdditionalEntries += delegate (List<GameObject> list)
            {
                list.Add(doppelganger);
            };

            CharacterMaster doppelMaster = doppelganger.GetComponent<CharacterMaster>();
            doppelMaster.bodyPrefab = characterPrefab;
        }
    }
}
