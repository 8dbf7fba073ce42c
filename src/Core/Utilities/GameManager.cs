/*
 * Runs the game's top-level frame loop and pause state. At Awake it builds per-facility and
 * per-building lists of queue slots from the config. It forwards frame updates, pause and quit to
 * GameDataManager, and pauses or resumes time in answer to GameStateEvent. GameStateEvent and
 * QueueEvent are small event payloads raised through EventManager. The first frame after loading
 * finishes is treated as a return from the background, so offline time is measured at startup.
 */
using System.Collections.Generic;
using PassengerTransportTycoon;
using UnityEngine;

namespace Core.Utilities
{
    public struct GameStateEvent
    {
        public GameStateETypes EventType;

        static GameStateEvent e;
        public GameStateEvent(GameStateETypes eventType)
        {
            EventType = eventType;
        }

        /// <summary>
        /// Reuses one static instance, overwriting its type on each call, instead of building a new
        /// event.
        /// </summary>
        public static void Trigger(GameStateETypes eventType)
        {
            e.EventType = eventType;
            EventManager.TriggerEvent<GameStateEvent>(e);
        }
    }

    public struct QueueEvent
    {
        public QueueETypes EventType;

        public int id;

        static QueueEvent e;
        public QueueEvent(QueueETypes eventType, int _id)
        {
            EventType = eventType;
            id = _id;
        }

        /// <summary>
        /// As with GameStateEvent, one static instance is overwritten with the type and id and then
        /// raised.
        /// </summary>
        public static void Trigger(QueueETypes eventType, int _id)
        {
            e.EventType = eventType;
            e.id = _id;
            EventManager.TriggerEvent<QueueEvent>(e);
        }
    }

    public class GameManager : Core.Data.GameManagerBase<GameManager,GameData>,EventListener<GameStateEvent>
    {

        [Header("Pause")]
        public bool PauseGameWhenUIOpens;
        
        public int TargetFrameRate = 60;

        public bool Paused { get; set; }
        
        /// <summary>
        /// Keyed by facility or building config id; each list holds one zero-initialised slot per
        /// queue position.
        /// </summary>
        public Dictionary<int,List<int>> facilityQueueDic;
        public Dictionary<int,List<int>> buildQueueDic;

        public int CarCount;
        public int CarParkCount;
        public int CarReadyPatkCount;
        
        public int personCount;
        
        public bool isCashSpeedUp;

        /// <summary>
        /// Set by the first engine pause callback or after the startup resume in Update, so Update
        /// runs that resume at most once.
        /// </summary>
        public bool isApplicationPause;

        public bool isLoadDone;
        
        protected override void Awake()
        {
            base.Awake();
            
            facilityQueueDic = new Dictionary<int, List<int>>();
            for (int i = 0; i < SingletonBase<GameConfigManager>.instance.Config.FacilityConfig.Length; i++)
            {
                var facility = SingletonBase<GameConfigManager>.instance.Config.FacilityConfig[i];
                if (!facilityQueueDic.ContainsKey(facility.id))
                {
                    List<int> list = new List<int>();
                    // Facility 3 gets Config.Facility_SM_Max_Level2 slots, facilities 4 and 8 get
                    // Config.Train_Queue_Total, and all others get a single slot. A repeated
                    // config id keeps its first list.
                    if (facility.id == 3)
                    {
                        for (int j = 0; j < Config.Facility_SM_Max_Level2; j++)
                        {
                            list.Add(0);
                        }
                    } else if (facility.id == 4 || facility.id == 8)
                    {
                        for (int j = 0; j < Config.Train_Queue_Total; j++)
                        {
                            list.Add(0);
                        }
                    }
                    else
                    {
                        list.Add(0);
                    }
                    facilityQueueDic.Add(facility.id, list);
                }
            }
            
            buildQueueDic = new Dictionary<int, List<int>>();
            for (int i = 0; i < SingletonBase<GameConfigManager>.instance.Config.BuidingConfig.Length; i++)
            {
                var build = SingletonBase<GameConfigManager>.instance.Config.BuidingConfig[i];
                if (!buildQueueDic.ContainsKey(build.id))
                {
                    List<int> list = new List<int>();
                    // Every building gets Config.Building_Machine_Max slots.
                    for (int j = 0; j < Config.Building_Machine_Max; j++)
                    {
                        list.Add(0);
                    }
    
                    buildQueueDic.Add(build.id, list);
                }
            }
            
            isCashSpeedUp = false;
        }
        
        protected override void Start()
        {
            base.Start();
            Application.targetFrameRate = TargetFrameRate;
        }

        public void Reset()
        {
            // Sets timeScale directly rather than through TimeScaleEvent.
            Time.timeScale = 1.0f;
            Paused = false;
        }


        private void Update()
        {
            // Once loading is done, and only if no pause callback has arrived yet, startup is
            // handled as a return from the background so time since the last stamp is counted.
            if (!isApplicationPause && isLoadDone)
            {
                isApplicationPause = true;
                SingletonBase<GameDataManager>.instance.OnApplicationPause(false);
            }
            
            // GameDataManager's periodic task refresh, save and propaganda countdown are driven
            // from this call each frame.
            SingletonBase<GameDataManager>.instance.Update();
           
        }

        public void OnEvent(GameStateEvent gameStateEvent)
        {
            switch (gameStateEvent.EventType)
            {
                case GameStateETypes.Pause: Pause(); break;
                case GameStateETypes.UnPause: UnPause(); break;
            }
        }

        /// <summary>
        /// Pause or unpause the game
        /// </summary>
        public void Pause()
        {
            // if the game is not paused right now, we pause it
            if (Time.timeScale > 0.0f)
            {
                TimeScaleEvent.Trigger(TimeScaleMethods.For, 0f, 0f, false, 0f, true);
                Singleton<GameManager>.instance.Paused = true;
            }
            // if the game is paused, we unpause it.
            else
            {
                // Pause acts as a toggle, resuming when timeScale is already zero.
                UnPause();
            }
        }

        public void UnPause()
        {
            TimeScaleEvent.Trigger(TimeScaleMethods.Unfreeze, 1f, 0f, false, 0f, false);
            Singleton<GameManager>.instance.Paused = false;
        }
        
        protected virtual void OnEnable()
        {
            EventRegister.EventStartListening<GameStateEvent>(this);
        }

        protected virtual void OnDisable()
        {
            EventRegister.EventStopListening<GameStateEvent>(this);
        }

        private void OnApplicationPause(bool focus)
        {
            SingletonBase<GameDataManager>.instance.OnApplicationPause(focus);
            
            // Marks that a real pause callback arrived, so Update's one-time startup resume is
            // skipped.
            isApplicationPause = true;
        }

        private void OnApplicationQuit()
        {
            SingletonBase<GameDataManager>.instance.OnApplicationQuit();
        }
    }
}
