// Stand-in for the game's catalogs (RoR2): bodies, masters, projectiles and survivors are built when
// the game starts, from what was registered and from every getAdditionalEntries; buffs are added at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    public static class BodyCatalog
    {
        public static event Action<List<GameObject>> getAdditionalEntries;
        private static List<GameObject> bodyPrefabs = new List<GameObject>();

        internal static void Init()
        {
            bodyPrefabs = Catalogs.Collect(getAdditionalEntries);
            for (int i = 0; i < bodyPrefabs.Count; i++) bodyPrefabs[i].GetComponent<CharacterBody>().bodyIndex = i;
        }

        public static GameObject FindBodyPrefab(string bodyName) => bodyPrefabs.FirstOrDefault(b => b.name == bodyName);
    }

    public static class MasterCatalog
    {
        public static event Action<List<GameObject>> getAdditionalEntries;
        private static List<GameObject> masterPrefabs = new List<GameObject>();

        internal static void Init() => masterPrefabs = Catalogs.Collect(getAdditionalEntries);

        public static GameObject FindMasterPrefab(string name) => masterPrefabs.FirstOrDefault(m => m.name == name);
    }

    public static class ProjectileCatalog
    {
        public static event Action<List<GameObject>> getAdditionalEntries;
        private static List<GameObject> projectilePrefabs = new List<GameObject>();

        internal static void Init() => projectilePrefabs = Catalogs.Collect(getAdditionalEntries);

        public static int FindProjectileIndex(string projectileName) => projectilePrefabs.FindIndex(p => p.name == projectileName);
        public static GameObject GetProjectilePrefab(int projectileIndex) => projectilePrefabs[projectileIndex];
    }

    public static class SurvivorCatalog
    {
        public static IEnumerable<SurvivorDef> allSurvivorDefs { get; private set; } = new SurvivorDef[0];
        internal static void Init() => allSurvivorDefs = R2API.SurvivorAPI.survivors.ToArray();
    }

    internal static class Catalogs
    {
        internal static List<GameObject> Collect(Action<List<GameObject>> getAdditionalEntries)
        {
            var list = new List<GameObject>();
            getAdditionalEntries?.Invoke(list);
            return list;
        }
    }

    public enum BuffIndex { None = -1, OnFire, Count }
    public enum EliteIndex { None = -1 }

    public class BuffDef
    {
        public string name, iconPath;
        public Color buffColor;
        public bool canStack, isDebuff;
        public EliteIndex eliteIndex;
        public BuffIndex buffIndex;
        public Sprite iconSprite => Resources.Load<Sprite>(iconPath);
    }

    // The game's own buffs come first; each added one gets the next index.
    public static class BuffCatalog
    {
        private static readonly List<BuffDef> buffDefs = new List<BuffDef> { new BuffDef { name = "OnFire", isDebuff = true, buffIndex = BuffIndex.OnFire } };

        public static int buffCount => buffDefs.Count;
        public static BuffDef GetBuffDef(BuffIndex buffIndex) => buffIndex >= 0 && (int)buffIndex < buffDefs.Count ? buffDefs[(int)buffIndex] : null;

        internal static BuffIndex Add(BuffDef buffDef)
        {
            buffDef.buffIndex = (BuffIndex)buffDefs.Count;
            buffDefs.Add(buffDef);
            return buffDef.buffIndex;
        }
    }
}
