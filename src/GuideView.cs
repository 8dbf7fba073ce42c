/*
 * Runs a step-numbered tutorial overlay whose current step _curId is mirrored into the saved
 * Domain.guideStepId. UpdateUI loads the step's GuideData and picks one of three presentations: a
 * finger moving to a target, the SanJ mode with the dialog hidden, or the dialog with portrait,
 * name and text. Update counts down the step delay, moves the finger toward the GameObject that
 * GuideManager.FingerGoDic holds for the step, and auto-advances plain steps after 5 seconds.
 * OnClick either advances a plain step or performs the step's action on its target. A config id of
 * -1 or -2 ends the guide and returns to the MainMenu node.
 */
using Core.Utilities;
using PassengerTransportTycoon;
using UnityEngine;
using UnityEngine.UI;
using Doozy.Engine.UI;
using Doozy.Engine.Nody;
using Doozy.Engine;

public class GuideView : MonoBehaviour
{
    public GameObject Finger;
    /// <summary>
    /// Starts at -1 so that the first UpdateUI always sees a change of step.
    /// </summary>
    private int _curId = -1;

    public GameObject Dialog;
    public Image HeadImg;
    public Text NameText;
    public Text DesText;
    public Sprite[] HeadSps;

    private GuideData _curCofing;
    private GraphController _controller;
    private float _timer;

    /// <summary>
    /// Seconds left before the step accepts clicks and the finger starts moving.
    /// </summary>
    private float _delayTimer;

    /// <summary>
    /// Counts the repeated button clicks of step 12.
    /// </summary>
    private float _clickCount;

    private GameObject _fingerTarget;

    private float _fingerDelayTimer;

    /// <summary>
    /// True when the finger is near its target or the step has no target; OnClick ignores input
    /// while it is false.
    /// </summary>
    private bool _isFingerArrive;

    /// <summary>
    /// Set when a finger step begins with the finger hidden. Update shows the finger once the delay
    /// has run out.
    /// </summary>
    private bool _isFingerWillShow;


    void Start()
    {
        // The graph controller is looked up by name; UpdateUI uses it to leave the guide.
        _controller = GraphController.Get("TransportGraphController");
        if (Global.isGuideRuning(false))
        {
            // Resume rule for the guide that isGuideRuning(true) reports: a saved step below 8
            // restarts at 0 and any other saved step resumes at 8. For example, a saved 5 becomes
            // 0 and a saved 12 becomes 8. Without that guide, a saved step above 100 resumes at
            // 101 and other values are left as they are.
            if (Global.isGuideRuning(true) && SingletonBase<GameDataManager>.instance.Domain.guideStepId < 8)
            {
                SingletonBase<GameDataManager>.instance.Domain.guideStepId = 0;
                UpdateUI();
            }
            else if (Global.isGuideRuning(true))
            {
                SingletonBase<GameDataManager>.instance.Domain.guideStepId = 8;
                UpdateUI();
            }
            else if (SingletonBase<GameDataManager>.instance.Domain.guideStepId > 100)
            {
                SingletonBase<GameDataManager>.instance.Domain.guideStepId = 101;
            }
        }

    }

