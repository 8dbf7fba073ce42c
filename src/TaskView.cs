/*
 * Keeps a list of TaskItem rows, keyed by task id, for saved tasks that are not yet completed.
 * OnShow re-inits existing rows and tops the list up through CreateNewTask. A TaskEvent for a
 * listed id destroys that row and tops the list up again. While the view is not hidden, Update
 * asks the data manager to refresh task progress every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.Utilities;
using PassengerTransportTycoon;

public class TaskView : MonoBehaviour, EventListener<TaskEvent>
{
	public Text completeText;
	public GameObject itemPrefab;
	public GameObject itemContent;
	/// <summary>
	/// Maps a task id to its row; CreateNewTask skips ids that are already present, so no key is
	/// added twice.
	/// </summary>
	Dictionary<int, TaskItem> _itemDic;
	// Start is called before the first frame update
	void Start()
    {
		_itemDic = new Dictionary<int, TaskItem>();
	}

	// Update is called once per frame
	void Update()
    {
		if (GetComponent<Doozy.Engine.UI.UIView>() && GetComponent<Doozy.Engine.UI.UIView>().IsHidden)
		{
			return;
		}
		
		SingletonBase<GameDataManager>.instance.UpdateTaskValue();
	}

	public void OnShow()
	{
		// With no rows, the list is built directly; otherwise rows are re-inited and new ones are
		// added only while the count is below Config.Task_Max_Show_Count.
		if (_itemDic.Count == 0)
		{
			CreateNewTask();
		}
		else
		{
			foreach (var item in _itemDic)
			{
				Debug.Log("初始化：" + item.Key);
				item.Value.Init(item.Key);
			}

			if(_itemDic.Count < Config.Task_Max_Show_Count)
			{
				CreateNewTask();
			}
		}
	}

	public void CreateNewTask()
	{
		TaskData[] taskArry = SingletonBase<GameConfigManager>.instance.Config.TaskConfig;
		List<int> completedIds = SingletonBase<GameDataManager>.instance.Domain.completedTaskIds;
		completeText.text = completedIds.Count+"/" + taskArry.Length;
		// Adds a row for every saved task that is neither completed nor already listed; the header
		// shows completed count over config task count, such as 3/20.
		for (int i = 0; i < SingletonBase<GameDataManager>.instance.Domain.tasks.Length; i++)
		{
			TaskDomain task = SingletonBase<GameDataManager>.instance.Domain.tasks[i];
			if (!completedIds.Contains(task.id) && !_itemDic.ContainsKey(task.id))
			{
				GameObject g = Instantiate(itemPrefab,itemContent.transform);
				TaskItem item = g.GetComponent<TaskItem>();
				item.Init(task.id);
				
				_itemDic.Add(task.id,item);

				Debug.Log("新增：" + task.id);
			}
		}
	}

	public void OnEvent(TaskEvent e)
	{
		Debug.Log("==========爸爸看到你的id:" + e.taskId + " " + _itemDic.Count);
		if (_itemDic.ContainsKey(e.taskId))
		{
			Destroy(_itemDic[e.taskId].gameObject);
			_itemDic.Remove(e.taskId);
			CreateNewTask();
		}
	}

	/// <summary>
	/// On enable, we start listening to events.
	/// </summary>
	protected virtual void OnEnable()
	{
		this.EventStartListening<TaskEvent>();
	}

	/// <summary>
	/// On disable, we stop listening to events.
	/// </summary>
	protected virtual void OnDisable()
	{
		this.EventStopListening<TaskEvent>();
	}
}
