/*
 * Shows one task row and pays out its reward. Init fills the fixed texts and the award icon from
 * config, plus the saved progress. After that, Update refreshes the progress bar, value text and
 * button by id every frame. OnClick grants money for award type 0 or diamonds for type 1, marks
 * the task complete and raises a TaskEvent so the list can remove the row.
 */
using UnityEngine;
using UnityEngine.UI;
using Doozy.Engine.Progress;
using Core.Utilities;
using Doozy.Engine.UI;

public struct TaskEvent
{
	public int taskId;
	/// <summary>
	/// One reused static instance; Trigger overwrites its id before each send.
	/// </summary>
	private static TaskEvent e;
	public static void Trigger(int taskId)
	{
		e.taskId = taskId;
		EventManager.TriggerEvent(e);
	}
}

public class TaskItem : MonoBehaviour
{
	public Text nameText;
	public Text desText;
	public Image awardImg1;
	public Image awardImg2;
	public Text awardText;
	public Progressor valuePro;
	public Text valueText;
	public UIButton button;
	/// <summary>
	/// Task id set by Init; updateUI and OnClick look up config and save data through it.
	/// </summary>
	int _id;

	// Start is called before the first frame update
	void Start()
    {
        

	}

	// Update is called once per frame
	void Update()
    {
		updateUI();
	}

	public void Init(int id)
	{
		_id = id;
		TaskData taskData = SingletonBase<GameConfigManager>.instance.GetTaskById(id);
		TaskDomain taskDomain = SingletonBase<GameDataManager>.instance.GetTaskId(id);

		nameText.text = taskData.name;
		desText.text = taskData.des;
		awardText.text = PassengerTransportTycoon.Global.serializeNumber(taskData.awardNum);
		valuePro.SetMax(taskData.taskValue);
		valuePro.SetValue(taskDomain.value);

		// Award type 0 shows the first icon and type 1 the second; other types leave both icons
		// untouched.
		if(taskData.awardType == 0)
		{
			awardImg1.gameObject.SetActive(true);
			awardImg2.gameObject.SetActive(false);
		}
		else if(taskData.awardType == 1)
		{
			awardImg1.gameObject.SetActive(false);
			awardImg2.gameObject.SetActive(true);
		}

		valueText.text = taskDomain.value + "/" + taskData.taskValue;

		// The button is enabled once progress reaches the target, as at 5/5 or 6/5.
		if (taskDomain.value >= taskData.taskValue)
		{
			button.EnableButton();
		}
		else
		{
			button.DisableButton();
		}
	}

	void updateUI()
	{
		TaskData taskData = SingletonBase<GameConfigManager>.instance.GetTaskById(_id);
		TaskDomain taskDomain = SingletonBase<GameDataManager>.instance.GetTaskId(_id);

		
		valuePro.SetValue(taskDomain.value);

		valueText.text = taskDomain.value + "/" + taskData.taskValue;

		if (taskDomain.value >= taskData.taskValue)
		{
			button.EnableButton();
		}
		else
		{
			button.DisableButton();
		}
	}

	public void OnClick()
	{
		TaskData taskData = SingletonBase<GameConfigManager>.instance.GetTaskById(_id);
		// For any other award type nothing is paid and the task is not marked complete, but the
		// event is still raised.
		if (taskData.awardType == 0)
		{
			SingletonBase<GameDataManager>.instance.AddMoney(taskData.awardNum);
			SingletonBase<GameDataManager>.instance.CompletedTaskById(_id);
		}
		else if (taskData.awardType == 1)
		{
			SingletonBase<GameDataManager>.instance.AddDiamond(taskData.awardNum);
			SingletonBase<GameDataManager>.instance.CompletedTaskById(_id);
		}

		Debug.Log("触发view事件，完成");
		TaskEvent.Trigger(_id);
	}
}