    void UpdateUI()
    {
        //根据读取的存档来判断新手引导的引导数据
        if (SingletonBase<GameDataManager>.instance.Domain.guideStepId != _curId)
        {
            // The step only moves forward. If the save holds a lower step than _curId (say 9
            // against 12), the save is raised to 12; otherwise _curId follows the save.
            if (_curId > SingletonBase<GameDataManager>.instance.Domain.guideStepId)
            {
                SingletonBase<GameDataManager>.instance.Domain.guideStepId = _curId;
            }
            else
            {
                _curId = SingletonBase<GameDataManager>.instance.Domain.guideStepId;
            }
            _curCofing = SingletonBase<GameConfigManager>.instance.GetGuideDataById(_curId);
            // The config ids -1 and -2 mark the end of the guide.
            if (_curCofing.id != -1 && _curCofing.id != -2)
            {
                SingletonBase<GameDataManager>.instance.Domain.guideStepId = _curId;
                HeadImg.sprite = HeadSps[_curCofing.headId];
                NameText.text = _curCofing.name;
                DesText.text = _curCofing.des;
                // The delay blocks clicks and finger movement until Update counts it down.
                _delayTimer = _curCofing.delayTime;
                if (isShowFinger())
                {
                    // The finger isn't shown yet; Update shows it once the delay is over.
                    if (Finger.transform.Find("Image").GetComponent<UIView>().IsHidden)
                    {
                        _isFingerWillShow = true;
                    }
                    Dialog.GetComponent<UIView>().Hide();
                }
                else if (isShowSanJ())
                {
                    if (Finger.transform.Find("Image").GetComponent<UIView>().IsVisible)
                    {
                        _isFingerWillShow = false;
                        Finger.transform.Find("Image").GetComponent<UIView>().Hide();
                    }
                    Dialog.GetComponent<UIView>().Hide();
                }
                else
                {
                    if (Finger.transform.Find("Image").GetComponent<UIView>().IsVisible)
                    {
                        _isFingerWillShow = false;
                        Finger.transform.Find("Image").GetComponent<UIView>().Hide();
                    }
                    Dialog.GetComponent<UIView>().Show();
                }
                // Resets the auto-skip timer and the step 12 click count for the new step.
                _timer = 0;
                _clickCount = 0;
                Debug.Log("当前新手引导id:" + _curId);
            }
            else
            {
                // The end marker is written to the save. The overlay is hidden and control goes to
                // MainMenu, and -2 also hides the SanJ marker.
                SingletonBase<GameDataManager>.instance.Domain.guideStepId = _curCofing.id;
                this.GetComponent<UIView>().Hide();
                _controller.GoToNodeByName("MainMenu");
                if(SingletonBase<GameDataManager>.instance.Domain.guideStepId == -2)
                {
                    Singleton<GuideManager>.instance.HideSanJ();
                }
            }
        }
    }

    public void OnClick()
    {
        // Input is ignored during the step delay and while the finger is still travelling.
        if (_delayTimer > 0 || !_isFingerArrive)
        {
            return;
        }
        //普通点击事件
        if (isCanClick())
        {
            // A plain step advances by one, and UpdateUI loads the next step.
            _curId += 1;
            UpdateUI();
        }
        //非普通点击事件
        else 
        {
            if (_isFingerArrive)
            {
                // An action step works on its registered target. Navigation steps send a "GoTo …"
                // event with the target and then advance. Button steps call ExecuteClick and then
                // advance. The listed empty cases do nothing.
                switch (_curId)
                {
                    case 11:
                        GameEventMessage.SendEvent("GoTo LvUpFacility", Singleton<GuideManager>.instance.FingerGoDic[_curId]);
                        _curId += 1;
                        break;
                    case 12:
                        Singleton<GuideManager>.instance.FingerGoDic[_curId].GetComponent<UIButton>().ExecuteClick();
                        // Every click presses the button. Clicks 1 to 8 only raise the count from
                        // 0 to 8, and the ninth click sees 8 and advances the step.
                        if (_clickCount < 8)
                        {
                            _clickCount += 1;
                        }
                        else 
                        {
                            _curId += 1;
                        }
                        break;
                    case 16:
                        GameEventMessage.SendEvent("GoTo Park", Singleton<GuideManager>.instance.FingerGoDic[_curId]);
                        _curId += 1;
                        break;
                    case 13:
                    case 17:
                    case 19:
                    case 23:
                    case 24:
                    case 28:
                    case 29:
                    case 103:
                        Singleton<GuideManager>.instance.FingerGoDic[_curId].GetComponent<UIButton>().ExecuteClick();
                        _curId += 1;
                        break;
                    case 22:
                        GameEventMessage.SendEvent("GoTo LvUpBuilding", Singleton<GuideManager>.instance.FingerGoDic[_curId]);
                        _curId += 1;
                        break;
                    case 27:
                        GameEventMessage.SendEvent("GoTo LvUpBuilding", Singleton<GuideManager>.instance.FingerGoDic[_curId]);
                        _curId += 1;
                        break;
                    case 102:
                        GameEventMessage.SendEvent("GoTo Facility", Singleton<GuideManager>.instance.FingerGoDic[_curId]);
                        _curId += 1;
                        break;
                    case 14:
                        break;
                    case 15:
                        break;
                    case 18:
                        break;
                    case 20:
                        break;
                    case 21:
                        break;
                    case 25:
                        break;
                    case 26:
                        break;
                }
                // This runs after every action click; when the step didn't change, UpdateUI does
                // nothing.
                UpdateUI();
            }
        }
    }

