// Stand-in for the game's own loop: the calls that only the stand-in has, doing what the game
// would when a run starts and while time passes. Every event logged goes to standard output and to Log.
using System;
using System.Collections.Generic;
using R2API;
using RoR2;
using RoR2.Orbs;
using RoR2.Projectile;
using UnityEngine;

namespace StandIn
{
    public static class Game
    {
        public static readonly List<string> Log = new List<string>();

        internal static void Write(string message)
        {
            string line = "[" + Time.fixedTime.ToString("0.00") + "] " + message;
            Log.Add(line);
            Console.WriteLine(line);
        }

        // Builds the catalogs from what was registered and creates the game's managers.
        public static void Start()
        {
            BodyCatalog.Init();
            MasterCatalog.Init();
            ProjectileCatalog.Init();
            SurvivorCatalog.Init();
            EffectCatalog.effects.UnionWith(EffectAPI.effects);
            var managers = new GameObject("GameManagers");
            managers.AddComponent<GlobalEventManager>().explodeOnDeathPrefab = Resources.Load<GameObject>("Prefabs/NetworkedObjects/GenericDelayBlast");
            managers.AddComponent<OrbManager>();
            managers.AddComponent<ProjectileManager>();
        }

        // Steps the scene in fixed steps of Time.fixedDeltaTime.
        public static void Step(float seconds)
        {
            for (int steps = (int)Math.Round(seconds / Time.fixedDeltaTime); steps > 0; steps--)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                GameObject.StepScene();
            }
        }
    }
}
