/*
 * Runs a timed VIP cycle tied to a plane animation. Once the interval passes and a reward ad is
 * loaded, it spawns a car at startNode, shows Plane with ComeOn, and disables the selector on
 * stopNode. When the plane's base layer enters the "降落" state, the child FeiJi gets Down once.
 * Arrival at stopNode shows the main menu's TuHaoGroup. Arrival at endNode switches both animators
 * to Go and hides Plane 5 seconds later. The TuHao popup message credits money, re-enables the
 * selector and restarts the timer.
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

public class VipTuHao : MonoBehaviour
{
    public GameObject VipTuHaoPrefab;
    public Node startNode;
    public Node stopNode;
    public Node endNode;
    public GameObject Plane;
    private float _timer;
    private float _intervalTime;

    private bool _isTiming;
    /// <summary>
    /// Makes sure FeiJi's Down is set only once per spawn; creatNewVipCar clears it.
    /// </summary>
    private bool _isDown;

    private bool _isGo;
    /// <summary>
    /// After endNode is reached, _isGo starts this counter, and Plane is hidden once it passes 5
    /// seconds.
    /// </summary>
    private float _hideTimer;

    private void Start()
    {
        stopNode.agentReached += onStopAgentReached;
        stopNode.agentLeft += onStopAgentLeft;
        endNode.agentReached += onEndAgentReached;
        _intervalTime = Random.Range(120f, 180f);

        _isTiming = true;
        Plane.SetActive(false);
    }

    private void onStopAgentReached(Node.AgentBase agent)
    {
        // Uses the first view returned for the Transport/MainMenu category and shows its
        // TuHaoGroup.
        UIView.GetViews("Transport", "MainMenu")[0].GetComponent<MainMenuView>().TuHaoGroup.Show(false);
    }

    private void onStopAgentLeft(Node.AgentBase agent)
    {
    }

    private void onEndAgentReached(Node.AgentBase agent)
    {
        Plane.GetComponent<Animator>().SetBool("Go", true);
        Plane.GetComponent<Animator>().SetBool("ComeOn", false);
        Plane.transform.Find("FeiJi").GetComponent<Animator>().SetBool("Go", true);
        Plane.transform.Find("FeiJi").GetComponent<Animator>().SetBool("Down", false);
        _isGo = true;
    }

    private void OnDestroy()
    {
    }

    private void Update()
    {
        if (_isTiming)
        {
            _timer += Time.deltaTime;
            // Same gate as the car spawner: past the interval, the spawn waits on the first frame
            // a reward ad is loaded.
            if (_timer >= _intervalTime && AdManager.instance.isRewardLoaded)
            {
                _timer = 0;
                _isTiming = false;
                creatNewVipCar();
            }
        }

        // Checked every frame; needs the plane in the "降落" state, FeiJi's Down still false, and no
        // Down already sent this cycle.
        if (Plane.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("降落") &&
            !Plane.transform.Find("FeiJi").GetComponent<Animator>().GetBool("Down") && !_isDown)
        {
            Plane.transform.Find("FeiJi").GetComponent<Animator>().SetBool("Down", true);
            _isDown = true;
        }

        if (_isGo)
        {
            _hideTimer += Time.deltaTime;
            // Strictly more than 5 seconds of frame time since endNode was reached.
            if (_hideTimer > 5)
            {
                _hideTimer = 0;
                _isGo = false;
                Plane.SetActive(false);
            }
        }
    }

    private void creatNewVipCar()
    {
        var car = Instantiate(VipTuHaoPrefab, transform);
        car.transform.position = startNode.transform.position;
        car.GetComponent<Agent>().currentNode = startNode;
        // The selector stays off from spawn until the TuHao popup message re-enables it.
        stopNode.GetComponent<Node.NodeSelectorBase>().enabled = false;
        Plane.SetActive(true);
        Plane.GetComponent<Animator>().SetBool("ComeOn", true);
        Plane.GetComponent<Animator>().SetBool("Go", false);
        Plane.transform.Find("FeiJi").GetComponent<Animator>().SetBool("Go", false);
        Plane.transform.Find("FeiJi").GetComponent<Animator>().SetBool("Down", false);
        // Clearing these flags stops a cycle that is still running from hiding the plane or
        // skipping the Down trigger for the new spawn.
        _isDown = false;
        _isGo = false;
        _hideTimer = 0;
    }

    private void OnEnable()
    {
        Message.AddListener<Popup_Vip.CustomMessage>(OnMessage);
    }

    private void OnDisable()
    {
        Message.RemoveListener<Popup_Vip.CustomMessage>(OnMessage);
    }

    private void OnMessage(Popup_Vip.CustomMessage message)
    {
        if (message.Type == VipType.TuHao)
        {
            if (message.Num > 0)
            {
                // The money effect plays on Plane, not on the spawned car, which is not kept in a
                // field.
                EffectsManager.instance.SpawnParticleEffect(Plane.transform, ParticleName.MoneyBlast, false,
                    Global.serializeNumber(message.Num));
                GameDataManager.instance.AddMoney(message.Num);
            }

            _isTiming = true;
            stopNode.GetComponent<Node.NodeSelectorBase>().enabled = true;
        }
    }
}
