/*
 * Drives a bare Photon peer by hand: Start connects it over UDP, and Update pumps it each frame
 * and turns the 2 and 3 keys into group changes. The component is the peer's listener, so
 * responses, events, status changes and debug text dispatched during Service come back into its
 * IPhotonPeerListener methods, which mostly log them. m_Groups is the state shared between the key
 * handling and the per-frame log.
 */
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using Landfall.Network;
using Ext = ExitGames.Client.Photon.LoadBalancing;
using TABGPhoton.Common;

namespace Landfall.Network
{
    public class NetworkTest : MonoBehaviour, IPhotonPeerListener
    {
        [SerializeField] GameObject m_PlayerObject;
        GameObject m_SpawnedPlayer;
        /// <summary>
        /// Created in Start, which Unity runs before the first Update, so Update and ChangeGroup
        /// use it without a null check.
        /// </summary>
        PhotonPeer m_Peer;
        /// <summary>
        /// Groups the peer was last asked to join: null until the first key press, then a
        /// one-element array.
        /// </summary>
        byte[] m_Groups;
        // Start is called before the first frame update
        void Start()
        {
            // The peer connects where the match client connects, with this component as its listener.
            m_Peer = new PhotonPeer(this, ConnectionProtocol.Udp);
            m_Peer.Connect(PhotonServerConnector.Client.MasterServerAddress, PhotonServerConnector.Client.AppId);
        }

        // Update is called once per frame
        void Update()
        {
            // Service sends queued operations and dispatches incoming ones, so the listener
            // callbacks below run from here.
            m_Peer.Service();

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                ChangeGroup(2);
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                ChangeGroup(3);
            }

            // Before any group key is pressed, m_Groups is null and indexing it would throw. After
            // that, the current group is logged every frame.
            if(m_Groups == null)
            {
                return;
            }
            Debug.Log("Group: " + m_Groups[0]);
        }


        void OnJoinedLobby()
        {
        
        }

        void OnPhotonRandomJoinFailed()
        {
            Debug.Log("No rooms: ");

        }

        void OnJoinedRoom()
        {
            Debug.Log("Joined room");
            SpawnPlayer();
        }
        /// <summary>
        /// Replaces the single joined group with the given one in one server operation. Pressing 2
        /// then 3 first sends Add [2], then Remove [2] with Add [3].
        /// </summary>
        void ChangeGroup(byte group)
        {
            // The previous array must be captured before m_Groups is replaced, or the Remove entry
            // would name the new group.
            byte[] oldgroup = null;

            oldgroup = m_Groups;
            m_Groups = new byte[] { group };

            Dictionary<byte, object> param = new Dictionary<byte, object>();

            // The remove entry is only sent once a group was already joined.
            if (oldgroup != null) { param[Ext.ParameterCode.Remove] = oldgroup; }
            if (m_Groups != null) { param[Ext.ParameterCode.Add] = m_Groups; }

            // m_Peer is connected in Start; the change is sent at its next Service in Update.
            m_Peer.OpCustom((byte)OperationCode.ChangeGroup, param, true); // this is an immediate operation and will change group memberships directly, so don't switch our current group
        }
        void SpawnPlayer()
        {
        }

        public void DebugReturn(DebugLevel level, string message)
        {
            Debug.Log(level + " : " + message);
        }

        public void OnOperationResponse(OperationResponse operationResponse)
        {
            // The cast to OperationCode makes the log show a name when the byte is defined in that
            // enum.
            Debug.Log("Op: " + (OperationCode)operationResponse.OperationCode);

            // Only Authenticate has a case; any other response ends after the log above.
            switch (operationResponse.OperationCode)
            {
                case (byte)OperationCode.Authenticate:
                    {
                        Debug.Log("OpAuth: ");

                        short returnCode = operationResponse.ReturnCode;
                    
                        break;
                    }
            }
       
        }

        public void OnStatusChanged(StatusCode statusCode)
        {
            Debug.Log("Status: " + statusCode);
        }

        public void OnEvent(EventData eventData)
        {
            // Codes from EventCode and PhotonEventCode are both compared as bytes; anything else
            // is logged by its number.
            switch (eventData.Code)
            {
                case (byte)EventCode.AppStats:
                    {
                        Debug.Log("AppStats Event: ");
                        break;
                    }
                case (byte)EventCode.ErrorInfo:
                    {
                        Debug.Log("ErrorInfo Event: ");
                        break;
                    }
                case (byte)EventCode.GameList:
                    {
                        Debug.Log("GameList Event: ");
                        break;
                    }
                case (byte)EventCode.GameListUpdate:
                    {
                        Debug.Log("GameListUpdate Event: ");
                        break;
                    }
                case (byte)PhotonEventCode.Join:
                    {
                        Debug.Log("Join Event: ");
                        break;
                    }
                default:
                    {
                        Debug.Log("Unhanlded Event: " + eventData.Code);
                        break;
                    }
            }


        }
    }
}
