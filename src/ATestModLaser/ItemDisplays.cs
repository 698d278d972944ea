using RoR2;
using UnityEngine;

namespace Test_Mod_Laser
{
    public static class ItemDisplays
    {
        /// <summary>
        /// Tristana's model shows items the way Commando's does: the rule set is borrowed from
        /// Commando's body, as her camera settings are.
        /// </summary>
        public static void ItemDisplaySetup()
        {
            CharacterModel characterModel = ATestModLaser.ATestModLaser.characterPrefab.GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>();
            CharacterModel commandoModel = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>();
            characterModel.itemDisplayRuleSet = commandoModel.itemDisplayRuleSet;
        }
    }
}
