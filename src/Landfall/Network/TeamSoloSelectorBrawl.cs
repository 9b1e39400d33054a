/*
 * On Awake, turns off both wall sets and enables one. Team walls are enabled outside a network
 * match. Inside one, the room's match mode decides: SQUAD gets team walls, and SOLO or any other
 * value gets solo walls.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using Landfall.Network;

namespace Landfall.Network
{
    public class TeamSoloSelectorBrawl : MonoBehaviour
    {
        [SerializeField] GameObject m_TeamWalls;
        [SerializeField] GameObject m_SoloWalls;

        private void Awake()
        {
            m_SoloWalls.SetActive(false);
            m_TeamWalls.SetActive(false);

            if(!PhotonServerConnector.IsNetworkMatch)
            {
                m_TeamWalls.SetActive(true);
                return;
            }

            MatchMode matchMode = MatchMode.SOLO;

            // The cast unboxes the room property, so the property must be stored as a MatchMode or
            // its underlying integer type. The SOLO default above is always overwritten.
            matchMode = (MatchMode)PhotonServerConnector.Client.CurrentRoom.CustomProperties[TABGKeys.MATCHMODE_KEY];

            switch (matchMode)
            {
                case MatchMode.SOLO:
                    m_SoloWalls.SetActive(true);
                    break;
                case MatchMode.SQUAD:
                    m_TeamWalls.SetActive(true);

                    break;
                default:
                    m_SoloWalls.SetActive(true);

                    break;
            }

       

        }
    }
}
