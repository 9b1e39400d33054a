/*
 * Holds inspector-assigned references for match modes, bomb, ring, plane and loot presets. Only
 * the soul and bomb pickup presets are exposed, as read-only properties that return the assigned
 * objects.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using ExitGames.Client.Photon;
using Ext = ExitGames.Client.Photon.LoadBalancing;
using TABGPhoton.Common;

using Landfall.Network;

namespace Landfall.Network
{
    public class ServerClient : MonoBehaviour
    {
        [SerializeField] GameObject m_BattleRoyaleObject;
        [SerializeField] GameObject m_DeathmatchObject;
        [SerializeField] GameObject m_DevTestObject;

        [SerializeField] GameObject m_BombObject;
        [SerializeField] GameObject m_TheRing;
    

        [SerializeField] GameObject m_Plane;

        [SerializeField] LootPreset[] m_SpecialLoot;


        [SerializeField] LootPreset m_BlessingLootPreset;
        [SerializeField] LootPreset m_SpellDropLootPreset;

        /// <summary>
        /// These presets are Pickup components rather than loot preset assets, and are meant for
        /// single items.
        /// </summary>
        [Header("Special Single Loot Items")]
        [SerializeField] Pickup m_BombPreset;
        [SerializeField] Pickup m_SoulPreset;
        [SerializeField] Pickup m_BlessingPreset;

        public Pickup SoulPickup
        {
            get
            {
                return m_SoulPreset;
            }
        }


        public Pickup BombPickup
        {
            get
            {
                return m_BombPreset;
            }
        }
    }
}
