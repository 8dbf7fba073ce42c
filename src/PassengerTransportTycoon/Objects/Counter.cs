/*
 * Gates a passenger queue at a facility or building. It keeps the queue node capped at maxNumber
 * and counts the agents present. It also mirrors the node's agent count into GameManager's queue
 * dictionaries and, on a timer, enables the node's selector so the next agent can move on. When an
 * agent leaves, earnMoney is paid and shown as a particle, and the selector closes again. With a
 * transportNode, each tick also needs a Transport agent standing there whose AddPassenger
 * succeeds. Without one, the tick lasts billTime (halved during cash speed-up) and a circle shows
 * progress.
 */
using System;
using System.Numerics;
using Core.Utilities;
using PassengerTransportTycoon;
using PassengerTransportTycoon.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace PassengerTransportTycoon.Objects
{
    public class Counter : MonoBehaviour
    {
        /// <summary>
        /// This is written into passengerNode.agentCount at start and again after every arrival and
        /// departure, so the node's limit is restored each time.
        /// </summary>
        public int maxNumber;

        public int curNumber { get; set; }

        /// <summary>
        /// Seconds between ticks; each tick opens the selector once.
        /// </summary>
        public float billTime = 1;

        /// <summary>
        /// isFacility picks facilityQueueDic over buildQueueDic. Both are keyed by the id and then
        /// the child index below.
        /// </summary>
        public bool isFacility;
        public int facilityOrBuildingId;
        public int facilityOrBuildingChildIdx;

        public PassengerTransportTycoon.Nodes.Node passengerNode;

        /// <summary>
        /// Taken from passengerNode and used as the gate: it is disabled at start and after each
        /// departure, and enabled when a tick completes.
        /// </summary>
        private PassengerTransportTycoon.Nodes.Node.NodeSelectorBase _curPassengerSelector;

        public PassengerTransportTycoon.Nodes.Node transportNode;

        [SerializeField] public Transform player;

        [SerializeField] public BaseCom baseCom;

        /// <summary>
        /// Paid to the player for each departing agent. Zero skips the payment, the particle, the
        /// task update and the tutorial steps.
        /// </summary>
        public BigInteger earnMoney = 0;

        private GameObject progress;

        private float _billTimer;

        /// <summary>
        /// Makes the transportNode handlers attach only once, on the first Update that sees the
        /// node, instead of every frame.
        /// </summary>
        private bool _registerdDelegate;

        /// <summary>
        /// Arrivals minus departures at passengerNode; ticks only run while this is above zero.
        /// </summary>
        private int _agentCount;

        /// <summary>
        /// The agent last reported at transportNode, cleared when it leaves. Unity's object test
        /// treats a destroyed agent as absent.
        /// </summary>
        private PassengerTransportTycoon.Nodes.Node.AgentBase _agentAtTransportNode;


        // Start is called before the first frame update
        void Start()
        {
            // Without a passengerNode nothing is subscribed, and Update returns at once too.
            if (passengerNode==null)
            {
                return;
            }
            _curPassengerSelector =
                passengerNode.GetComponent<PassengerTransportTycoon.Nodes.Node.NodeSelectorBase>();
            _curPassengerSelector.enabled = false;
            passengerNode.agentCount = maxNumber;
            passengerNode.agentReached += onAgentReached;
            passengerNode.agentLeft += onAgentLeft;
            _agentCount = 0;
            GeneratePlayerProgress();
        }

        private void onAgentReached(PassengerTransportTycoon.Nodes.Node.AgentBase agent)
        {
            _agentCount++;
            // Tutorial step 2 advances to 3 on an arrival.
            if (SingletonBase<GameDataManager>.instance.Domain.guideStepId == 2)
            {
                SingletonBase<GameDataManager>.instance.Domain.guideStepId++;
            }
           
            // The stored queue length is the node's own agent count, not _agentCount. Facility and
            // building counters write to separate dictionaries under the same keys.
            if (isFacility)
            {
                Singleton<GameManager>.instance.facilityQueueDic[facilityOrBuildingId][facilityOrBuildingChildIdx] =
                    passengerNode.GetAgentsCount();
            }
            else
            {
                Singleton<GameManager>.instance.buildQueueDic[facilityOrBuildingId][facilityOrBuildingChildIdx] =
                    passengerNode.GetAgentsCount();   
            }
               
            passengerNode.agentCount=maxNumber;
        }

        private void onAgentLeft(PassengerTransportTycoon.Nodes.Node.AgentBase agent)
        {
            // The gate closes first, so the next departure has to wait for another tick.
            _curPassengerSelector.enabled = false;
            _agentCount--;
            if (earnMoney != 0)
            {
                EffectsManager.instance.SpawnParticleEffect(agent.transform, ParticleName.MoneyBlast, false,
                    Global.serializeNumber(earnMoney)); 
                SingletonBase<GameDataManager>.instance.AddMoney(earnMoney);
                // The earning task counts one per paid departure, and only when baseCom carries a
                // FacilityCom.
                if(baseCom!=null)
                {
                    FacilityCom facilityCom = baseCom.gameObject.GetComponent<FacilityCom>();
                    if (facilityCom != null)
                    {
                        SingletonBase<GameDataManager>.instance.UpdateTaskValue(0, facilityCom.ConfigID, (int)TaskType.FacilityEarn, 1);
                    }
                }

                // Steps 4 and 5 each advance by one on a paid departure.
                if (SingletonBase<GameDataManager>.instance.Domain.guideStepId == 4||
                    SingletonBase<GameDataManager>.instance.Domain.guideStepId == 5)
                {
                    SingletonBase<GameDataManager>.instance.Domain.guideStepId++;
                }
            }
          
            if (isFacility)
            {
                Singleton<GameManager>.instance.facilityQueueDic[facilityOrBuildingId][facilityOrBuildingChildIdx] =
                    passengerNode.GetAgentsCount();
            }
            else
            {
                Singleton<GameManager>.instance.buildQueueDic[facilityOrBuildingId][facilityOrBuildingChildIdx] =
                    passengerNode.GetAgentsCount();
            }

            passengerNode.agentCount=maxNumber;
        }

        private void onAgentAtTransportNodeReached(PassengerTransportTycoon.Nodes.Node.AgentBase agent)
        {
            _agentAtTransportNode = agent;
        }

        private void onAgentAtTransportNodeLeft(PassengerTransportTycoon.Nodes.Node.AgentBase agent)
        {
            _agentAtTransportNode = null;
        }

        // Update is called once per frame
        void Update()
        {
            if (passengerNode==null)
            {
                return;
            }
            if (transportNode)
            {
                if (!_registerdDelegate)
                {
                    // These handlers are attached here rather than in Start, and OnDestroy
                    // detaches them.
                    transportNode.agentReached += onAgentAtTransportNodeReached;
                    transportNode.agentLeft += onAgentAtTransportNodeLeft;
                    _registerdDelegate = true;
                }

                // Transport mode ticks only while an agent stands at transportNode and passengers
                // are queued. There is no speed-up halving here. The timer resets each tick even
                // when AddPassenger fails, and only a success opens the gate.
                if (_agentAtTransportNode && _agentCount > 0)
                {
                    _billTimer += Time.deltaTime;
                    if (_billTimer >= billTime)
                    {
                        _billTimer = 0f;
                        if (_agentAtTransportNode.GetComponent<Transport>().AddPassenger())
                        {
                            // Step 6 advances on a successful boarding, and the guide camera
                            // target is cleared.
                            if (SingletonBase<GameDataManager>.instance.Domain.guideStepId == 6)
                            {
                                SingletonBase<GameDataManager>.instance.Domain.guideStepId++;
                                Singleton<GuideManager>.instance.LookAt = null;
                            }
                            _curPassengerSelector.enabled = true;
                        }
                        
                    }
                }
            }
            else if (_agentCount > 0)
            {
                _billTimer += Time.deltaTime;
                float time = billTime;

                // Cash speed-up halves the wait, so a billTime of 1 becomes 0.5 s.
                if (Singleton<GameManager>.instance.isCashSpeedUp)
                {
                    time = time / 2;
                }
                if (_billTimer >= time)
                {
                    _billTimer = 0f;
                    if(progress)
                    {
                        // The circle resets to empty when the gate opens.
                        progress.GetComponent<CircleProgress>().OnProgressChanged(0);
                            
                    }
                    _curPassengerSelector.enabled = true;
                }
                else if(_curPassengerSelector.enabled==false&&progress)
                {
                    // Fill is drawn only while the gate is closed: 0.3 s into a 0.5 s wait shows
                    // 0.6.
                    progress.GetComponent<CircleProgress>().OnProgressChanged(_billTimer/ time);
                        
                }
            }
        }

        /// <summary>
        /// Leaves the nodes' events, so nodes that outlive the counter stop calling it.
        /// </summary>
        void OnDestroy()
        {
            // Removing a handler that was never added does nothing, so this also works when Start
            // returned early or Update never reached the transport node.
            if (passengerNode)
            {
                passengerNode.agentReached -= onAgentReached;
                passengerNode.agentLeft -= onAgentLeft;
            }
            if (transportNode)
            {
                transportNode.agentReached -= onAgentAtTransportNodeReached;
                transportNode.agentLeft -= onAgentAtTransportNodeLeft;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
        }

        private void OnTriggerStay(Collider other)
        {
        }

        private void OnTriggerExit(Collider other)
        {
        }

        private void GeneratePlayerProgress()
        {
            // The circle is created only when baseCom and its progressPrefab are set. Otherwise
            // progress stays null and Update skips the circle.
            if (baseCom && baseCom.progressPrefab)
            {
                progress =
                    Instantiate(baseCom.progressPrefab);

                progress.GetComponent<CircleProgress>().SetProgressData(player, baseCom.GameWorldCanvas);

                // The circle is parented to the world canvas with worldPositionStays false and
                // follows player through SetProgressData.
                progress.transform.SetParent(baseCom.GameWorldCanvas, false);
            }
        }
    }
}
