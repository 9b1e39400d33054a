/*
 * Drives the main-menu side of online play. It picks a region, either by pinging each configured
 * address or from saved preferences, then builds a Photon load-balancing client for that region's
 * address and calls Run on it every frame. It also keeps the match-mode and region dropdowns, the
 * ready state and the Steam lobby in step. Starting a game waits for the client to reach the lobby
 * and then asks it for a room; once in a room, RequestInit sends a binary init packet and
 * HandlePlayerRoomInit reads the server's reply to store the assigned indices and load the scene
 * for the room's game mode. A rejected or unanswered init triggers a retry that skips the room and
 * reconnects, up to ten rounds. The client, Steam lobby, ticket, exclusions, blacklist and
 * matchmaking settings are static and outlive this component across scene loads, while
 * per-instance flags block repeated searches and double initialisation.
 */
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Landfall.Network
{
    public class PhotonServerConnector : MonoBehaviour
    {
        #region REGION IP DICTIONARY
        /// <summary>
        /// Maps each region to its server address. The region dropdown's options and RegionSwitch
        /// both walk this dictionary in enumeration order, so dropdown index i means the i-th entry
        /// here.
        /// </summary>
        private static Dictionary<Region, string> _regionIPDic = new Dictionary<Region, string>{
            //REGION NAME   IP ADDRESS
            { Region.Test, "203.0.113.10" },

        };
        private static string[] _regionIPs =
        {
            "203.0.113.11"
        };

        /// <summary>
        /// Returns null and logs an error for a region with no entry, so callers such as CurrentIP
        /// can get null back.
        /// </summary>
        public static string GetRegionIP(Region region)
        {
            if (!_regionIPDic.ContainsKey(region))
            {
                Debug.LogError(string.Concat("Region: ", region.ToString(), " Is not setup!"));
                return null;
            }
            return _regionIPDic[region];
        }
        #endregion

        /// <summary>
        /// Set once the test-version notice has been queued. Being static, it limits the notice to
        /// one showing per run even when the menu scene reloads.
        /// </summary>
        public static bool SHOWED_TEST { get; private set; }
        public static bool IsNetworkMatch { get; private set; }
        public static string PlayerGearData { get; private set; }
        public static string PlayerName { get; private set; }
        /// <summary>
        /// Assigned, together with GroupIndex below, from the server's accepted init reply in
        /// HandlePlayerRoomInit.
        /// </summary>
        public static byte PlayerIndex { get; private set; }
        public static byte GroupIndex { get; private set; }

        /// <summary>
        /// The one live client. TryConnect disconnects and stops the old one before replacing it,
        /// and Update drives whichever is current.
        /// </summary>
        public static PhotonLoadBalancingClient Client { get; private set; }

        /// <summary>
        /// Upper bound on RetryMatchmaking rounds before the player is sent back to the menu with a
        /// failure message.
        /// </summary>
        private const int NUMBER_OF_MAX_ATTEMPTS = 10;
        /// <summary>
        /// Seconds used as the per-region ping limit, as the default wait in WaitForThen and as the
        /// init timeout in RequestInit.
        /// </summary>
        private const int TIMEOUT_AFTER_SECONDS = 10;

        [SerializeField] private Button m_ConnectButton = null;
        [SerializeField] private Button m_ConnectEuropeButton = null;
        [SerializeField] private Button m_ConnectLocalButton = null;
        [SerializeField] private Button m_StartButton = null;
        [SerializeField] private Button m_LeaveGroupButton = null;

        [SerializeField] private TMP_Dropdown m_RegionDropdown = null;
        [SerializeField] private TMP_Dropdown m_MatchModeDropdown = null;
        /// <summary>
        /// Set by SetRegion so that the single RegionSwitch fired by its programmatic dropdown
        /// change returns early instead of reconnecting.
        /// </summary>
        private bool m_DontRegionCallback = false;

        [SerializeField] private InputField m_IPAddressField = null;

        [SerializeField] private TextMeshProUGUI m_PlayersInLobbyText = null;
        [SerializeField] private TextMeshProUGUI m_NumberOfPlayersOnRegionText = null;

        [SerializeField] private CharacterGearHandler m_LocalPlayerGear = null;

        [SerializeField] private GameObject m_GameModeSelectorObject = null;
        private Button m_BattleRoyaleGameModeButton = null;
        private Button m_BrawlGameModeButton = null;
        private Button m_BombGameModeButton = null;

        private PlayerVisibility m_VisiblePlayers = null;

        /// <summary>
        /// Static, so the chosen match mode and game mode carry across scene loads. CreateRoom,
        /// SearchForMatch and CurrentMatchMode read it.
        /// </summary>
        private static MatchmakingSettings m_MatchmakingSettings;

        /// <summary>
        /// Becomes true once an accepted init reply addressed to this client is handled.
        /// RequestInit and HandlePlayerRoomInit both stop early when it is set.
        /// </summary>
        private bool m_Inited = false;
        /// <summary>
        /// True from StartGame until OnStoppedSearching or OnConnectionFailed clears it. While it
        /// is set, StartGame does nothing.
        /// </summary>
        private bool m_WaitingForGame = false;
        /// <summary>
        /// Counts RetryMatchmaking rounds for this component. This class only ever increments it.
        /// </summary>
        private int m_NumberOfConnectionAttempts = 0;

        private Steamworks.Callback<Steamworks.GetAuthSessionTicketResponse_t> m_TicketResponseCallback;

        /// <summary>
        /// Holds the buffers of ticket requests sent to Steam, keyed by ticket handle, until
        /// OnTicketResponse confirms one of them.
        /// </summary>
        private static Dictionary<uint, byte[]> m_RequestedSteamTickets = new Dictionary<uint, byte[]>();
        /// <summary>
        /// The confirmed ticket handle and its buffer. Together with m_HasTicket it is static, so
        /// one ticket is reused for later connections in the same run.
        /// </summary>
        private static KeyValuePair<uint, byte[]> m_SteamTicket = new KeyValuePair<uint, byte[]>();
        private static bool m_HasTicket = false;

        /// <summary>
        /// Match modes hidden from the dropdown. The list is static, so an exclusion survives scene
        /// reloads.
        /// </summary>
        private static List<MatchMode> m_ExcludedMatchModes = new List<MatchMode>();
        /// <summary>
        /// Names of rooms that RetryMatchmaking passed over; the list is sent along with each
        /// JoinFirstRoom call.
        /// </summary>
        private static List<string> m_MapBlackList = new List<string>();

        /// <summary>
        /// Shared by CheckForRejoin and StartGame, so starting either wait stops the other's
        /// pending one.
        /// </summary>
        private Coroutine m_WaitingCoroutine = null;
        private static bool m_ShowedModWarning = false;
        /// <summary>
        /// True after the player accepts a rejoin prompt. RequestInit uses it to choose the login
        /// key and writes it as the last payload field. SearchForMatch, CheckRejoiningFailed or
        /// declining the prompt clear it.
        /// </summary>
        private bool m_Rejoining = false;
        /// <summary>
        /// Set by ConnectedToRegion and cleared by ResetPlayersOnline and OnConnectionFailed. The
        /// rejoin path waits on it.
        /// </summary>
        private bool m_Connected = false;
        /// <summary>
        /// The running TimeOutHook coroutine, if any. OnJoinedRoom stops it when the server accepts
        /// the init request.
        /// </summary>
        private Coroutine m_TimeOutHook = null;

        /// <summary>
        /// Callback waiting for a Steam ticket. RequestSteamTicket stores it and OnTicketResponse
        /// calls it with the hex ticket.
        /// </summary>
        private Action<string> m_OnConnectAction = null;

        /// <summary>
        /// Static so the Steam lobby survives a return to the menu. Awake reattaches it to the new
        /// component and GoOffline drops it.
        /// </summary>
        private static ClientSteamLobby m_SteamLobby;
        private Region m_currentRegion;

        /// <summary>
        /// Null when the current region has no dictionary entry, because GetRegionIP logs and
        /// returns null in that case.
        /// </summary>
        private string CurrentIP
        {
            get
            {
                return GetRegionIP(m_currentRegion);
            }
        }
        public Region CurrentRegion
        {
            get
            {
                return m_currentRegion;
            }
        }
        public MatchMode CurrentMatchMode
        {
            get
            {
                return m_MatchmakingSettings.MatchMode;
            }
        }

        /// <summary>
        /// One-shot error left for the menu. ShowMenuError shows it in Awake and resets it to None.
        /// </summary>
        public static MenuError MenuError { get; set; }

        private const string LAST_JOINED_ROOM_KEY = "LastRoom";
        private const string LAST_LOGIN_KEY = "LastLoginKey";
        private const string GRAVE_STONE_KEY = "GraveStoneText";

        /// <summary>
        /// Kept in PlayerPrefs and written into every init payload; reads as an empty string when
        /// never set.
        /// </summary>
        public static string GraveStoneText
        {
            get
            {
                return PlayerPrefs.GetString(GRAVE_STONE_KEY, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(GRAVE_STONE_KEY, value);
            }
        }

        /// <summary>
        /// Name of the last joined room. An empty string means there is nothing to rejoin;
        /// CheckForRejoin and ShowMenuError both read it.
        /// </summary>
        public static string LastRoom
        {
            get
            {
                return PlayerPrefs.GetString(LAST_JOINED_ROOM_KEY, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(LAST_JOINED_ROOM_KEY, value);

            }
        }

        /// <summary>
        /// PlayerPrefs holds no 64-bit integers, so the key is stored as a decimal string. A
        /// missing key reads as 0, which RequestInit treats as no saved key, and a stored string
        /// that is not a number makes ulong.Parse throw.
        /// </summary>
        public static ulong LastLoginKey
        {
            get
            {
                return ulong.Parse(PlayerPrefs.GetString(LAST_LOGIN_KEY, "0"));
            }
            set
            {
                PlayerPrefs.SetString(LAST_LOGIN_KEY, value.ToString());

            }
        }

#region INIT
        /// <summary>
        /// The matchmaking defaults and the SOLO exclusion are set before InitReferences builds the
        /// dropdowns and restores saved values. InitListeners must come after InitReferences
        /// because it needs the game-mode buttons that InitReferences looks up.
        /// </summary>
        private void Awake()
        {
            IsNetworkMatch = true;
            BossFightHandler.IN_BOSS_FIGHT = false;
            Player.usingInterface = false;

            m_MatchmakingSettings.FillUpSquad = true;

            // Enum.Parse throws if the saved string names no MatchMode. With no saved key the mode
            // starts as SOLO, which the exclusion below then replaces.
            m_MatchmakingSettings.MatchMode = (MatchMode)Enum.Parse(typeof(MatchMode), PlayerPrefs.GetString(TABGKeys.MATCHMODE_KEY, MatchMode.SOLO.ToString()));
            m_MatchmakingSettings.GameMode = GameMode.BattleRoyale;
            // Starts on the enum's first value; RegionSwitch or TryConnect(string, Action) replace
            // it later.
            m_currentRegion = (Region)Enum.GetValues(typeof(Region)).GetValue(0);

            // SOLO starts hidden from the dropdown; a saved or default SOLO falls back to the first
            // remaining option.
            ExcludeMatchModeFromDropDown(MatchMode.SOLO);

            InitReferences();
            InitListeners();

            // A lobby kept from an earlier menu visit is reactivated and pointed at this
            // component. The leave button shows only when the lobby has more than one member.
            if (m_SteamLobby != null)
            {
                m_SteamLobby.IsActive = true;
                m_SteamLobby.AssignNewServerHandler(this);
                m_LeaveGroupButton.gameObject.SetActive(m_SteamLobby.NumberOfMembers > 1);
            }
            ShowMenuError();
            CheckForRejoin();

            AntiCheatClient.Initialize();
        }

        /// <summary>
        /// Runs after Awake, so a new lobby is created here only when none was kept from an earlier
        /// visit. Either way the player is marked not ready and the lobby is opened.
        /// </summary>
        private void Start()
        {
            // Fallback name, replaced by the Steam persona name when CheckForSteam finds Steam
            // initialised.
            PlayerName = "Robin";
            CheckForSteam();

            if (m_SteamLobby == null)
            {
                m_SteamLobby = new ClientSteamLobby(this);
                m_LeaveGroupButton.gameObject.SetActive(false);
                m_SteamLobby.ReadyUp(false);
                m_SteamLobby.OpenLobby();
            }
            else
            {
                m_SteamLobby.ReadyUp(false);
                m_SteamLobby.OpenLobby();
            }

            if (SHOWED_TEST)
            {
                return;
            }

            GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(ErrorMessages.TEST_VERSION);
            SHOWED_TEST = true;
        }
#endregion

        public static void SetNetworkMatch(bool val)
        {
            IsNetworkMatch = val;
        }

        public void SetRegion(string region)
        {
            m_DontRegionCallback = true;
            // Enum.Parse throws on an unknown name, and the Region's integer value is used
            // directly as the dropdown index.
            Region r = (Region)Enum.Parse(typeof(Region), region);
            m_RegionDropdown.value = (int)r;
            // An unchanged value fires no RegionSwitch, so the flag is cleared here as well.
            m_DontRegionCallback = false;
        }

        #region PING REGIONS

        /// <summary>
        /// Stops overlapping refreshes from resetting the shared ping array; cleared when the last
        /// ping finishes.
        /// </summary>
        private bool m_refreshing;
        /// <summary>
        /// Pings every region address at once, each in its own coroutine. The last one to finish
        /// picks the fastest region.
        /// </summary>
        public void RefreshRegionIP()
        {
            if (m_refreshing)
            {
                return;
            }
            m_refreshing = true;
            int count = _regionIPDic.Count;
            m_regionPings = new int[count];
            m_numPingsDone = 0;
            for (int i = 0; i < count; i++)
            {
                // ToArray is rebuilt on each pass. Its order matches the dropdown built in
                // InitRegionDropdown, so index i in the ping array is option i.
                string address = _regionIPDic.ToArray()[i].Value;
                // A C# for loop shares one i across all passes, so the lambda must capture this
                // per-pass copy; capturing i would make every callback see its final value.
                int index = i;
                StartCoroutine(PingRoutine(address, delegate (int time)
                {
                    m_regionPings[index] = time;
                }));
            }
        }

        private int[] m_regionPings;
        private int m_numPingsDone;
        /// <summary>
        /// Waits frame by frame until the ping finishes or TIMEOUT_AFTER_SECONDS of unscaled time
        /// pass, reports the time through the callback and counts itself done.
        /// </summary>
        private IEnumerator PingRoutine(string address, Action<int> a)
        {
            Ping pingSender = new Ping(address);
            float time = Time.unscaledTime;
            while (Time.unscaledTime - time < TIMEOUT_AFTER_SECONDS && !pingSender.isDone)
            {
                yield return null;
            }
            // A ping that did not finish reports int.MaxValue, so it never wins the comparison
            // below.
            int pingTime = (pingSender.isDone ? pingSender.time : int.MaxValue);
            a(pingTime);
            pingSender.DestroyPing();
            m_numPingsDone++;
            // Only the routine that completes the count picks the region. For example, pings of
            // {80, 35, int.MaxValue} give index 1.
            if (m_numPingsDone >= m_regionPings.Length)
            {
                int closestIndex = 0;
                int lowestPing = int.MaxValue;
                for (int j = 0; j < m_regionPings.Length; j++)
                {
                    // Strict less-than keeps the earlier region on a tie. If every ping timed out,
                    // no value is below int.MaxValue, so index 0 stays chosen.
                    if (m_regionPings[j] < lowestPing)
                    {
                        closestIndex = j;
                        lowestPing = m_regionPings[j];
                    }
                }
                m_refreshing = false;
                // When its listener is attached and the index differs, this change fires
                // RegionSwitch, which reconnects to the chosen region.
                m_RegionDropdown.value = closestIndex;
            }
        }
        #endregion

        public void SetMatchMode(string matchMode)
        {
            // Enum.Parse throws if the name is not a MatchMode.
            MatchMode parsed = (MatchMode)(Enum.Parse(typeof(MatchMode), matchMode));
            SetMatchMode(parsed);
        }

        /// <summary>
        /// Finds the option whose text equals the mode name, because hidden modes make option
        /// indices differ from enum values. A mode that is not listed falls back to option 0.
        /// </summary>
        private void SetMatchMode(MatchMode m)
        {
            int currentIndex = 0;
            var options = m_MatchModeDropdown.options;
            for (int i = 0; i < options.Count; i++)
            {
                if (options[i].text == m.ToString())
                {
                    currentIndex = i;
                    break;
                }
            }

            // Assigning the value fires onValueChanged, which runs MatchModeSwitch to update the
            // settings and save them; the assignment is skipped when the index already matches.
            if (m_MatchModeDropdown.value != currentIndex)
            {
                m_MatchModeDropdown.value = currentIndex;
            }
        }

        private void ExcludeMatchModeFromDropDown(MatchMode mode)
        {
            // Adds the mode only once, then rebuilds the dropdown without it.
            if (!m_ExcludedMatchModes.Contains(mode))
            {
                m_ExcludedMatchModes.Add(mode);
            }
            RefreshMatchModeDropdown();
        }

        private void IncludeMatchModeFromDropDown(MatchMode mode)
        {
            // Removes the mode if present, then rebuilds the dropdown with it.
            if (m_ExcludedMatchModes.Contains(mode))
            {
                m_ExcludedMatchModes.Remove(mode);
            }
            RefreshMatchModeDropdown();
        }

        /// <summary>
        /// Rebuilds the options from every MatchMode value minus the exclusions, keeping enum
        /// order.
        /// </summary>
        private void RefreshMatchModeDropdown()
        {
            MatchMode[] allEnums = (MatchMode[])Enum.GetValues(typeof(MatchMode));
            List<string> included = new List<string>();
            foreach (MatchMode mode in allEnums)
            {
                if (!m_ExcludedMatchModes.Contains(mode))
                {
                    included.Add(mode.ToString());
                }
            }

            m_MatchModeDropdown.ClearOptions();
            m_MatchModeDropdown.AddOptions(included);

            // If the current mode was just hidden, the first remaining option becomes the mode and
            // is saved. For example, excluding SOLO while SOLO is current switches to whichever
            // mode is now listed first.
            if (!included.Contains(m_MatchmakingSettings.MatchMode.ToString()))
            {
                m_MatchmakingSettings.MatchMode = (MatchMode)Enum.Parse(typeof(MatchMode), m_MatchModeDropdown.options[0].text);
                m_MatchModeDropdown.value = 0;
                Debug.Log("Previuous matchmode is no longer active: Switching to: " + m_MatchmakingSettings.MatchMode.ToString());
                PlayerPrefs.SetString(TABGKeys.MATCHMODE_KEY, m_MatchmakingSettings.MatchMode.ToString());
                PlayerPrefs.Save();
            }

            // Template height is one Content row's height times the option count; for example, a
            // 30-unit row and 3 options give 90.
            var size = m_MatchModeDropdown.template.sizeDelta;
            size.y = (m_MatchModeDropdown.template.FindChildRecursive("Content") as RectTransform).sizeDelta.y * included.Count;
            m_MatchModeDropdown.template.sizeDelta = size;
        }

        public void SetRegionDropdownActive(bool active)
        {
            m_RegionDropdown.interactable = active;
        }

        public void SetMatchModeDropdownActive(bool active)
        {
            m_MatchModeDropdown.interactable = active;
        }
        /// <summary>
        /// Without Steam, a message is queued whose close action quits the application. With Steam,
        /// the persona name becomes PlayerName.
        /// </summary>
        private void CheckForSteam()
        {
            if (!SteamManager.Initialized)
            {
                SteamNotInit();
                return;
            }
            PlayerName = Steamworks.SteamFriends.GetPersonaName();
        }

        private void CheckForVAC()
        {
            if (Steamworks.SteamApps.BIsVACBanned())
            {
                GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(ErrorMessages.VAC_BANNED, Application.Quit);
            }
        }

        public string GetSteamID()
        {
            return Steamworks.SteamUser.GetSteamID().ToString();
        }

        /// <summary>
        /// Hex of the confirmed ticket buffer, or an empty string until OnTicketResponse has stored
        /// one; RequestInit writes whichever it gets.
        /// </summary>
        private string GetTicket()
        {

            if (!m_HasTicket)
            {
                return string.Empty;
            }
            return ByteArrayToString(m_SteamTicket.Value);

        }

        public void CancelTicket(uint ticketHandle)
        {

        }

        /// <summary>
        /// If a ticket is already held, connectAction runs at once and t is 0. Otherwise a new
        /// ticket is requested into a 1024-byte buffer, and connectAction waits for
        /// OnTicketResponse.
        /// </summary>
        public void RequestSteamTicket(Action<string> connectAction, out uint t)
        {
            Debug.Log("Requesting steam ticket: " + Time.frameCount);
            if (m_HasTicket)
            {
                string ticket = GetTicket();
                connectAction.Invoke(ticket);
                t = 0;
                return;
            }
            int SIZE = 1024;
            byte[] ticketData = new byte[SIZE];
            uint actualSize;
            var authTicket = Steamworks.SteamUser.GetAuthSessionTicket(ticketData, SIZE, out actualSize);
            var handle = authTicket.m_HAuthTicket;

            // Dictionary.Add throws if the same handle is already recorded. The whole 1024-byte
            // buffer is kept rather than actualSize bytes, so the later hex string is 2048
            // characters long.
            m_RequestedSteamTickets.Add(handle, ticketData);
            // Only the latest callback is kept, so a second request made before the response
            // replaces the first.
            m_OnConnectAction = connectAction;
            t = handle;
        }

        private void SteamNotInit()
        {
            GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(ErrorMessages.STEAM_UNINITIALIZED, Application.Quit);
        }

        /// <summary>
        /// Registers the Steam ticket callback and finds the three game-mode buttons by child path
        /// under the selector's Grid. It then builds and restores both dropdowns and finally
        /// connects to the selected region.
        /// </summary>
        private void InitReferences()
        {
            m_TicketResponseCallback = Steamworks.Callback<Steamworks.GetAuthSessionTicketResponse_t>.Create(OnTicketResponse);
            m_VisiblePlayers = FindObjectOfType<PlayerVisibility>();

            // transform.Find returns null for a missing child, so each GameMode name must match a
            // child under Grid or the GetComponent call fails.
            m_BattleRoyaleGameModeButton = m_GameModeSelectorObject.transform.Find("Grid/" + GameMode.BattleRoyale.ToString()).GetComponent<Button>();
            m_BrawlGameModeButton = m_GameModeSelectorObject.transform.Find("Grid/" + GameMode.Brawl.ToString()).GetComponent<Button>();
            m_BombGameModeButton = m_GameModeSelectorObject.transform.Find("Grid/" + GameMode.Bomb.ToString()).GetComponent<Button>();

            m_BombGameModeButton.enabled = true;
            m_BrawlGameModeButton.enabled = true;

            m_BattleRoyaleGameModeButton.interactable = true;
            m_BrawlGameModeButton.interactable = true;
            m_BombGameModeButton.interactable = true;

            // Dropdowns are filled before saved values are restored. ValidateMatchMode runs last
            // so that a group of several members can override a saved SOLO.
            InitRegionDropdown();
            InitMatchmodeDropDown();
            LoadSavedRegion();
            LoadSavedMatchMode();
            ValidateMatchMode();

            // Connects directly for the restored index, because restoring happened before
            // RegionSwitch was attached and therefore did not fire it.
            RegionSwitch(m_RegionDropdown.value);
        }

        private void InitRegionDropdown()
        {
            List<string> output = new List<string>();
            foreach (KeyValuePair<Region, string> pair in _regionIPDic)
            {
                output.Add(pair.Key.ToString());
            }
            m_RegionDropdown.ClearOptions();
            m_RegionDropdown.AddOptions(output);
            var size = m_RegionDropdown.template.sizeDelta;
            // Same template sizing as the match-mode list: Content row height times the region
            // count.
            size.y = (m_RegionDropdown.template.FindChildRecursive("Content") as RectTransform).sizeDelta.y * output.Count;
            m_RegionDropdown.template.sizeDelta = size;

            // With a single region there is nothing to choose, so the dropdown is hidden.
            if (output.Count == 1)
            {
                m_RegionDropdown.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Lists every mode first and attaches MatchModeSwitch. RefreshMatchModeDropdown then
        /// removes the excluded modes and resizes for the shorter list.
        /// </summary>
        private void InitMatchmodeDropDown()
        {
            string[] enums = Enum.GetNames(typeof(MatchMode));
            m_MatchModeDropdown.ClearOptions();
            m_MatchModeDropdown.AddOptions(new List<string>(enums));
            m_MatchModeDropdown.onValueChanged.AddListener(MatchModeSwitch);
            var size = m_MatchModeDropdown.template.sizeDelta;
            size.y = (m_MatchModeDropdown.template.FindChildRecursive("Content") as RectTransform).sizeDelta.y * enums.Length;
            m_MatchModeDropdown.template.sizeDelta = size;
            RefreshMatchModeDropdown();
        }

        /// <summary>
        /// Offers a rejoin only when a room name was saved. The prompt needs a NotificationHandler
        /// instance; without one nothing is asked.
        /// </summary>
        private void CheckForRejoin()
        {
            if (string.IsNullOrEmpty(LastRoom))
            {
                return;
            }

            // Joining needs a connected client, so when not yet connected the join waits up to
            // TIMEOUT_AFTER_SECONDS for m_Connected. WaitForThen calls JoinRoom even if that wait
            // times out.
            Action yes = () =>
            {
                m_Rejoining = true;
                if (!m_Connected)
                {
                    if (m_WaitingCoroutine != null)
                    {
                        StopCoroutine(m_WaitingCoroutine);
                    }
                    m_WaitingCoroutine = StartCoroutine(WaitForThen(IsConnected, () => Client.JoinRoom(LastRoom)));
                }
                else
                {
                    Client.JoinRoom(LastRoom);
                }
            };

            // Declining clears the saved room, so the prompt does not return on the next menu
            // load.
            Action no = () =>
            {
                m_Rejoining = false;
                LastRoom = string.Empty;
            };

            if (NotificationHandler.Instance != null)
            {
                NotificationHandler.Instance.AddNotification("Do you want to re-join?", NotificationHandler.NotificationType.YesNo, yes, no);
            }
        }

        private void ShowMenuError()
        {
            // Shows the disconnect notice with the saved room name; the reset below makes it a
            // one-time message.
            if (MenuError == MenuError.Disconnect)
            {
                GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(ErrorMessages.DISCONNECTED_BY_SERVER + "\n ID: " + LastRoom);
            }
            MenuError = MenuError.None;
        }

        /// <summary>
        /// Polls func every frame until it returns true or t seconds of unscaled time pass, then
        /// always runs p. p cannot tell which of the two ended the wait.
        /// </summary>
        private IEnumerator WaitForThen(Func<bool> func, Action p, float t = TIMEOUT_AFTER_SECONDS)
        {
            float timeNow = Time.unscaledTime;
            while (!func.Invoke() && Time.unscaledTime < timeNow + t)
            {
                yield return null;
            }
            Debug.Log("Waited for isconnected! Doing stuff");
            p.Invoke();
        }

        private bool IsConnected()
        {
            return m_Connected;
        }

        /// <summary>
        /// Restores the saved mode by matching its name against Enum.GetNames. The match position i
        /// is cast straight to MatchMode, so this holds only while the modes' values run 0, 1, 2 in
        /// order. A saved name that matches no mode changes nothing.
        /// </summary>
        public void LoadSavedMatchMode()
        {
            string[] enums = Enum.GetNames(typeof(MatchMode));

            if (PlayerPrefs.HasKey(TABGKeys.MATCHMODE_KEY))
            {
                string savedMatchMode = PlayerPrefs.GetString(TABGKeys.MATCHMODE_KEY);
                Debug.Log("Has saved matchmode: " + savedMatchMode);

                for (int i = 0; i < enums.Length; i++)
                {
                    if (enums[i] == savedMatchMode)
                    {
                        m_MatchmakingSettings.MatchMode = (MatchMode)i;
                        // Selected by option text, since exclusions shift the dropdown indices.
                        SetMatchMode(m_MatchmakingSettings.MatchMode);
                        m_MatchModeDropdown.RefreshShownValue();
                        break;
                    }
                }
            }
        }

        public void LoadSavedRegion()
        {
            // A first run with no auto-region flag picks a region by pinging and then sets the
            // flag. Later runs restore the saved region by name.
            if (!PlayerPrefs.HasKey(TABGKeys.AUTO_REGION_KEY))
            {
                RefreshRegionIP();
                // Attached right after the pings start. The pings finish in later frames, so their
                // dropdown change reaches RegionSwitch.
                m_RegionDropdown.onValueChanged.AddListener(RegionSwitch);
                PlayerPrefs.SetInt(TABGKeys.AUTO_REGION_KEY, 1);
                PlayerPrefs.Save();
                return;
            }

            // Region names in dictionary order, the same order in which the dropdown options were
            // built.
            string[] keys = _regionIPDic.ToList().Select(p => p.Key.ToString()).ToArray();

            if (PlayerPrefs.HasKey(TABGKeys.REGION_KEY))
            {
                string savedRegion = PlayerPrefs.GetString(TABGKeys.REGION_KEY);
                for (int i = 0; i < keys.Length; i++)
                {
                    if (keys[i] == savedRegion)
                    {
                        m_RegionDropdown.value = i;
                        break;
                    }
                }
            }

            // The listener is attached only after restoring the saved value so restoring does not
            // trigger a reconnect.
            m_RegionDropdown.onValueChanged.AddListener(RegionSwitch);
        }

        private void InitListeners()
        {
            m_ConnectButton.onClick.AddListener(() => TryConnect());

            // Both of these buttons write the same address into the IP field and then call
            // TryConnect, which connects to CurrentIP.
            m_ConnectEuropeButton.onClick.AddListener(() =>
            {
                m_IPAddressField.text = "192.168.1.6";
                TryConnect();
            });

            m_ConnectLocalButton.onClick.AddListener(() =>
            {
                m_IPAddressField.text = "192.168.1.6";
                TryConnect();
            });

            // Each game-mode handler stores the GameMode assigned inside it, readies the player in
            // the Steam lobby, closes the selector and flips the ready image. By that code, the
            // button found under the BattleRoyale path stores Bomb, and the one under the Bomb
            // path stores BattleRoyale.
            m_BattleRoyaleGameModeButton.onClick.AddListener(() =>
            {
                Debug.Log("Clicked Bomb Game Mode!");
                m_MatchmakingSettings.GameMode = GameMode.Bomb;
                m_SteamLobby.ReadyUp(true);
                CloseGameModeSelectorScreen();
                ToggleReadyImage();
            });

            m_BrawlGameModeButton.onClick.AddListener(() =>
            {
                Debug.Log("Clicked Nrawl Game Mode!");
                m_MatchmakingSettings.GameMode = GameMode.Brawl;
                m_SteamLobby.ReadyUp(true);
                CloseGameModeSelectorScreen();
                ToggleReadyImage();
            });

            m_BombGameModeButton.onClick.AddListener(() =>
            {
                Debug.Log("Clicked BattleRoyale Game Mode!");
                m_MatchmakingSettings.GameMode = GameMode.BattleRoyale;
                // Only this handler checks that Steam is initialised before readying up.
                if (SteamManager.Initialized)
                {
                    m_SteamLobby.ReadyUp(true);
                }
                CloseGameModeSelectorScreen();
                ToggleReadyImage();
            });

            m_StartButton.onClick.AddListener(ReadyUp);

            m_LeaveGroupButton.onClick.AddListener(LeaveGroup);

            // Add gear the be sent to other players in party
            m_LocalPlayerGear.AddOnAttachedGearAction(OnAddedGear);
        }

        /// <summary>
        /// Takes the static Steam lobby offline and drops it, so the next Start creates a fresh
        /// one, and marks the match as not networked.
        /// </summary>
        public static void GoOffline()
        {
            if (m_SteamLobby != null)
            {
                m_SteamLobby.GoOffline();
                m_SteamLobby = null;
            }
            IsNetworkMatch = false;
        }

        private void MatchModeSwitch(int newMatchMode)
        {
            // The option text, not the index, names the mode, because hidden modes shift indices.
            // The choice is pushed to the Steam lobby and saved.
            string strMode = m_MatchModeDropdown.options[newMatchMode].text;
            m_MatchmakingSettings.MatchMode = (MatchMode)Enum.Parse(typeof(MatchMode), strMode);
            Debug.Log("Changing matchmode to: " + m_MatchmakingSettings.MatchMode);

            if (m_SteamLobby != null)
            {
                m_SteamLobby.UpdateMatchMode();
            }
            PlayerPrefs.SetString(TABGKeys.MATCHMODE_KEY, m_MatchmakingSettings.MatchMode.ToString());
            PlayerPrefs.Save();
        }

        private void RegionSwitch(int newRegion)
        {
            // A programmatic change made through SetRegion is swallowed once here. Otherwise the
            // status is reset, the region at that index in dictionary order is selected, a new
            // client connects and the choice is saved by name.
            if (m_DontRegionCallback)
            {
                m_DontRegionCallback = false;
                return;
            }
            ResetPlayersOnline();

            m_currentRegion = _regionIPDic.ToArray()[newRegion].Key;
            string ip = GetRegionIP(m_currentRegion);
            Debug.Log("Changing IP To: " + ip);

            TryConnect();
            PlayerPrefs.SetString(TABGKeys.REGION_KEY, m_RegionDropdown.options[newRegion].text);
            PlayerPrefs.Save();
            if (m_SteamLobby != null)
            {
                m_SteamLobby.UpdateRegion();
            }
        }

        private void Update()
        {
            // Calls Run on the current client every frame. Before the first TryConnect there is no
            // client and nothing runs.
            if (Client != null)
            {
                Client.Run();
            }
        }

        private void OnDestroy()
        {
            // Disposes the Steam callback registered in InitReferences so that it is not called on
            // a destroyed component.
            m_TicketResponseCallback.Dispose();
        }

        public void TryConnect(string region, Action callback = null)
        {
            // Enum.Parse throws on an unknown region name. The region is changed and connected
            // without touching the dropdown.
            m_currentRegion = (Region)Enum.Parse(typeof(Region), region);
            TryConnect(callback);
        }

        private void TryConnect()
        {
            TryConnect(null);
        }

        private void ResetPlayersOnline()
        {
            m_NumberOfPlayersOnRegionText.text = "CONNECTING TO REGION";
            // Marks this component as not connected until ConnectedToRegion is called.
            m_Connected = false;
        }

        public void ConnectedToRegion()
        {
            m_NumberOfPlayersOnRegionText.text = "CONNECTED TO REGION";
            m_Connected = true;
        }

        public void UpdatePlayersOnline(int players)
        {
            m_NumberOfPlayersOnRegionText.text = players.ToString() + " PLAYERS LOOKING FOR GAMES";
        }

        /// <summary>
        /// Tears down the existing client before building a new one, so only one client is live.
        /// ShowGameLobby and any callback run when the new client reaches the lobby;
        /// OnConnectionFailed runs when it cannot.
        /// </summary>
        private void TryConnect(Action callback)
        {
            string ip = CurrentIP;
            Debug.Log("Making a connection attempt!");

            if (Client != null)
            {
                Client.loadBalancingPeer.Disconnect();
                Client.loadBalancingPeer.StopThread();
            }

            Client = new PhotonLoadBalancingClient(this, ip);
            Client.AddOnConnectedToLobbyAction(ShowGameLobby);
            Client.AddOnConnectectionToLobbyFailed(OnConnectionFailed);
            if (callback != null)
            {
                Client.AddOnConnectedToLobbyAction(callback);
            }

            Client.StartClient();

            // Only in the editor is the peer's disconnect timeout raised this high.
            if (Application.isEditor)
            {
                Client.loadBalancingPeer.DisconnectTimeout = 1000000;
            }

            Debug.Log("Trying to connect...");
        }

        /// <summary>
        /// Returns early when already initialised or when the client is not in a room. Otherwise it
        /// starts the timeout, packs the init payload and sends it as a custom operation;
        /// HandlePlayerRoomInit handles the reply.
        /// </summary>
        public void RequestInit()
        {
            if (m_Inited)
            {
                Debug.LogError("Already inited!");
                return;
            }

            if (Client.CurrentRoom == null)
            {
                return;
            }

            // If no accepted reply arrives within TIMEOUT_AFTER_SECONDS, TimeOut starts a retry.
            // OnJoinedRoom stops this hook once the reply is accepted.
            StartTimeOutHook(TIMEOUT_AFTER_SECONDS, TimeOut);

            HideLobbyUI();

            string ticket = GetTicket();

            // Clamped so the member count fits in a byte and is never below 1.
            byte numberOfMembers = (byte)(Mathf.Clamp(m_SteamLobby.NumberOfMembers, 1, 255));

            // Without Steam, this client always counts as the group's master.
            bool isMaster = SteamManager.Initialized ? m_SteamLobby.IsMaster : true;
            ulong loginKey = m_SteamLobby.CurrentLobby.m_SteamID;
            // A rejoin reuses the key saved by the previous session when one exists; otherwise the
            // current Steam lobby id is the key. Either way it is saved for a later rejoin.
            if (m_Rejoining && LastLoginKey != 0)
            {
                loginKey = LastLoginKey;
            }
            LastLoginKey = loginKey;


            // Refreshes PlayerGearData and the lobby's copy before the gear indices are read for
            // the payload.
            OnAddedGear();
            int[] allGear = m_LocalPlayerGear.GetAllGearIndices();

            Debug.Log("Requesting Init! " + Client.UserId + " GraveStone Text: " + GraveStoneText);
            // The buffer is twice the character count of the four strings plus 14, plus 4 per gear
            // entry. The MemoryStream cannot grow past this array, and the whole array, including
            // any unwritten tail, is sent. With ASCII text, "Robin", a 10-character user id, an
            // empty gravestone, a 2048-character ticket and 3 gear entries, the buffer is 4152
            // bytes but the writes fill 2095.
            byte[] param = new byte[2 * (PlayerName.Length + Client.UserId.Length + ticket.Length + GraveStoneText.Length) + (4 + allGear.Length * 4) + 1 + 8 + 1];
            using (MemoryStream m = new MemoryStream(param))
            {
                using (BinaryWriter w = new BinaryWriter(m))
                {
                    // Field order here is the wire order: name, user id, gravestone text, login
                    // key, master flag, member count, gear count and indices, ticket, rejoin flag.
                    // BinaryWriter prefixes each string with its 7-bit encoded length.
                    w.Write(PlayerName);
                    w.Write(Client.UserId);
                    w.Write(GraveStoneText);
                    w.Write(loginKey);
                    w.Write(isMaster);
                    w.Write(numberOfMembers);


                    // WRITE GEAR
                    w.Write(allGear.Length);
                    foreach (int gear in allGear)
                    {
                        w.Write(gear);
                    }

                    w.Write(ticket);
                    w.Write(m_Rejoining);

                }
            }

            // The payload goes in parameter 18, next to a fixed byte in parameter 19, and is sent
            // reliably as operation 212.
            var customOp = new Dictionary<byte, object> { { (byte)19, (byte)202 }, { (byte)18, param } };

            Client.loadBalancingPeer.OpCustom((byte)212, customOp, true);


        }

        private void AddMapToBlackList(string mapID)
        {
            // Receives room names, because RetryMatchmaking passes the current room's name.
            m_MapBlackList.Add(mapID);
        }

        /// <summary>
        /// A group of more than one cannot stay on SOLO, so the mode becomes SQUAD and SOLO is
        /// hidden. Other modes pass through unchanged, and SetMatchMode then selects the result in
        /// the dropdown.
        /// </summary>
        public void ValidateMatchMode()
        {
            int numberOfGroupMembers;
            if (m_SteamLobby == null)
            {
                numberOfGroupMembers = 1;
            }
            else
            {
                numberOfGroupMembers = m_SteamLobby.NumberOfMembers;
            }

            MatchMode validMatchMode = m_MatchmakingSettings.MatchMode;
            switch (m_MatchmakingSettings.MatchMode)
            {
                case MatchMode.SOLO:
                    if (numberOfGroupMembers > 1)
                    {
                        validMatchMode = MatchMode.SQUAD;
                        ExcludeMatchModeFromDropDown(MatchMode.SOLO);
                    }
                    break;
                case MatchMode.SQUAD:
                    break;
            }

            SetMatchMode(validMatchMode);
        }

        private void OnAddedGear()
        {
            // Serialises the gear indices as comma-separated text and pushes it to the Steam lobby
            // when one exists; for example, {3, 7, 12} becomes "3,7,12".
            string[] strInt = Array.ConvertAll<int, string>(GetUserGear(), (g) => { return g.ToString(); });
            PlayerGearData = string.Join(",", strInt);
            if (m_SteamLobby != null)
            {
                m_SteamLobby.UpdateGear(PlayerGearData);
            }
        }

        public void InviteFriendToGame(Steamworks.CSteamID id)
        {
            m_SteamLobby.InviteFriend(id);
        }

        public void SearchForFriends(Action<List<Steamworks.CSteamID>> a)
        {
            m_SteamLobby.GetFriendsPlayingTABG(a);
        }

        public void ForceJoinRoom(string roomName)
        {
            Debug.Log("Force joining room: " + roomName);
            // Joins the named room directly, without SearchForMatch and its blacklist.
            Client.JoinRoom(roomName);
        }

        private void HideLobbyUI()
        {
        }

        /// <summary>
        /// If not in the lobby yet, retries itself once in the lobby or after 10 seconds;
        /// m_WaitingForGame blocks repeated searches.
        /// </summary>
        public void StartGame()
        {
            if (m_WaitingForGame)
            {
                return;
            }

            if (Client.State != ClientState.JoinedLobby)
            {
                if (m_WaitingCoroutine != null)
                {
                    StopCoroutine(m_WaitingCoroutine);
                }
                m_WaitingCoroutine = StartCoroutine(WaitForThen(() => Client.State == ClientState.JoinedLobby, StartGame));
                return;
            }
            // Set before searching so that a second press while the join is pending returns early.
            // Readiness is cleared and the lobby hidden before the search starts.
            m_WaitingForGame = true;
            m_SteamLobby.ReadyUp(false);
            m_SteamLobby.HideLobby();
            SearchForMatch();
        }

        private void SearchForMatch()
        {
            Debug.Log("Searching for match");
            // A fresh search is never a rejoin, so the flag is cleared before asking the client
            // for the first fitting room for the whole group.
            m_Rejoining = false;
            int numberOfGroupMembers = m_SteamLobby.NumberOfMembers;
            Client.JoinFirstRoom(numberOfGroupMembers, m_MatchmakingSettings, m_MapBlackList);
        }

        /// <summary>
        /// Skips the current room in later searches, reconnects with a new client and reactivates
        /// the Steam lobby. After the tenth round the player is told matchmaking failed and sent
        /// back to the menu; otherwise the search runs again one real-time second later.
        /// </summary>
        private IEnumerator RetryMatchmaking()
        {
            Room currentRoom = Client.CurrentRoom;
            if (currentRoom != null)
            {
                string roomName = currentRoom.Name;
                AddMapToBlackList(roomName);
            }

            TryConnect();
            if (m_SteamLobby != null)
            {
                m_SteamLobby.IsActive = true;
            }

            m_NumberOfConnectionAttempts++;
            if (m_NumberOfConnectionAttempts >= NUMBER_OF_MAX_ATTEMPTS)
            {
                GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(ErrorMessages.MATCHMAKING_FAILED, ReloadScene.LoadMenuSceneNow);
                yield break;
            }
            yield return new WaitForSecondsRealtime(1);
            Debug.Log("Trying to join match attempt: " + m_NumberOfConnectionAttempts);
            SearchForMatch();
        }

        public void OnStartSearching()
        {
            // Plays the animation on a child of the start button while searching.
            m_StartButton.transform.GetComponentInChildren<CodeAnimationTABG>().Play();
        }

        /// <summary>
        /// Ends a search: marks the player not ready, hides the ready image and lets StartGame run
        /// again.
        /// </summary>
        public void OnStoppedSearching()
        {
            Debug.Log("OnStoppedSearching");
            m_SteamLobby.ReadyUp(false);
            m_StartButton.transform.Find("ReadyImage").GetComponent<Image>().enabled = false;
            m_WaitingForGame = false;
        }

        public void SetLeaveLobbyButtonActive(bool active)
        {
            m_LeaveGroupButton.gameObject.SetActive(active);
        }

        private void ReadyUp()
        {
            // Works only in the lobby state. A Steam lobby master chooses a game mode first, other
            // members toggle their ready state, and without Steam the selector opens after the
            // image toggles.
            if (Client.State != ClientState.JoinedLobby)
            {
                GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(ErrorMessages.STILL_CONNECTING_TO_MASTER);
                return;
            }

            if (SteamManager.Initialized && m_SteamLobby.IsMaster)
            {
                OpenGameModeSelectorScreen();
                return;
            }

            bool goReady = ToggleReadyImage();

            if (SteamManager.Initialized)
            {
                m_SteamLobby.ReadyUp(goReady);
            }
            else
            {
                OpenGameModeSelectorScreen();
            }
        }

        /// <summary>
        /// Flips the ready image and returns its new visibility, which ReadyUp reports as the ready
        /// state.
        /// </summary>
        private bool ToggleReadyImage()
        {
            Image readyImage = m_StartButton.transform.Find("ReadyImage").GetComponent<Image>();
            bool currentlyEnabled = readyImage.enabled;
            readyImage.enabled = !currentlyEnabled;
            return !currentlyEnabled;
        }

        private void OpenGameModeSelectorScreen()
        {
            m_GameModeSelectorObject.SetActive(true);
        }

        private void CloseGameModeSelectorScreen()
        {
            m_GameModeSelectorObject.SetActive(false);
        }

        private void LeaveGroup()
        {
            m_SteamLobby.LeaveLobby();
        }

        private void ShowGameLobby()
        {
            // Runs when the client reaches the lobby: creates a Steam lobby if the player is not
            // in one, otherwise refreshes the current one.
            if (!m_SteamLobby.IsInsideLobby)
            {
                m_SteamLobby.CreateLobby();
            }
            else
            {
                Debug.Log("Still in lobby: " + m_SteamLobby.CurrentLobby);
                m_SteamLobby.Refresh();
            }
        }

        private void OnTicketResponse(Steamworks.GetAuthSessionTicketResponse_t param)
        {
            // Accepts the first successful response for a handle this class requested. It stores
            // that buffer as the ticket, drops the other pending requests and hands the hex ticket
            // to the waiting connect action. Responses after a ticket is held, failed results and
            // unknown handles are ignored.
            if (m_HasTicket)
            {
                return;
            }

            var handle = param.m_hAuthTicket.m_HAuthTicket;

            Debug.Log("OnTicketResponse: " + param.m_eResult + " Ticket: " + handle);

            if (param.m_eResult == Steamworks.EResult.k_EResultOK) // If we have authenticated the user with Steam
            {
                if (!m_RequestedSteamTickets.ContainsKey(handle)) // If we didnt request this ticket..... requested my ticket
                {
                    Debug.LogError("Ticket Requests does not contain ticket with ID Expecting since client does not have a ticket yet... TICKET ID: " + handle);
                    return;
                }

                byte[] data = m_RequestedSteamTickets[handle];
                m_SteamTicket = new KeyValuePair<uint, byte[]>(handle, data);
                m_HasTicket = true;
                m_RequestedSteamTickets.Clear();

                string ticket = GetTicket();

                m_OnConnectAction.Invoke(ticket);
            }
        }

        public bool CheckRejoiningFailed()
        {
            // Returns true at most once per rejoin attempt: it shows the failure message and
            // clears the flag, so the next check returns false.
            if (m_Rejoining)
            {
                GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(ErrorMessages.REJOIN_FAILED);
                m_Rejoining = false;
                return true;
            }
            return false;
        }

        public void OnJoinedRoom()
        {
            // Stops the pending init timeout so that an accepted init does not lead to a retry.
            if (m_TimeOutHook != null)
            {
                StopCoroutine(m_TimeOutHook);
            }
            m_TimeOutHook = null;
        }

        public void CreateRoom()
        {
            // Shows a busy message when the client refuses to create a room with the current
            // settings.
            m_SteamLobby.GetPhotonIDsOfMembers();
            if (!Client.CreateRoom(m_MatchmakingSettings))
            {
                GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(ErrorMessages.SERVERS_BUSY);
            }
        }

        private void StartTimeOutHook(float time, Action a)
        {
            // Keeps a single timeout running: an earlier hook is stopped before the new one
            // starts.
            if (m_TimeOutHook != null)
            {
                StopCoroutine(m_TimeOutHook);
            }
            m_TimeOutHook = StartCoroutine(TimeOutHook(time, a));
        }

        private IEnumerator TimeOutHook(float t, Action a = null)
        {
            // Counts unscaled frame time, so a changed Time.timeScale does not stretch the wait; a
            // is called once the total passes t.
            float counter = 0;
            while (counter <= t)
            {
                counter += Time.unscaledDeltaTime;
                yield return null;
            }
            Debug.LogError("Time Out");
            if (a != null)
            {
                a();
            }
        }

        private void TimeOut()
        {
            // Stops any pending hook first, so a rejection handled in HandlePlayerRoomInit does
            // not also fire the timeout and start a second retry.
            if (m_TimeOutHook != null)
            {
                StopCoroutine(m_TimeOutHook);
            }
            StartCoroutine(RetryMatchmaking());
        }

        public void HandlePlayerRoomInit(EventData data)
        {
            // Handles the server's reply to RequestInit. Events addressed to another user or sent
            // by this user are dropped; a missing receiver or sender parameter skips that check.
            if (m_Inited)
            {
                return;
            }

            string receiver = string.Empty;
            string sender = string.Empty;
            if (data.Parameters.ContainsKey((byte)14))
            {
                receiver = (string)data.Parameters[(byte)14];
            }
            if (data.Parameters.ContainsKey((byte)15))
            {
                sender = (string)data.Parameters[(byte)15];
            }

            if (!string.IsNullOrEmpty(receiver))
            {
                // Package is not to us, sent only to us since we are AA, but is just a filler
                if (receiver != Client.UserId)
                {
                    return;
                }
            }

            if (!string.IsNullOrEmpty(sender))
            {
                // Package is not for us, sent from us
                if (sender == Client.UserId)
                {
                    return;
                }
            }

            // Parameter 17 must hold a byte array or the cast throws. The reply starts with one
            // response byte, after an optional Container byte; an accepted reply then carries the
            // actor index, the group index and two strings, the second naming the target user.
            byte[] b = (byte[])data.Parameters[(byte)17];
            Debug.Log("Size of init data: " + b.Length);
            MemoryStream m = new MemoryStream(b);
            using (BinaryReader r = new BinaryReader(m))
            {
                ServerResponse response = (ServerResponse)r.ReadByte();

                // A Container byte wraps the real response, so one more byte is read in that case.
                if (response == ServerResponse.Container)
                {
                    response = (ServerResponse)r.ReadByte();
                }

                // Any reply other than Accepted leads to TimeOut and a retry that blacklists this
                // room. A SquadDontFit reply also carries players in room, squad size and reserved
                // slots as three bytes, which are only logged.
                if (response != ServerResponse.Accepted)
                {
                    Debug.LogError("Not accepted by server! " + response);
                    if (response == ServerResponse.SquadDontFit)
                    {
                        byte numberOfPlayers = r.ReadByte();
                        byte squadSize = r.ReadByte();
                        byte reservedSlots = r.ReadByte();

                        Debug.Log("Squad did not fit, server data: PLayers in room: " + numberOfPlayers + " Squad size: " + squadSize + " Reserved: " + reservedSlots);
                    }
                    TimeOut();
                    return;
                }

                string roomID = Client.CurrentRoom.Name;
                // The Steam lobby is told of the room before the target check, so this runs for
                // every accepted reply that passed the filters above.
                m_SteamLobby.JoinedRoom(roomID);
                Debug.Log("GAME MODE: " + Client.CurrentRoom.CustomProperties[TABGKeys.GAMEMODE_KEY]);
                byte assignedActorNumber = r.ReadByte();
                byte assignedGroupNumber = r.ReadByte();
                string g = r.ReadString();
                string target = r.ReadString();

                // Only the reply naming this client stores the indices, stops the timeout and
                // loads the scene.
                if (target == Client.UserId)
                {
                    if (m_Inited)
                    {
                        Debug.LogError("Already inited!");
                        return;
                    }
                    m_Inited = true;
                    OnJoinedRoom();
                    Debug.Log("Init Request OK: New index: " + assignedActorNumber);
                    PlayerIndex = assignedActorNumber;
                    GroupIndex = assignedGroupNumber;
                    LoadGameScene();
                }
            }
        }

        public string[] GetTeamMates()
        {
            return m_SteamLobby.GetPhotonIDsOfMembers();
        }

        public void SetGraveStoneText(string text)
        {
        }

        public void SteamLobbyChanged(string textToDisplay)
        {
            m_PlayersInLobbyText.text = textToDisplay;
        }

        public void SteamLobbyGearChanged(List<SteamPlayerWrapper> otherPlayers)
        {
            // Logs each member's gear and forwards the list to the PlayerVisibility found in
            // InitReferences.
            foreach (var player in otherPlayers)
            {
                Debug.Log("Player: " + player.PlayerName + " Is changing gear! " + player.GearData);
            }
            m_VisiblePlayers.MembersUpdated(otherPlayers);
        }

        private static string ByteArrayToString(byte[] ba)
        {
            // Writes two lower-case hex digits per byte; for example, {0x0A, 0xFF} gives "0aff".
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        public string GetUserID()
        {
            return Client.UserId;
        }

        public int[] GetUserGear()
        {
            return m_LocalPlayerGear.GetAllGearIndices();
        }

        private void LoadGameScene() // Loads scene defined in room properties
        {
            GameMode gameMode;
            // The room's game-mode property must hold a boxed byte, because unboxing any other
            // type throws InvalidCastException. With no property the mode is BattleRoyale.
            if ((Client.CurrentRoom.CustomProperties).ContainsKey(TABGKeys.GAMEMODE_KEY))
            {
                gameMode = (GameMode)((byte)Client.CurrentRoom.CustomProperties[TABGKeys.GAMEMODE_KEY]);

            }
            else
            {
                gameMode = GameMode.BattleRoyale;
            }

            switch (gameMode)
            {
                case GameMode.BattleRoyale:
                    SceneManager.LoadScene(1);
                    break;
                case GameMode.Brawl:
                    // Brawl maps are chosen by index from the room's map property, defaulting to
                    // 0, and resolved to a scene through BrawlSceneDatabase.
                    byte sceneIndex = 0;
                    if (Client.CurrentRoom.CustomProperties.ContainsKey(TABGKeys.MAP_KEY))
                    {
                        sceneIndex = (byte)Client.CurrentRoom.CustomProperties[TABGKeys.MAP_KEY];
                    }
                    SceneManager.LoadScene(BrawlSceneDatabase.Instance.GetSceneFromIndex(sceneIndex));
                    break;
                case GameMode.Test:
                    SceneManager.LoadScene("TABG_CS");
                    break;
                case GameMode.Bomb:
                    SceneManager.LoadScene("DevTest");
                    break;
                // Any other game mode loads nothing, and the player stays in the menu.
                default:
                    break;
            }
        }

        private void OnApplicationQuit()
        {
            // Disconnects on quit; Disconnect does nothing before a client exists.
            Disconnect();
        }

        public void Disconnect()
        {
            if (Client == null)
            {
                return;
            }
            Client.loadBalancingPeer.Disconnect();
            Client.loadBalancingPeer.StopThread();
        }

        public static void StopNetworkThread()
        {

        }



        #region Sentry service
        static Thread networkThread;

        private void KeepInTouchNetworkThread()
        {
            networkThread = new Thread(new ThreadStart(NetworkService));
            networkThread.Start();
        }

        private void NetworkService()
        {
            Debug.Log("Keeping in touch..");
            while (true)
            {
                Client.Service();
            }
        }
        #endregion

        /// <summary>
        /// A failed lobby connection clears ready state, waiting and the connected flag so the player can search again.
        /// </summary>
        private void OnConnectionFailed(ConnectionError error)
        {
            Debug.Log("Connection fail: " + error);
            string errorMessage = GetErrorMesssage(error);
            GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(errorMessage);
            m_SteamLobby.ReadyUp(false);
            m_WaitingForGame = false;
            m_Connected = false;
        }

        private string GetErrorMesssage(ConnectionError e)
        {
            // Maps each connection error to the message OnConnectionFailed shows; unlisted values
            // fall back to "Error".
            switch (e)
            {
                case ConnectionError.None:
                    return "Unknown Error";
                case ConnectionError.Master:
                    return "Cannot Connect To Landfall Servers...";
                case ConnectionError.RoomJoin:
                    return "Error Joining Server...";
                case ConnectionError.ServerBusy:
                    return "Servers Are Too Busy";
                default:
                    return "Error";
            }
        }



    }
}
