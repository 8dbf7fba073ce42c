/*
 * Steers the camera for the tutorial guide and for facility focus requests. Marker objects set in
 * the inspector are indexed by id at Start. While the guide runs, each frame shows the marker for
 * the current guideStepId and smooths the camera rig toward it, with input disabled until the rig
 * faces the target within one degree. Outside the guide, a CustomMessage picks a target and a
 * camera state, and the same turning runs after a one-second delay.
 */
using System;
using System.Collections.Generic;
using Core.Camera;
using Core.Input;
using Doozy.Engine;
using Doozy.Engine.UI;
using PassengerTransportTycoon;
using UnityEngine;

namespace Core.Utilities
{
    public class GuideManager : Singleton<GuideManager>
    {
        public CameraRig rig;
        public GameObject LookAt;

        public CameraPanTo[] CameraPanTo;
        
        public Dictionary<int, GameObject> LookAtDic;
        
        public FingerToGo[] FingerToGo;
        public Dictionary<int, GameObject> FingerGoDic;
        
        public CameraPanTo[] NormalCameraPanTo;
        public Dictionary<int, GameObject> NormalLookAtDic;
        
        public UIView GuideView;

        /// <summary>
        /// Message payload asking the camera to move to a facility's marker with the given state.
        /// </summary>
        public class CustomMessage : Message
        {
            public CameraState cameraState;
            public int facilityId;

            public CustomMessage(CameraState state, int id)
            {
                cameraState = state;
                facilityId = id;
            }
        }

        public CameraState cameraState;

        private void Start()
        {
            cameraState = CameraState.Stop;
            LookAtDic = new Dictionary<int, GameObject>();
            // Guide markers start hidden; Dictionary.Add throws if two entries share an id.
            foreach (var panTo in CameraPanTo)
            {
                panTo.go.SetActive(false);
                LookAtDic.Add(panTo.id,panTo.go);
            }

            FingerGoDic = new Dictionary<int, GameObject>();
            foreach (var fingerTo in FingerToGo)
            {
                FingerGoDic.Add(fingerTo.id,fingerTo.go);
            }

            NormalLookAtDic = new Dictionary<int, GameObject>();
            foreach (var cam in NormalCameraPanTo)
            {
                NormalLookAtDic.Add(cam.id,cam.go);
            }
        }

        float _timer = 0f;
        void Update()
        {
            if (PassengerTransportTycoon.Global.isGuideRuning() && cameraState != CameraState.RunAndNoEffect)
            {
                // Step -1 waits until the money covers facility 2's newCost, which must parse as
                // an int, and no popup is open; then step 101 starts and GuideView is shown. Until
                // then the markers are hidden and the frame ends.
                if (SingletonBase<GameDataManager>.instance.Domain.guideStepId == -1)
                {
                    if (SingletonBase<GameDataManager>.instance.Domain.currency.money >= int.Parse(SingletonBase<GameConfigManager>.instance.GetFacilityById(2).newCost)
                        &&  !UIPopup.AnyPopupVisible)
                    {
                        SingletonBase<GameDataManager>.instance.Domain.guideStepId = 101;
                        GuideView.Show();
                    }
                    else
                    {
                        foreach (var panTo in CameraPanTo)
                        {
                            panTo.go.SetActive(false);
                        }
                        
                        return;
                    }
                }
                
                // Only one guide marker is active at a time: the previous one is hidden before the
                // marker for the current step is shown.
                if (LookAtDic.ContainsKey(SingletonBase<GameDataManager>.instance.Domain.guideStepId))
                {
                    if (LookAt!= LookAtDic[SingletonBase<GameDataManager>.instance.Domain.guideStepId])
                    {
                        if (LookAt)
                        {
                            LookAt.SetActive(false);
                        }
                        LookAt = LookAtDic[SingletonBase<GameDataManager>.instance.Domain.guideStepId];
                        LookAt.SetActive(true);
                    }
                }
                
                if (LookAt!=null && SingletonBase<GameDataManager>.instance.Domain.guideStepId != 0)
                {
                    // Facing means the angle between the rig's forward and the direction to the
                    // target is under one degree. Until then input stays off and the rig keeps
                    // smoothing toward the target.
                    if (Mathf.Abs(Vector3.Angle( Vector3.Normalize(LookAt.transform.position - rig.transform.position),rig.transform.forward)) < 1f)
                    {
                        if (InputController.instanceExists)
                            InputController.instance.enabled = true;
                        
                        // At step 104 with state Run, arrival spawns a white explosion on the
                        // target once and the state returns to Stop.
                        if (SingletonBase<GameDataManager>.instance.Domain.guideStepId == 104 && cameraState == CameraState.Run)
                        {
                            EffectsManager.instance.SpawnParticleEffect(LookAt.transform, ParticleName.ExplosionWhite,false, "0");
                            cameraState = CameraState.Stop;
                        }
                    }
                    else
                    {
                        if (InputController.instanceExists)
                            InputController.instance.enabled = false;
                        
                        rig.SmoothTo(LookAt.transform.position,2);
                        
                    }
                }
            }else if (cameraState == CameraState.Run || cameraState == CameraState.RunAndNoEffect)
            {
                // Non-guide camera moves start only after the timer passes one second. The timer
                // is not reset while the move continues, so after that the check runs every frame.
                _timer += Time.deltaTime;
                if (_timer > 1f)
                {
                    if (Mathf.Abs(Vector3.Angle(Vector3.Normalize(LookAt.transform.position - rig.transform.position), rig.transform.forward)) < 1f)
                    {
                        if (InputController.instanceExists)
                            InputController.instance.enabled = true;

                        // RunAndNoEffect arrives without an effect; only Run spawns the explosion.
                        if (cameraState == CameraState.Run)
                        {
                            EffectsManager.instance.SpawnParticleEffect(LookAt.transform, ParticleName.ExplosionWhite,false, "0");
                        }
                        
                        cameraState = CameraState.Stop;
                    }
                    else
                    {
                        if (InputController.instanceExists)
                            InputController.instance.enabled = false;

                        rig.SmoothTo(LookAt.transform.position, 2);
                        
                        
                    }
                }
            }
            else
            {
                // Any other state clears the delay, so the next move waits a full second again.
                _timer = 0f;
            }
            
        }

        //隐藏所有箭头
        public void HideSanJ()
        {
            foreach ( var panTo in CameraPanTo)
            {
                panTo.go.SetActive(false);
                
                
            }
        }

        private void OnEnable()
        {
            Message.AddListener<CustomMessage>(OnMessage);
        }

        private void OnDisable()
        {
            Message.RemoveListener<CustomMessage>(OnMessage);
        }
        private void OnMessage(CustomMessage message)
        {
            if (!PassengerTransportTycoon.Global.isGuideRuning(true))
            {
                // Outside the guide, the target comes from NormalLookAtDic, which throws for an
                // unknown facility id. During the guide the target is left to the step markers,
                // but the state still changes.
                LookAt = NormalLookAtDic[message.facilityId];
            }
            
            cameraState = message.cameraState;
        }
    }
}
