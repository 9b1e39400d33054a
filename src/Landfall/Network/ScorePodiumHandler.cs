/*
 * Shows the end-of-match podium. Awake takes each child as a podium and hides it. Populate fills
 * podiums in list order with the player's upper-cased name and a spawned character copy at the
 * podium's position and rotation. Each copy is bound to its player through the PhotonServerHandler
 * without control. Players outside the local player's group are recoloured as enemies, and each
 * copy gets its gear and, when known, its weapon.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Landfall.TABG;

namespace Landfall.Network
{
    public class ScorePodiumHandler : MonoBehaviour
    {
        GameObject[] m_Podiums;

        PhotonServerHandler m_ServerHandler;

        private void Awake()
        {
            m_ServerHandler = FindObjectOfType<PhotonServerHandler>();
            int podiumCount = transform.childCount;
            m_Podiums = new GameObject[podiumCount];
            for(int i = 0;i < podiumCount;i++)
            {
                m_Podiums[i] = transform.GetChild(i).gameObject;
                m_Podiums[i].SetActive(false);
            }            
        }

        /// <summary>
        /// The list must not be longer than the child count, or m_Podiums[i] throws. Podiums past
        /// the list's end stay hidden.
        /// </summary>
        public void Populate(List<TABGPlayerClient> players)
        {
            TABGPlayerClient player;
            GameObject podium;
            int count = players.Count;            
            for (int i = 0; i < count; i++)
            {
                                
                podium = m_Podiums[i];
                player = players[i];

                // Shown first: an inactive podium hides its name text from GetComponentInChildren.
                podium.SetActive(true);
                podium.GetComponentInChildren<TextMeshPro>().text = player.PlayerName.ToUpper();

                SpawnPodiumPlayer(m_ServerHandler, players[i], podium.transform.position, podium.transform.rotation);
            }
        }

        GameObject SpawnPodiumPlayer(PhotonServerHandler serverHandler, TABGPlayerClient player, Vector3 pos, Quaternion rot)
        {
            GameObject temp = Instantiate(serverHandler.PlayerObject, pos, rot);
            temp.FetchComponent<NetworkPlayer>().GetControl(serverHandler, false, player);

            // Players in the local player's group keep the default material and stay friendly.
            if(player.GroupIndex != serverHandler.LocalPlayer.GroupIndex)
            {
                temp.GetComponent<PlayerMaterialSwapper>().SetMaterial(serverHandler.EnemyMaterial);
                temp.GetComponent<Player>().isFriendly = false;
            }


            CharacterGearHandler gearhandler = temp.GetComponent<CharacterGearHandler>();

            if(gearhandler == null)
            {
                Debug.LogError("No GearHandler can be found on player: " + player.PlayerName, temp);
                // The instantiated copy stays in the scene without gear. Populate ignores the
                // returned value.
                return null;
            }

            gearhandler.RemoveAllGear();
            gearhandler.AttachGear(player.GearData);

            // A WeaponType of int.MaxValue, or an id the database lacks, skips the weapon.
            if(player.WeaponType != int.MaxValue && LootDatabase.Instance.HasDataEntry(player.WeaponType))
            {
                GameObject weaponOBJ = Instantiate(LootDatabase.Instance.GetDataEntry(player.WeaponType).prefab);
                // The copy picks up the new weapon instance through its InteractionHandler after a
                // delay of 2.
                temp.GetComponent<InteractionHandler>().NetworkPickUpWIthDelay(2, weaponOBJ.GetComponent<Pickup>());
            }            
            return temp;
        }
    }
}
