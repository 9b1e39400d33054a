/*
 * Gives an object a WatcherIndex registered with the shared PhotonServerHandler and sends
 * projectile sync requests under that index. The index comes from an inspector preset, from the
 * parent NetworkPlayer plus a PublicInt offset, or from an outside call to Init. Each Call method
 * packs a payload whose first byte is a SyncProjectileDataType, followed by little-endian values
 * from BinaryWriter, and hands it to RequestAction. RequestAction sends it only if this instance
 * has control or anyoneCanCall is set. The DoStuffWith methods pass received values on to the
 * public Action fields.
 */
using System;
using System.IO;

using UnityEngine;
using UnityEngine.Events;


namespace Landfall.Network
{
    public class ProjectileSyncWatcher : MonoBehaviour
    {
        /// <summary>
        /// Zero means no preset; any other value makes InitReferences register the watcher through
        /// PresetInit.
        /// </summary>
        [SerializeField] int m_PresetWatcherIndex = 0;

        [SerializeField] UnityEvent ActionEvent;
        /// <summary>
        /// Gates sending in DoStuff, RequestAction and OnDestroy.
        /// </summary>
        public bool m_HasControl = false;

        /// <summary>
        /// Lets RequestAction send without control. DoStuff and OnDestroy ignore it.
        /// </summary>
        public bool anyoneCanCall;

        public int WatcherIndex { get; private set; }
        /// <summary>
        /// Static, so all watchers share one handler; Init fetches the current one, InitReferences
        /// only when none is set.
        /// </summary>
        static PhotonServerHandler m_ServerHandler;

        /// <summary>
        /// Set by PresetInit and Init, and only Init checks it. LocalInit leaves it false, so a
        /// later Init still runs.
        /// </summary>
        bool m_Inited;
        

        private void Start()
        {
            // A Curse component means the watcher derives its index from the owning player; this
            // runs before InitReferences, which is fine because Init fetches the handler itself.
            if (GetComponent<Curse>())
            {
                InitWithBlessing();
            }
            InitReferences();
        }

        public void InitWithBlessing()
        {
            // Example: player Index 3 with publicInt 0 gives 3 + 1 × 10000 = 10003, and publicInt
            // 2 gives 30003. Each PublicInt value gets its own block of 10000 as long as player
            // indices stay below that.
            int index = GetComponentInParent<NetworkPlayer>().Index;

            index += (GetComponent<PublicInt>().publicInt + 1) * 10000;



            // Control is read from the HasControl on the root object, not from this object.
            HasControl hc = transform.root.GetComponent<HasControl>();

            Init(index, hc.hasControl);
        }

        void InitReferences()
        {
            // Fills the shared handler only when it is still unset. Init overwrites it
            // unconditionally.
            if(m_ServerHandler == null)
            {
                m_ServerHandler = PhotonServerHandler.instance;
            }

            if (m_PresetWatcherIndex != 0)
            {
                PresetInit();
            }
        }
        /// <summary>
        /// Preset watchers always take control before registering.
        /// </summary>
        void PresetInit()
        {
            WatcherIndex = m_PresetWatcherIndex;
            m_HasControl = true;
            m_ServerHandler.AddSyncWatcher(this);
            m_Inited = true;
        }
        /// <summary>
        /// Sets the index and control without registering with the handler or marking the watcher
        /// inited.
        /// </summary>
        public void LocalInit(int index)
        {
            WatcherIndex = index;
            m_HasControl = true;
        }
        public void Init(int index, bool control)
        {
            // A repeated call logs and keeps the first index and control.
            if (m_Inited)
            {
                Debug.Log("SYncWatcher already inited!");
                return;
            }
            
            WatcherIndex = index;
            m_HasControl = control;

            m_ServerHandler = PhotonServerHandler.instance;
            m_ServerHandler.AddSyncWatcher(this);

            m_Inited = true;
            
           
        }        

        void TestFunctions()
        {
            CallDoActionEvent();
            CallDoStuffWithBool(true);
            CallDoStuffWithFloat(5);
            CallDoStuffWithVector3(new Vector3(1, 4, 123));
            CallDoStuffWithInt(1337);

            // Both rigidbody calls receive null here, so they return before sending anything.
            CallDoStuffWithRig(null);
            CallDoStuffWithRigAndVector3(null, new Vector3(1, 2, 3));
        }

