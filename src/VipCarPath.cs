/*
 * Spawns a VIP car at a timed interval once a reward ad is loaded. The car can be tapped only
 * while it sits at stopNode. A tap opens Popup_Vip with a large or small money offer. The popup's
 * reply message credits the money and restarts the timer. _curCar is shared by the node handlers,
 * the tap handler and OnMessage, so creatNewVipCar must run before any of them touch it.
 */
using System;
using PassengerTransportTycoon.Agents;
using PassengerTransportTycoon.Nodes;
using UnityEngine;
using UnityEngine.EventSystems;
using Doozy.Engine;
using Doozy.Engine.UI;
using Core.Input;
using Core.Utilities;
using PassengerTransportTycoon;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class VipCarPath : MonoBehaviour
{
    public GameObject VipCarPrefab;
    public Node startNode;
    public Node stopNode;
    public GameObject endGo;
    private float _timer;
    /// <summary>
    /// Picked once in Start, so every later car waits the same interval rather than a fresh random
    /// one.
    /// </summary>
    private float _intervalTime;

    private bool _isTiming;

    // true大奖 ，false小奖
    private bool _isUpscale;
    private bool _isCanClick;
    private bool _isFirst;
    private GameObject _curCar;
    /// <summary>
    /// Counts small offers shown since the last large one; at 3 the next spawned car is forced to
    /// be large.
    /// </summary>
    private int _lowTimes;

    private void Start()
    {
        if (InputController.instanceExists)
        {
            InputController.instance.tapped += OnTapped;
        }

        // Both stop handlers dereference _curCar, so they rely on a car having been created before
        // any agent reaches or leaves stopNode.
        stopNode.agentReached += onStopAgentReached;
        stopNode.agentLeft += onStopAgentLeft;
        _intervalTime = Random.Range(120f, 180f);

        _isTiming = true;
        _isUpscale = true;
        _isCanClick = false;
        _isFirst = true;
        _lowTimes = 0;
    }

    private void onStopAgentReached(Node.AgentBase agent)
    {
        Debug.Log("到达停车节点");
        _isCanClick = true;
        _curCar.transform.Find("BasicZoneYellow").gameObject.SetActive(true);
    }

    private void onStopAgentLeft(Node.AgentBase agent)
    {
        Debug.Log("离开停车节点");
        // 离开停车节点，不可点击
        _isCanClick = false;
        _curCar.transform.Find("BasicZoneYellow").gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (!InputController.instanceExists) return;
        InputController.instance.tapped -= OnTapped;
    }

    private void Update()
    {
        if (_isTiming)
        {
            _timer += Time.deltaTime;
            // The timer keeps running past the interval while no reward ad is loaded, so the car
            // appears on the first frame the ad becomes ready.
            if (_timer >= _intervalTime && AdManager.instance.isRewardLoaded)
            {
                _timer = 0;
                _isTiming = false;
                creatNewVipCar();
            }
        }
    }

    private void creatNewVipCar()
    {
        _curCar=Instantiate(VipCarPrefab, transform);
        _curCar.transform.position = startNode.transform.position;
        // Starting the agent at startNode puts it on the node path that leads to stopNode.
        _curCar.GetComponent<Agent>().currentNode = startNode;
        _curCar.transform.Find("BasicZoneYellow").gameObject.SetActive(false);
        // 如果是第一次 或者 低值概率 大于等于3次则是大值
        if (_isFirst || _lowTimes >= 3)
        {
            _lowTimes = 0;
            _isFirst = false;
            _isUpscale = true;
        }
        else
        {
            // Compared with an integer from 0 to 99, so the config value acts as a percentage; for
            // example 30 gives a 30% chance of a large offer.
            _isUpscale = Random.Range(0, 100) < Config.VIP_Car_High_Award_Prob;
        }

        _isCanClick = false;
        // endGo stays hidden for the whole cycle and is shown again only when the car's popup
        // message arrives.
        endGo.SetActive(false);
    }

    public void OnTapped(PointerActionInfo pointer)
    {
        // Ignores taps that began over UI or come while the car is not parked at stopNode.
        if (pointer.startedOverUI || !_isCanClick) return;

        RaycastHit[] hits =
            Physics.RaycastAll(Camera.main.ScreenPointToRay(pointer.currentPosition)); //获取所有碰撞信息（哪些对象被射线碰到）
        foreach (RaycastHit hit in hits)
        {
            // 点击到VIP车，就弹出提示状态框
            if (hit.transform.name.StartsWith("Car_vip"))
            {
                var vip = UIPopupManager.ShowPopup("Popup_Vip", true, false, "MasterCanvas").GetComponent<Popup_Vip>();
                if (_isUpscale)
                {
                    _lowTimes = 0;
                    // The integer Random.Range excludes its upper bound, so the large offer passes
                    // 600–719 to GetOfflineMoney, and the small one 240–359.
                    vip.Init(VipType.Car, Global.GetOfflineMoney(Random.Range(600,720)));
                }
                else
                {
                    // Each small offer shown raises the count that creatNewVipCar checks for the
                    // forced large reward.
                    _lowTimes++;
                    vip.Init(VipType.Car, Global.GetOfflineMoney(Random.Range(240,360)));
                }
            }
        }
    }

    private void OnEnable()
    {
        // Listening only while enabled means a message sent while this component is disabled is
        // missed, and the timer does not restart.
        Message.AddListener<Popup_Vip.CustomMessage>(OnMessage);
    }

    private void OnDisable()
    {
        Message.RemoveListener<Popup_Vip.CustomMessage>(OnMessage);
    }

    /// <summary>
    /// Messages for other VIP types are ignored. A Num of zero or less credits nothing but still
    /// restarts the timer and shows endGo.
    /// </summary>
    private void OnMessage(Popup_Vip.CustomMessage message)
    {
        if (message.Type == VipType.Car)
        {
            if (message.Num > 0)
            {
                EffectsManager.instance.SpawnParticleEffect(_curCar.transform, ParticleName.MoneyBlast, false,
                    Global.serializeNumber(message.Num));
                GameDataManager.instance.AddMoney(message.Num);
            }

            _isTiming = true;
            endGo.SetActive(true);
        }
    }
}
