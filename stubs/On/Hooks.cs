// Stand-in for the game's generated hook events (On.RoR2): each event chains every handler added,
// the last added outermost, each handed the next as orig; the innermost orig is the game's own method.
using System;

namespace On.RoR2
{
    internal static class Chain
    {
        internal static Delegate[] Handlers(Delegate hooks) => hooks?.GetInvocationList() ?? new Delegate[0];
    }

    public static class CharacterBody
    {
        public delegate void orig_RecalculateStats(global::RoR2.CharacterBody self);
        public delegate void hook_RecalculateStats(orig_RecalculateStats orig, global::RoR2.CharacterBody self);
        public delegate void orig_FixedUpdate(global::RoR2.CharacterBody self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::RoR2.CharacterBody self);
        public delegate void orig_OnBuffFinalStackLost(global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef);
        public delegate void hook_OnBuffFinalStackLost(orig_OnBuffFinalStackLost orig, global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef);

        public static event hook_RecalculateStats RecalculateStats;
        public static event hook_FixedUpdate FixedUpdate;
        public static event hook_OnBuffFinalStackLost OnBuffFinalStackLost;

        /// <summary>
        /// Handlers run only on calls routed through Call; a MonoMod hook detours the game's method
        /// itself, so every caller passes through them.
        /// </summary>
        internal static void Call(orig_RecalculateStats orig, global::RoR2.CharacterBody self)
        {
            foreach (hook_RecalculateStats h in Chain.Handlers(RecalculateStats)) { var next = orig; orig = s => h(next, s); }
            orig(self);
        }

        internal static void Call(orig_FixedUpdate orig, global::RoR2.CharacterBody self)
        {
            foreach (hook_FixedUpdate h in Chain.Handlers(FixedUpdate)) { var next = orig; orig = s => h(next, s); }
            orig(self);
        }

        internal static void Call(orig_OnBuffFinalStackLost orig, global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef)
        {
            foreach (hook_OnBuffFinalStackLost h in Chain.Handlers(OnBuffFinalStackLost)) { var next = orig; orig = (s, b) => h(next, s, b); }
            orig(self, buffDef);
        }
    }

    public static class HealthComponent
    {
        public delegate void orig_TakeDamage(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        public delegate void hook_TakeDamage(orig_TakeDamage orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);

        public static event hook_TakeDamage TakeDamage;

        internal static void Call(orig_TakeDamage orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo)
        {
            foreach (hook_TakeDamage h in Chain.Handlers(TakeDamage)) { var next = orig; orig = (s, d) => h(next, s, d); }
            orig(self, damageInfo);
        }
    }

    public static class GlobalEventManager
    {
        public delegate void orig_OnCharacterDeath(global::RoR2.GlobalEventManager self, global::RoR2.DamageReport damageReport);
        public delegate void hook_OnCharacterDeath(orig_OnCharacterDeath orig, global::RoR2.GlobalEventManager self, global::RoR2.DamageReport damageReport);

        public static event hook_OnCharacterDeath OnCharacterDeath;

        internal static void Call(orig_OnCharacterDeath orig, global::RoR2.GlobalEventManager self, global::RoR2.DamageReport damageReport)
        {
            foreach (hook_OnCharacterDeath h in Chain.Handlers(OnCharacterDeath)) { var next = orig; orig = (s, r) => h(next, s, r); }
            orig(self, damageReport);
        }
    }
}