    void Update()
    {
        // While the overlay is hidden, nothing runs, and that includes auto-skip.
        if (this.GetComponent<UIView>().IsHidden)
        {
            return;
        }

        // Plain steps advance on their own after more than 5 seconds, and the UpdateUI call at the
        // end of this method loads the new step.
        if (isCanAutoSkip())
        {
            _timer += Time.deltaTime;
            if (_timer > 5)
            {
                _timer = 0;
                _curId += 1;
            }
        }

        // A finger still to show runs this too, so a step with no delay shows it at once.
        if (_delayTimer != 0 || _isFingerWillShow) 
        {
            // If the delay is already 0 and the finger is pending, the delay goes negative, is
            // clamped back to 0, and the finger shows in the same frame.
            _delayTimer -= Time.deltaTime;
            if (_delayTimer <= 0) 
            {
                _delayTimer = 0;
                if (_isFingerWillShow && Finger.transform.Find("Image").GetComponent<UIView>().IsHidden) 
                {
                    Finger.transform.Find("Image").GetComponent<UIView>().Show();
                }
            }
        }

        // A step with no registered target counts as arrived, so its clicks aren't blocked.
        if (Singleton<GuideManager>.instance.FingerGoDic.ContainsKey(_curId))
        {
            _fingerTarget = Singleton<GuideManager>.instance.FingerGoDic[_curId];
            if (_delayTimer <= 0) 
            {
                if (_fingerTarget && _fingerTarget.GetComponent<RectTransform>())
                {
                    // The distance is measured in screen pixels between the finger and the target.
                    Vector3 first = Camera.main.WorldToScreenPoint(Finger.transform.position);
                    Vector3 second = Camera.main.WorldToScreenPoint(_fingerTarget.transform.position);
                    float dis = Vector3.Distance(first, second);
                    // Within 50 pixels the finger counts as arrived and stops moving.
                    if (dis < 50)
                    {
                        _isFingerArrive = true;
                    }
                    else if (dis < 10)
                    {
                        Finger.transform.position = Camera.main.ScreenToWorldPoint(second);
                    }
                    else
                    {
                        _isFingerArrive = false;
                        // Otherwise the finger covers deltaTime*4 of the remaining screen distance
                        // each frame, for example about 6.7% at 60 fps, so it slows as it nears
                        // the target. The screen z from WorldToScreenPoint keeps its depth when
                        // converted back.
                        Finger.transform.position = Camera.main.ScreenToWorldPoint(Vector3.Lerp(first, second, Time.deltaTime * 4));
                    }
                }
                else
                {
                    // A destroyed target, or one without a RectTransform, counts as arrived.
                    _isFingerArrive = true;
                }
            }

        }
        else
        {
            _isFingerArrive = true;
        }

        if (Global.isGuideRuning(false))
        {
            // Calling UpdateUI every frame picks up step changes from auto-skip or from other code
            // writing the save.
            UpdateUI();
        }
    }

    private bool isCanAutoSkip() 
    {
        // The steps that auto-skip are exactly the steps that advance on a plain click.
        return isCanClick();
    }

    private bool isCanClick() 
    {
        return _curId == 0 || _curId == 3 || _curId == 7 || _curId == 8 || _curId == 9 || _curId == 10 || _curId == 14 || _curId == 15 || _curId == 18 || _curId == 20 || _curId == 21 || _curId == 25 || _curId == 26 || _curId == 30 || _curId == 31 || _curId == 32 || _curId == 101 || _curId == 104 || _curId == 105;
    }

    private bool isShowSanJ() 
    {
        // Step 104 is also in isCanClick. UpdateUI tests finger steps first and SanJ steps second,
        // so 104 shows SanJ and still advances on a click or by auto-skip.
        return _curId == 11 || _curId == 16 || _curId == 22 || _curId == 27 || _curId == 102 || _curId == 104;
    }

    private bool isShowFinger() 
    {
        // These steps are the action cases in OnClick that click a button: step 12 and the
        // ExecuteClick cases.
        return _curId == 12 || _curId == 13 || _curId == 17 || _curId == 19 || _curId == 23 || _curId == 24 || _curId == 28 || _curId == 29 || _curId == 103;
    }
}
