/*
 * Spawns pooled agents from Prefabs at this position onto startNode on a timer whose interval
 * depends on id. Ids under 100 (except −1) use the facility interval, 101 uses the visitor rate,
 * 103 uses the car rate, and others keep the inspector value. During the forced tutorial before
 * step 6 the timer is bypassed, and a single car or person is spawned when none exist and becomes
 * the guide camera target. Otherwise spawning stops at the person limit or when the park is full.
 * Each new agent gets its TransportAgent nodes and Transport seats filled in.
 */
using System;
using Core.Utilities;
using PassengerTransportTycoon.Agents;
using PassengerTransportTycoon.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace PassengerTransportTycoon.Objects
{
    public class InitialSpawnPoint : MonoBehaviour
    {
        public Node startNode;
        /// <summary>
        /// −1 means unlimited. A positive value is decremented per timed spawn, and spawning stops
        /// at 0.
        /// </summary>
        public int spawnMaxNum = -1;
        public float spawnInterval = 1.0f;
        public GameObject[] Prefabs;

        public bool isSpawning = true;

        public int id = 1;
        private float spawnTimer;
        
        /// <summary>
        /// Forces a 0.1 s interval and skips the id-based setup in Start. For ids below 100, Update
        /// still replaces the interval with the facility interval each frame, and car spawns reset
        /// it to the car rate.
        /// </summary>
        public bool isIgnoreInterval;
        
        [Header("TransportAgent Prop")] 
        public Node GetOnTransportNode;
        public Node GetOffTransportNode;
        public Node GetOffPassengerNode;
        // Start is called before the first frame update
        void Start()
        {
            if (isIgnoreInterval)
            {
                spawnInterval = 0.1f;
                spawnTimer = 0;
                return;
            }
            // Rates are per minute, so 60 / rate gives seconds: 7 cars a minute is about 8.57 s.
            if(id != -1 && id<100)
            {
                spawnInterval = Global.FacilityInterval(id);
            }
            else if(id==101)
            {
                spawnInterval = 60f / Global.PersonPerMinute();
            }
            else if(id==103)
            {
                spawnInterval = 60f / Global.CarPerMinute();
            }

            // In the forced tutorial the timer starts full, so the first timed spawn comes on the
            // first frame. Otherwise a full interval passes first.
            if (Global.isGuideRuning(true))
            {
                spawnTimer = spawnInterval;
            }
            else
            {
                spawnTimer = 0;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (!isSpawning) return;
            if (spawnMaxNum != -1 && spawnMaxNum <= 0)
            {
                return;
            } 
            if (Prefabs.Length == 0 )
            {
                return;
            }
            // There is no timer here. A car or person is created whenever the count reads zero,
            // and a person only from a spawner that has a limit.
            if (Global.isGuideRuning(true) && SingletonBase<GameDataManager>.instance.Domain.guideStepId < 6)
            {
                if (id == 103 && Singleton<GameManager>.instance.CarCount == 0)
                {
                    var go = CreateGO();
                    go.GetComponent<Transport>().isCar = true;
                    Singleton<GuideManager>.instance.LookAt = go;
                }
                else if (id == 101 && Singleton<GameManager>.instance.personCount == 0 && spawnMaxNum != -1)
                {
                    var go = CreateGO();
                    Singleton<GuideManager>.instance.LookAt = go;
                }
            }
            else
            {
                // The interval is re-read each frame, so facility upgrades take effect without a
                // restart.
                if (id != -1 && id < 100)
                {
                    spawnInterval = Global.FacilityInterval(id);
                }
                if (id == 101)
                {
                    if (Singleton<GameManager>.instance.personCount>=Config.MAX_PERSON)
                    {
                        return;
                    }
                }
                if (id == 103)
                {
                    // Cars stop when the park is full, or when the cars already on their way reach
                    // the free spaces plus five: 15 spaces with 10 parked allows 10 in transit.
                    // While capped, the timer does not advance.
                    if (Singleton<GameManager>.instance.CarParkCount>=Global.ParkCout())
                    {
                        return;
                    }
                    if (Singleton<GameManager>.instance.CarReadyPatkCount>=Global.ParkCout()-Singleton<GameManager>.instance.CarParkCount+ 5)
                    {
                        return;
                    }
                }
                spawnTimer += Time.deltaTime;
                if (spawnTimer >= spawnInterval)
                {
                    spawnTimer = 0;
                    var go= CreateGO();
                    if (id == 101)
                    {
                        if (isIgnoreInterval)
                        {
                            spawnInterval= 0.1f;
                        }
                        else
                        {
                            // The rate is recomputed after each spawn, so level or propaganda
                            // changes apply to the next wait.
                            spawnInterval = 60f / Global.PersonPerMinute();

                        }
                    }

                    if (id == 103)
                    {
                        go.GetComponent<Transport>().isCar = true;
                        // Counts the new car as on its way to the park, for the cap above.
                        Singleton<GameManager>.instance.CarReadyPatkCount++;
                        spawnInterval = 60f / Global.CarPerMinute();
                    }
                    
                    var transportAgent=go.GetComponent<TransportAgent>();
                    if (transportAgent)
                    {
                        transportAgent.getOnTransportNode = GetOnTransportNode;
                        transportAgent.getOffTransportNode = GetOffTransportNode;
                        transportAgent.getOffPassengerNode = GetOffPassengerNode;
                    }

                    var t = go.GetComponent<Transport>();
                    if (t)
                    {
                        if (id != -1 && id < 100)
                        {
                            t.isCar = false;
                            // Facility vehicles get FacilitySeat seats, and their own spawner is
                            // switched off below.
                            t.maxPassenger = Global.FacilitySeat(id);
                            //火车和L站初始为空车状态
                            if (id == 13 || id == 11)
                            {
                            
                                t.curPassenger = 0;
                            }
                            else
                            {
                                // The int overload of Random.Range excludes the upper bound and
                                // returns the lower one when both are equal. So 12 seats give 3
                                // passengers and 30 seats give 7 to 9.
                                t.curPassenger = Random.Range(t.maxPassenger / 4, t.maxPassenger / 3);    
                            }
							t.spawner.isSpawning = false;
                        }else if(id == 104)
                        {
                            t.isCar = true;
                            // The cast binds before the multiplication, so 7.5 visitors a minute
                            // gives 7 × 3 = 21 seats, all filled.
                            t.maxPassenger =(int) Global.PersonPerMinute()*3;
                            t.curPassenger = t.maxPassenger;
                            t.spawner.isSpawning = false;
                        }
                    }

                    if (spawnMaxNum >0)
                    {
                        spawnMaxNum--;
                    }
                }
            }

            
        }

        GameObject CreateGO()
        {
            // The int overload excludes the upper bound, so every prefab index is possible.
            var index = Random.Range(0, Prefabs.Length);
            GameObject go = Poolable.TryGetPoolable<Poolable>(Prefabs[index]).gameObject;
            go.transform.position = transform.position;
            // currentNode is set before Initialize, so the pooled agent starts from startNode.
            go.GetComponent<Agents.Agent>().currentNode = startNode;
            go.GetComponent<Agents.Agent>().Initialize();
            return go;
        }


        public long getNextSpawnCutDown()
        {
            // Whole seconds left, truncated: an interval of 4.5 with 1.2 elapsed gives 3.
            return (long)(spawnInterval - spawnTimer);
        }
    }
}
