// Stand-in for R2API, the game's modding API (R2API, R2API.Utils, R2API.Networking): replacements
// that do the registering, cloning and reflection work that the plugin asks of them.
using System;
using System.Collections.Generic;
using System.Reflection;
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using Object = UnityEngine.Object;

namespace R2API
{
    public class R2API
    {
        public const string PluginGUID = "com.bepis.r2api";
    }

    public static class ItemAPI { }
    public static class DifficultyAPI { }

    public static class LanguageAPI
    {
        public static void Add(string key, string value) => Language.strings[key] = value;
    }

    public class CustomBuff
    {
        public BuffDef BuffDef;
        public CustomBuff(BuffDef buffDef) { BuffDef = buffDef; }
    }

    public static class BuffAPI
    {
        public static BuffIndex Add(CustomBuff buff) => BuffCatalog.Add(buff.BuffDef);
    }

    public static class PrefabAPI
    {
        internal static readonly List<GameObject> networkPrefabs = new List<GameObject>();

        public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork = true)
        {
            var clone = (GameObject)Object.Clone(g, false, null, null, null);
            clone.name = nameToSet;
            // Registering here only adds the clone to a list; R2API also gives a network prefab an
            // asset id so that clients can spawn it.
            if (registerNetwork) RegisterNetworkPrefab(clone);
            return clone;
        }

        public static void RegisterNetworkPrefab(GameObject g)
        {
            if (!networkPrefabs.Contains(g)) networkPrefabs.Add(g);
        }
    }

    public static class EffectAPI
    {
        internal static readonly List<GameObject> effects = new List<GameObject>();
        public static void AddEffect(GameObject effect) => effects.Add(effect);
    }

    public static class SurvivorAPI
    {
        internal static readonly List<SurvivorDef> survivors = new List<SurvivorDef>();
        public static void AddSurvivor(SurvivorDef survivor) => survivors.Add(survivor);
    }

    public static class SoundAPI
    {
        public static class SoundBanks
        {
            internal static readonly List<byte[]> banks = new List<byte[]>();
            /// <summary>
            /// The bank is only kept in a list here; R2API loads it into the sound engine so that
            /// its events can be posted.
            /// </summary>
            public static void Add(byte[] bank) => banks.Add(bank);
        }
    }

    public static class OrbAPI
    {
        internal static readonly List<Type> orbTypes = new List<Type>();
        public static void AddOrb(Type orbType) => orbTypes.Add(orbType);
    }

    public interface IResourceProvider
    {
        string ModPrefix { get; }
        Object Load(string path, Type type);
    }

    public static class ResourcesAPI
    {
        internal static readonly List<IResourceProvider> providers = new List<IResourceProvider>();
        public static void AddProvider(IResourceProvider provider) => providers.Add(provider);
    }

    public class AssetBundleResourcesProvider : IResourceProvider
    {
        private readonly AssetBundle bundle;
        public AssetBundleResourcesProvider(string prefix, AssetBundle bundle) { ModPrefix = prefix; this.bundle = bundle; }
        public string ModPrefix { get; }
        public Object Load(string path, Type type) => bundle.LoadAsset<Object>(path.Substring(ModPrefix.Length + 1));
    }

    public static class LoadoutAPI
    {
        public static bool AddSkill(Type t) => EntityStateCatalog.stateTypes.Add(t);

        public static bool AddSkillDef(SkillDef s)
        {
            SkillCatalog.skillDefs.Add(s);
            return true;
        }

        public static bool AddSkillFamily(SkillFamily sf)
        {
            SkillCatalog.skillFamilies.Add(sf);
            return true;
        }

        public struct SkinDefInfo
        {
            public SkinDef[] BaseSkins;
            public Sprite Icon;
            public string NameToken, UnlockableName, Name;
            public GameObject RootObject;
            public CharacterModel.RendererInfo[] RendererInfos;
            public SkinDef.MeshReplacement[] MeshReplacements;
            public SkinDef.GameObjectActivation[] GameObjectActivations;
            public SkinDef.ProjectileGhostReplacement[] ProjectileGhostReplacements;
            public SkinDef.MinionSkinReplacement[] MinionSkinReplacements;
        }

        // A blank placeholder icon: nothing is drawn here.
        public static Sprite CreateSkinIcon(Color top, Color right, Color bottom, Color left) => new Sprite { name = "SkinIcon", texture = new Texture() };

        public static SkinDef CreateNewSkinDef(SkinDefInfo info)
        {
            var skin = ScriptableObject.CreateInstance<SkinDef>();
            skin.name = info.Name;
            skin.baseSkins = info.BaseSkins;
            skin.icon = info.Icon;
            skin.nameToken = info.NameToken;
            skin.unlockableName = info.UnlockableName;
            skin.rootObject = info.RootObject;
            skin.rendererInfos = info.RendererInfos;
            skin.meshReplacements = info.MeshReplacements;
            skin.gameObjectActivations = info.GameObjectActivations;
            skin.projectileGhostReplacements = info.ProjectileGhostReplacements;
            skin.minionSkinReplacements = info.MinionSkinReplacements;
            return skin;
        }
    }
}

namespace R2API.Utils
{
    [AttributeUsage(AttributeTargets.Class)]
    public class R2APISubmoduleDependency : Attribute
    {
        /// <summary>
        /// The names are ignored here, so every API in this stub works without being requested;
        /// R2API loads only the submodules that a plugin lists.
        /// </summary>
        public R2APISubmoduleDependency(params string[] submoduleName) { }
    }

    // Gets and sets a named field or property, public or not, declared on the type or a base type.
    public static class Reflection
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static T Member<T>(Type type, Func<Type, T> find) where T : MemberInfo
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (find(t) is T member) return member;
            throw new MissingMemberException(type.FullName);
        }

        public static T GetFieldValue<T>(this object instance, string fieldName) =>
            (T)Member(instance.GetType(), t => t.GetField(fieldName, All)).GetValue(instance);

        public static void SetFieldValue<T>(this object instance, string fieldName, T value) =>
            Member(instance.GetType(), t => t.GetField(fieldName, All)).SetValue(instance, value);

        public static void SetPropertyValue<T>(this object instance, string propName, T value) =>
            Member(instance.GetType(), t => t.GetProperty(propName, All)).GetSetMethod(true).Invoke(instance, new object[] { value });
    }
}

namespace R2API.Networking
{
    public static class NetworkingAPI { }
}

namespace R2API.Networking.Interfaces
{
    public interface INetMessage { }
}
