// Stand-in for the game's own resources (RoR2): the prefabs and icon that the plugin loads by path,
// each with the components the plugin reads from it. Their art is blank.
using System;
using System.Collections.Generic;
using EntityStates;
using KinematicCharacterController;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace RoR2
{
    internal static class GamePrefabs
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        private static readonly Dictionary<string, Func<Object>> makers = new Dictionary<string, Func<Object>>
        {
            ["prefabs/characterbodies/commandobody"] = CommandoBody,
            ["prefabs/charactermasters/commandomonstermaster"] = () =>
            {
                GameObject master = Prefab("CommandoMonsterMaster", typeof(NetworkIdentity), typeof(CharacterMaster));
                master.GetComponent<CharacterMaster>().bodyPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody");
                master.GetComponent<CharacterMaster>().teamIndex = TeamIndex.Monster;
                return master;
            },
            // The fire bolt ignites what it hits; the lightning bolt does not.
            ["prefabs/projectiles/magefireboltbasic"] = () => Bolt("MageFireBoltBasic", DamageType.IgniteOnHit),
            ["prefabs/projectiles/magelightningboltbasic"] = () => Bolt("MageLightningboltBasic", DamageType.Generic),
            ["prefabs/effects/impacteffects/engigrenadeexplosion"] = () => Effect("EngiGrenadeExplosion"),
            ["prefabs/effects/impacteffects/igniteexplosionvfx"] = () => Effect("IgniteExplosionVFX"),
            ["prefabs/effects/impacteffects/crocoleapexplosion"] = () => Effect("CrocoLeapExplosion"),
            ["prefabs/effects/omnieffect/omniexplosionvfxquick"] = () => Effect("OmniExplosionVFXQuick"),
            ["prefabs/effects/tracers/tracercommandodefault"] = () =>
            {
                GameObject tracer = Effect("TracerCommandoDefault");
                Child(tracer, "Beam", typeof(LineRenderer));
                return tracer;
            },
            ["prefabs/genericfootstepdust"] = () => Prefab("GenericFootstepDust"),
            ["prefabs/networkedobjects/genericdelayblast"] = () => Prefab("GenericDelayBlast", typeof(NetworkIdentity), typeof(TeamFilter), typeof(DelayBlast)),
            ["textures/bufficons/texbufffullcriticon"] = () => new Sprite { name = "texBuffFullCritIcon", texture = new Texture { name = "texBuffFullCritIcon" } },
        };

        internal static Object Load(string path)
        {
            string key = path.ToLowerInvariant();
            if (!loaded.TryGetValue(key, out Object asset) && makers.TryGetValue(key, out Func<Object> make)) loaded[key] = asset = make();
            return asset;
        }

        private static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name) { prefab = true };
            foreach (Type type in components) go.AddComponent(type);
            return go;
        }

        private static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            GameObject child = Prefab(name, components);
            child.transform.parent = parent.transform;
            return child;
        }

        private static GameObject Effect(string name)
        {
            GameObject effect = Prefab(name, typeof(EffectComponent));
            EffectCatalog.effects.Add(effect);
            return effect;
        }

        private static GameObject Bolt(string name, DamageType damageType)
        {
            GameObject bolt = Prefab(name, typeof(NetworkIdentity), typeof(TeamFilter), typeof(ProjectileController), typeof(ProjectileDamage),
                typeof(ProjectileSimple), typeof(ProjectileImpactExplosion));
            bolt.GetComponent<ProjectileDamage>().damageType = damageType;
            bolt.GetComponent<ProjectileSimple>().desiredForwardSpeed = 80f;
            bolt.GetComponent<ProjectileImpactExplosion>().blastRadius = 2f;
            return bolt;
        }

        // The motor comes before the state machines, so that a state's changes to the velocity are
        // what the step ends with.
        private static GameObject CommandoBody()
        {
            GameObject body = Prefab("CommandoBody", typeof(NetworkIdentity), typeof(Rigidbody), typeof(CapsuleCollider), typeof(KinematicCharacterMotor),
                typeof(CharacterDirection), typeof(CharacterMotor), typeof(InputBankTest), typeof(CharacterBody), typeof(CameraTargetParams),
                typeof(ModelLocator), typeof(TeamComponent), typeof(HealthComponent), typeof(Interactor), typeof(InteractionDriver),
                typeof(CharacterDeathBehavior), typeof(SfxLocator), typeof(SkillLocator), typeof(EntityStateMachine), typeof(EntityStateMachine));
            body.Machines()[0].customName = "Body";
            body.Machines()[1].customName = "Weapon";
            GameObject modelBase = Child(body, "ModelBase");
            GameObject model = Child(modelBase, "mdlCommandoDualies", typeof(CharacterModel), typeof(ChildLocator), typeof(HurtBoxGroup));
            model.GetComponent<CharacterModel>().itemDisplayRuleSet = new ItemDisplayRuleSet { name = "idrsCommando" };
            Child(body, "CameraPivot");
            GameObject aimOrigin = Child(body, "AimOrigin");
            body.GetComponent<CharacterBody>().aimOriginTransform = aimOrigin.transform;
            body.GetComponent<ModelLocator>().modelTransform = model.transform;
            body.GetComponent<ModelLocator>().modelBaseTransform = modelBase.transform;
            body.GetComponent<CameraTargetParams>().cameraParams = new CharacterCameraParams { name = "ccpStandard" };
            body.GetComponent<CharacterDeathBehavior>().deathStateMachine = body.Machines()[0];
            body.GetComponent<CharacterDeathBehavior>().deathState = new SerializableEntityStateType(typeof(GenericCharacterDeath));
            return body;
        }

        private static EntityStateMachine[] Machines(this GameObject go) => go.GetComponentsInChildren<EntityStateMachine>();
    }
}