        /// <summary>
        /// With networkForce, ActionEvent runs locally and nothing is sent. Otherwise only a
        /// controlling instance sends, with an empty payload.
        /// </summary>
        public void DoStuff(bool networkForce = false, bool everyone = false, bool includeSelf = true)
        {
            if (networkForce)
            {
                ActionEvent?.Invoke();
                return;
            }

            if (m_HasControl)
            {
                m_ServerHandler.ClientRequestProjectileSyncEvent(WatcherIndex, false, new byte[0],everyone,includeSelf);
            }
        }
        public void WriteLog()
        {
            Debug.LogError($"Stuff was done on projectile: {WatcherIndex} Control: {m_HasControl}");
        }            

        private void OnDestroy()
        {
           

            if (m_ServerHandler == null)
            {
                return;
            }

            // The destroy request passes true where every other request passes false, with a null
            // payload, to everyone including self.
            if (m_HasControl)
            {
                m_ServerHandler.ClientRequestProjectileSyncEvent(WatcherIndex, true, null,true,true);
            }
            // Only a negative WatcherIndex is removed from the handler here.
            if (WatcherIndex < 0)
            {
                m_ServerHandler.RemoveSyncWatcher(WatcherIndex);
            }          
            
            
            
        }

        /// <summary>
        /// Single send gate for every Call method below.
        /// </summary>
        void RequestAction(byte[] addData, bool everyone = false, bool includeSelf = true)
        {
            if (m_HasControl || anyoneCanCall)
            {
                m_ServerHandler.ClientRequestProjectileSyncEvent(WatcherIndex, false, addData, everyone, includeSelf);
            }
        }

        //Do a simple doactionevent with no sync type
        public void CallDoActionEvent(bool everyone = false, bool includeSelf = true)
        {
            // The payload is one byte left at its default, with no value after it.
            RequestAction(new byte[1], everyone, includeSelf);
        }
        public void DoActionEvent()
        {
            Debug.Log("Doing stuff...");
        }

        //Send a bool
        public void CallDoStuffWithBool(bool syncedBool)
        {
            // A call with only the bool binds to this overload, because C# prefers the candidate
            // that needs no omitted optional arguments.
            CallDoStuffWithBool(syncedBool, false, true);
        }
        public void CallDoStuffWithBool(bool syncedBool, bool everyone = false, bool includeSelf = true)
        {
            SyncProjectileDataType datatype = SyncProjectileDataType.Bool;
            // Two bytes: the type byte, then 1 for true or 0 for false.
            byte[] b = new byte[] { (byte)datatype, (syncedBool) ? (byte)1 : (byte)0 };
            RequestAction(b, everyone, includeSelf);
        }
        public void DoStuffWithBool(bool syncedBool)
        {
            Debug.Log("Doing stuff BOOL..." + syncedBool.ToString());

            DoStuffWithBoolAction?.Invoke(syncedBool);
        }


        //Send a int
        public void CallDoStuffWithInt(int syncedInt, bool everyone = false, bool includeSelf = true)
        {
            SyncProjectileDataType datatype = SyncProjectileDataType.Int;

            // One type byte plus a four-byte int. For 1337, which is 0x539, the bytes are the
            // type, then 0x39, 0x05, 0, 0. A MemoryStream over a fixed array cannot grow, so the
            // size must match what is written.
            byte[] data = new byte[5];

            using (MemoryStream memStream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(memStream))
                {
                    writer.Write((byte)datatype);
                    writer.Write(syncedInt);
                }
            }

            RequestAction(data, everyone, includeSelf);
        }
        public void DoStuffWithInt(int syncedInt)
        {
            DoStuffWithIntAction?.Invoke(syncedInt);
        }


