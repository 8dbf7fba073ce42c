/*
 * Keeps a vehicle's visible model, passenger load and drop-off spawning. A non-car follows the
 * facility's current child in game data, swapping models whenever it changes; a car draws a random
 * skin on start and on each re-enable, adjusting GameManager.CarCount as it appears and
 * disappears. Boarding goes through AddPassenger; getOffPassenger starts the spawner with the load
 * and closeDoor stops it, while Update keeps curPassenger in step with the spawner.
 */
using System.Collections.Generic;
using Core.Utilities;
using PassengerTransportTycoon.Agents;
using PassengerTransportTycoon.Nodes;
using UnityEngine;

namespace PassengerTransportTycoon.Objects {
    public class Transport : MonoBehaviour {
        /// <summary>
        /// Facility id used to find the model children, the current child and the task to report.
        /// </summary>
        public int ParentId;
        public int curPassenger;
        public int maxPassenger;
        public InitialSpawnPoint spawner;
        public bool isCar;
        public int curId;
        private TransportAgent _agent;
        Dictionary<int, Transform> _modelDic;
        /// <summary>
        /// OnEnable runs before Start on first activation, so this flag keeps it away from
        /// _modelDic until Start has filled it.
        /// </summary>
        bool _isInit;
        /// <summary>
        /// A non-car maps its models by the facility's child ids. A car maps them by index, from 0
        /// to Car_Skin_Total - 1, and draws its skin from the indexes it has.
        /// </summary>
        private void Start () {
            _agent = GetComponent<TransportAgent> ();
            if (!isCar) {
                _modelDic = new Dictionary<int, Transform> ();
                FacilityData data = GameConfigManager.instance.GetFacilityById (ParentId);
                for (int i = 0; i < data.children.Length; i++) {
                    FacilityChild child = data.children[i];
                    Transform _parentObj = transform.Find (child.id.ToString ());
                    if (_parentObj != null && !_modelDic.ContainsKey (child.id)) {
                        _modelDic.Add (child.id, _parentObj);
                        _parentObj.gameObject.SetActive (false);
                    } else if (_modelDic.ContainsKey (child.id)) {
                        _modelDic[child.id] = _parentObj;
                        _parentObj.gameObject.SetActive (false);
                    }
                }
                //切换到当前模型
                curId = GameDataManager.instance.GetFacilityCurrentChildIdById (ParentId).id;
                if (_modelDic.ContainsKey (curId)) {
                    _modelDic[curId].gameObject.SetActive (true);
                }
            } else {
                _modelDic = new Dictionary<int, Transform> ();
                for (int i = 0; i < Config.Car_Skin_Total; i++) {
                    Transform _parentObj = transform.Find (i.ToString ());
                    if (_parentObj != null && !_modelDic.ContainsKey (i)) {
                        _modelDic.Add (i, _parentObj);
                        _parentObj.gameObject.SetActive (false);
                    } else if (_modelDic.ContainsKey (i)) {
                        _modelDic[i] = _parentObj;
                        _parentObj.gameObject.SetActive (false);
                    }
                }
                // A car only draws a skin, and is only counted, when the serialized curId already
                // names a model.
                if (_modelDic.ContainsKey (curId)) {
                    curId = new List<int> (_modelDic.Keys)[Random.Range (0, _modelDic.Count)];
                    GameManager.instance.CarCount++;
                    _modelDic[curId].gameObject.SetActive (true);
                }
            }
            _isInit = true;
        }

        /// <summary>
        /// Fails once curPassenger reaches maxPassenger; each accepted passenger also reports
        /// progress for this facility to game data.
        /// </summary>
        public bool AddPassenger () {
            if (curPassenger < maxPassenger) {
                curPassenger++;
                GameDataManager.instance.UpdateTaskValue (0, ParentId, 1, 1);
                return true;
            }
            return false;
        }

        public void getOffPassenger (Node passengerStartNode) {
            // Calls while the spawner is already running are ignored, so one drop-off spawns the
            // load once, starting at passengerStartNode.
            if (!spawner.isSpawning) {
                spawner.spawnMaxNum = curPassenger;
                spawner.startNode = passengerStartNode;
                spawner.isSpawning = true;
            }

        }

        /// <summary>
        /// Stops spawning; passengers not yet spawned stay in curPassenger.
        /// </summary>
        public void closeDoor () {
            if (spawner.isSpawning) {
                spawner.isSpawning = false;
            }
        }
        public void Update () {
            if (!isCar) {
                if (spawner.isSpawning) {
                    // While spawning, a positive load follows spawner.spawnMaxNum; e.g. 3 aboard
                    // with spawnMaxNum at 2 leaves 2. Once the load is 0 it stays 0.
                    if (curPassenger > 0) {
                        curPassenger = spawner.spawnMaxNum;
                    }
                }
                // Swaps the model when the facility's current child changes while the transport is
                // live; an id with no model is skipped, as in Start.
                if (curId != GameDataManager.instance.GetFacilityCurrentChildIdById (ParentId).id) {
                    if (_modelDic.ContainsKey (curId)) {
                        _modelDic[curId].gameObject.SetActive (false);
                    }
                    //切换到当前模型
                    curId = GameDataManager.instance.GetFacilityCurrentChildIdById (ParentId).id;
                    if (_modelDic.ContainsKey (curId)) {
                        _modelDic[curId].gameObject.SetActive (true);
                    }
                }
            }
        }
        private void OnDisable () {
            // Undoes the CarCount increment made in Start or OnEnable.
            if (isCar && GameManager.instance) {
                GameManager.instance.CarCount--;
            }
        }

        private void OnEnable () {
            // The first enable is skipped through _isInit because Start counts the car; later
            // enables draw a new skin and count it again.
            if (isCar && _isInit && GameManager.instance) {
                _modelDic[curId].gameObject.SetActive (false);
                curId = new List<int> (_modelDic.Keys)[Random.Range (0, _modelDic.Count)];
                _modelDic[curId].gameObject.SetActive (true);
                GameManager.instance.CarCount++;
            }
        }
    }
}
