using FENROBEX.Data.RecordsContainer;
using FENROBEX.Server.Common.Events;
using FENROBEX.Server.Managers.PushData;
using FENROBEX.Service;
using System;
using System.Collections.Generic;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Common.Data;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Server.Managers.PushData
{
    /// <summary>
    /// Keeps one PushDataSession per object Guid for event subscriptions and keep-alives, and
    /// creates sessions on demand.
    /// </summary>
    public class FENROBEXPushDataManager : FENROBEXService
    {
        private static volatile FENROBEXPushDataManager _Instance = null;
        private Dictionary<Guid, PushDataSession> _sessions;
        private static readonly object _Lock = new object();
        private object _sessionsLock = new object();


        /// <summary>
        /// Initilizes a new instance of the <see cref="FENROBEXPushDataManager"/> class
        /// </summary>
        public FENROBEXPushDataManager() : base (FENROBEXServiceType.PushDataManager.ToString())
        {
        }

        /// <summary>
        /// Singleton method to the FENROBEXPushDataManager
        /// </summary>
        public static FENROBEXPushDataManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (_Lock)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new FENROBEXPushDataManager();
                        }
                    }

                }
                return _Instance;
            }
        }

        /// <summary>
        /// Manager init
        /// </summary>
        public override void Init()
        {
            // Init has to run before any session call, because _sessions is null until it does.
            _sessions = new Dictionary<Guid, PushDataSession>();
        }

        /// <summary>
        /// represent if the manager can run without FENROBEX licence
        /// </summary>
        public override bool IsManagerCanRunWithoutLicense
        {
            get { return false; }
        }

        /// <summary>
        /// Update keep alive time fot session that asssoc with the CompGuid
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="timeOutInMillisecionds"></param>
        public FENROBEXResponse KeepAlive(Guid objectID, int timeOutInMillisecionds)
        {
            return GetSession(objectID).KeepAlive(timeOutInMillisecionds);
          
        }

        /// <summary>
        /// The method update the subscribe measurement configuration
        /// if no session assoc with the CompGuid we create new session
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="subscriberConfiguration"></param>
        public void SubscribeToEvent(Guid objectID, EventsSubscriber subscriberConfiguration)
        {
            GetSession(objectID).SubscribeToEvent(subscriberConfiguration);
        }

        /// <summary>
        /// The method update the subscribe measurement configuration
        /// if no session assoc with the CompGuid we create new session
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="subscriberConfiguration"></param>
        public void UnsubscribeToEvent(Guid objectID, EventsSubscriber subscriberConfiguration)
        {
            // Unsubscribing from an unknown Guid also creates an empty session.
            GetSession(objectID).UnsubscribeToEvent(subscriberConfiguration);
        }

        /// <summary>
        /// Get session using objectID 
        /// if the session does not exist a new one is created and added to sessions list
        /// </summary>
        /// <param name="objectID"></param>
        /// <returns></returns>
        private PushDataSession GetSession(Guid objectID)
        {
            PushDataSession session;
            lock (_sessionsLock)
            {
                // TryGetValue leaves session null when the key is missing, and that null triggers
                // creation. Both steps run under the lock, so no duplicate key is added.
                _sessions.TryGetValue(objectID, out session);

                if (session == null)
                {
                    session = new PushDataSession(objectID);
                    _sessions.Add(objectID, session);
                }
            }
            return session;
        }
    }
}