        //Send a float
        public void CallDoStuffWithFloat(float syncedFloat, bool everyone = false, bool includeSelf = true)
        {
            SyncProjectileDataType datatype = SyncProjectileDataType.Float;
            // One type byte plus a four-byte IEEE single.
            byte[] data = new byte[5];

            using (MemoryStream memStream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(memStream))
                {
                    writer.Write((byte)datatype);
                    writer.Write(syncedFloat);
                }
            }
            RequestAction(data, everyone, includeSelf);
        }
        public void DoStuffWithFloat(float syncedFloat)
        {
            Debug.Log("Doing stuff FLOAT..." + syncedFloat);

            if(DoStuffWithFloatAction != null)
            {
                DoStuffWithFloatAction.Invoke(syncedFloat);
            }
         
        }

        //Send a Vector3
        public void CallDoStuffWithVector3(Vector3 syncedVector, bool everyone = false, bool includeSelf = true)
        {
            SyncProjectileDataType datatype = SyncProjectileDataType.Vector3;
            // 13 = 1 + 3 × 4, written in x, y, z order.
            byte[] data = new byte[13];

            using (MemoryStream memStream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(memStream))
                {
                    writer.Write((byte)datatype);
                    writer.Write(syncedVector.x);
                    writer.Write(syncedVector.y);
                    writer.Write(syncedVector.z);
                }
            }
            RequestAction(data, everyone, includeSelf);
        }
        public void DoStuffWithVector3(Vector3 syncedVector)
        {
           
            if(DoStuffWithVector3Action != null)
            {
                DoStuffWithVector3Action.Invoke(syncedVector);
            }
        }

        //Send 2 Vector3



        public void CallDoStuffWithTwoVector3(Vector3 syncedVector, Vector3 syncedVector2, bool everyone = false, bool includeSelf = true)
        {
            SyncProjectileDataType datatype = SyncProjectileDataType.Vector3Vector3;
            // 25 bytes: the type byte, then both vectors as x, y, z floats in argument order.
            byte[] data = new byte[1 + 12 * 2];
            using (MemoryStream memStream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(memStream))
                {
                    writer.Write((byte)datatype);
                    writer.Write(syncedVector.x);
                    writer.Write(syncedVector.y);
                    writer.Write(syncedVector.z);

                    writer.Write(syncedVector2.x);
                    writer.Write(syncedVector2.y);
                    writer.Write(syncedVector2.z);
                }
            }

            RequestAction(data, everyone, includeSelf);
        }
        public void DoStuffWithTwoVector3(Vector3 syncedVector, Vector3 syncedVector2)
        {
        }


        //Body

        public void CallDoStuffWithRig(Rigidbody syncedRigidbody, bool everyone = false, bool includeSelf = true)
        {
            SyncProjectileDataType datatype = SyncProjectileDataType.RigidBody;
            // Leaves one byte each for Player and Index after the type byte. A wider write would
            // overrun the fixed stream and throw.
            byte[] data = new byte[1 + 2];

            // A null rigidbody, or one without RigidBodyIndex, sends nothing. The second case also
            // logs an error.
            if(syncedRigidbody == null)
            {
                return;
            }

            RigidBodyIndex rigIndex = syncedRigidbody.GetComponent<RigidBodyIndex>();

            if (rigIndex == null)
            {
                Debug.LogError("Tyvärr Bengt, wigidbody har ingen RIgidBodyIndex");
                return;
            }

            using (MemoryStream memStream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(memStream))
                {
                    writer.Write((byte)datatype);

                    
                    writer.Write(rigIndex.Player);                   
                    writer.Write(rigIndex.Index);

                }
            }
            RequestAction(data, everyone, includeSelf);
        }
        public void DoStuffWithRig(Rigidbody syncedRigidbody)
        {
        }

        public void CallDoStuffWithRigAndVector3(Rigidbody syncedRigidbody, Vector3 syncedVector2, bool everyone = false, bool includeSelf = true)
        {
            SyncProjectileDataType datatype = SyncProjectileDataType.RigidBodyVector3;
            // 15 bytes: type, Player, Index, then the vector's x, y, z.
            byte[] data = new byte[1 + 12 + 2];

            if (syncedRigidbody == null)
            {
                return;
            }
            RigidBodyIndex rigIndex = syncedRigidbody.GetComponent<RigidBodyIndex>();

            if (rigIndex == null)
            {
                Debug.LogError("Tyvärr Bengt, wigidbody har ingen RIgidBodyIndex");
                return;
            }

            using (MemoryStream memStream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(memStream))
                {
                    writer.Write((byte)datatype);

                    writer.Write(rigIndex.Player);
                    writer.Write(rigIndex.Index);

                    writer.Write(syncedVector2.x);
                    writer.Write(syncedVector2.y);
                    writer.Write(syncedVector2.z);

                }
            }
            RequestAction(data, everyone, includeSelf);
        }

        public void DoStuffWithRigAndVector3(Rigidbody syncedRigidbody, Vector3 syncedVector2)
        {
            // The null check lets the payload arrive with no subscriber.
            if (DoStuffWithRigAndVector3Action != null)
            {
                DoStuffWithRigAndVector3Action.Invoke(syncedRigidbody, syncedVector2);
            }
        }

        /// <summary>
        /// Public delegate fields: assigning with = replaces earlier subscribers, while += adds to
        /// them.
        /// </summary>
        public Action<bool> DoStuffWithBoolAction;
        public Action<int> DoStuffWithIntAction;
        public Action<float> DoStuffWithFloatAction;
        public Action<Vector3> DoStuffWithVector3Action;
        public Action<Rigidbody, Vector3> DoStuffWithRigAndVector3Action;
        

    }
}
