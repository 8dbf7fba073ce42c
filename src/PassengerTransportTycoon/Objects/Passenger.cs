/*
 * Gives a pooled passenger a random skin each time it is enabled and keeps GameManager.personCount
 * in step with active passengers. Awake hides every child named 0 to Passenger_Skin_Total - 1 and
 * indexes it by number; OnEnable hides the last skin, shows a random one and switches the Animator
 * to the matching controller and avatar.
 */
using System.Collections.Generic;
using Core.Utilities;
using UnityEngine;

namespace PassengerTransportTycoon.Objects {
    public class Passenger : MonoBehaviour {
        public bool isActive;
        public RuntimeAnimatorController controller1;
        public RuntimeAnimatorController controller2;
        public Avatar avatar1;
        public Avatar avatar2;
        Dictionary<int, Transform> _modelDic;
        int _curId;

        private void Awake () {
            _modelDic = new Dictionary<int, Transform> ();
            for (int i = 0; i < Config.Passenger_Skin_Total; i++) {
                Transform _parentObj = transform.Find (i.ToString ());
                if (_parentObj != null && !_modelDic.ContainsKey (i)) {
                    _modelDic.Add (i, _parentObj);
                    _parentObj.gameObject.SetActive (false);
                } else if (_modelDic.ContainsKey (i)) {
                    _modelDic[i] = _parentObj;
                    _parentObj.gameObject.SetActive (false);
                }
            }
            _curId = 0;
        }

        private void Start () {

        }

        private void Update () {

        }

        private void OnEnable () {
            // Counted on enable and uncounted on disable, only while a GameManager exists.
            if (GameManager.instanceExists) {
                GameManager.instance.personCount += 1;
            }
            // The swap runs only when _curId has a model; since _curId starts at 0, this needs a
            // child named 0.
            if (_modelDic.ContainsKey (_curId)) {
                _modelDic[_curId].gameObject.SetActive (false);
                // Draws a new skin on every enable, from the ids that have a child.
                _curId = new List<int> (_modelDic.Keys)[Random.Range (0, _modelDic.Count)];
                _modelDic[_curId].gameObject.SetActive (true);
                // Moves the chosen model to the first child position.
                _modelDic[_curId].SetSiblingIndex (0);
                // Skin 10 uses the second controller and avatar pair; every other skin uses the
                // first.
                if (_curId == 10) {
                    GetComponent<Animator> ().runtimeAnimatorController = controller2;
                    GetComponent<Animator> ().avatar = avatar2;
                } else {
                    GetComponent<Animator> ().runtimeAnimatorController = controller1;
                    GetComponent<Animator> ().avatar = avatar1;
                }

                // Rebind makes the Animator bind again to the newly shown model with the new
                // avatar.
                GetComponent<Animator> ().Rebind ();
            }
        }

        private void OnDisable () {
            if (GameManager.instanceExists) {
                GameManager.instance.personCount -= 1;
            }
        }
    }
}
