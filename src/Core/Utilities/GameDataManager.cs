/*
 * Holds the player's persistent save, a GameDataDomain, and is where currency, buildings,
 * facilities, propaganda and tasks are read and changed. Init loads the saved domain once. After
 * that, most mutators write the whole domain back through SaveLoadManager.Save right away. Update
 * also refreshes tasks and saves roughly once per second. GameManager calls Update each frame and
 * forwards pause and quit events here, so offline time is measured in OnApplicationPause. Facility
 * level ranges and task lists are resolved by id against GameConfigManager's config tables.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Numerics;
using Doozy.Engine.UI;
using PassengerTransportTycoon;
using UnityEngine;

namespace Core.Utilities
{
    class GameDataManager : SingletonBase<GameDataManager>
    {
        /// <summary>
        /// Folder and file names passed together to SaveLoadManager on both load and save; changing
        /// either makes Init look for the save somewhere else.
        /// </summary>
        protected const string _saveFolderName = "InGameDataManager/";
        protected const string _saveFileName = "InGameData.settings";

        private GameDataDomain _domain;

        /// <summary>
        /// Seconds accumulated since the last periodic task refresh and save in Update.
        /// </summary>
        float _timer;

        public GameDataDomain Domain
        {
            get
            {
                return _domain;
            }
            set
            {
                _domain = value;
            }
        }
        
        /// <summary>
        /// Time spent away, in the unit Global.GetTimeStamp(true) returns, capped at
        /// Config.Offline_Award_MaxTime. It is set on resume and left unchanged otherwise,
        /// including when no departure stamp was stored.
        /// </summary>
        public long OfflineInterval { get; set; }

        /// <summary>
        /// Starts from a default domain and copies the loaded one onto it only when Load returns
        /// something, so a missing save leaves the defaults in place rather than null.
        /// </summary>
        protected override void Init()
        {
            _domain = new GameDataDomain();
            var gameDataDomain = Core.Data.SaveLoadManager.Load(_saveFileName, _saveFolderName, null);
            if (gameDataDomain != null)
                _domain.copyData((GameDataDomain)gameDataDomain);
        }

        public void Update()
        {
            // The counter is reset to zero rather than reduced by one, so any time past the
            // one-second mark is discarded and the refresh runs roughly once per second.
            _timer += Time.deltaTime;

            if (_timer > 1f)
            {
                _timer = 0f;

                // With default arguments this re-derives task values from the current state and
                // tops up the shown task list before the save below.
                UpdateTaskValue();
                SaveData();
            }

            // 宣传…
            _domain.propaganda.timeLeft -= Time.deltaTime;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public void SaveData()
        {
            Core.Data.SaveLoadManager.Save(_domain, _saveFileName, _saveFolderName);
        }

        /// <summary>
        /// Sums Global.BuildingServiceSpeed over every child level of every building with this id;
        /// an unknown id or a building with no children gives 0. Example: child levels [1, 3] give
        /// BuildingServiceSpeed(1) + BuildingServiceSpeed(3).
        /// </summary>
        public float GetBuildingTotalService(int id)
        {
            float r = 0;
            for (int i = 0; i < _domain.buildDomains.Length; i++)
            {
                var build = _domain.buildDomains[i];
                if (build.id == id)
                {
                    for (int j = 0; j < build.childrenlevels.Count; j++)
                    {
                        var lv = build.childrenlevels[j];
                        r += Global.BuildingServiceSpeed(lv);
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// 根据ID 查找此建筑等级
        /// </summary>
        /// <param name="id"></param>
        public int GetBuildingLvById(int id, int childIdx)
        {
            for (int i = 0; i < _domain.buildDomains.Length; i++)
            {
                var build = _domain.buildDomains[i];
                if (build.id == id)
                {
                    // An index past the end is treated as not built and returns 0, as does an
                    // unknown building id.
                    if (build.childrenlevels.Count > childIdx)
                    {
                        return build.childrenlevels[childIdx];
                    }
                    else
                    {
                        return 0;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Raises one child level of the first building with this id and saves. childIdx must be a
        /// valid index into childrenlevels. An unknown id changes nothing and skips the save.
        /// </summary>
        public void LvUpBuildingById(int id ,int childIdx)
        {
            for (int i = 0; i < _domain.buildDomains.Length; i++)
            {
                var build = _domain.buildDomains[i];
                if (build.id == id)
                {
                    build.childrenlevels[childIdx] += 1;
                    SaveData();
                    break;
                }
            }
        }
        
        /// <summary>
        /// 新建此建筑
        /// </summary>
        public void BuildNewBuildingById(int id)
        {
            for (int i = 0; i < _domain.buildDomains.Length; i++)
            {
                var build = _domain.buildDomains[i];
                if (build.id == id)
                {
                    // Unlocks only the first matching building and, unlike the level-up methods,
                    // does not call SaveData; the change is written by the next periodic or
                    // explicit save.
                    build.UnLock();
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the first building with this id, or null when none matches.
        /// </summary>
        public BuildDomain GetBuildingDomainById(int id)
        {
            for (int i = 0; i < _domain.buildDomains.Length; i++)
            {
                var build = _domain.buildDomains[i];
                if (build.id == id)
                {
                    return build;
                }
            }

            return null;
        }

        /// <summary>
        /// focus is true when the app goes to the background, and then the current timestamp is
        /// stored and saved. On return the elapsed time is computed from that stamp. Example:
        /// stored 1000, now 1500 and a cap of 300 give OfflineInterval 300. When that reaches
        /// Config.Offline_Award_Interval, the offline popup opens unless the guide is running.
        /// </summary>
        public void OnApplicationPause(bool focus)
        {
            if (focus)
            {
                _domain.offLineSecond = Global.GetTimeStamp(true);
                Debug.Log("进入后台："+_domain.offLineSecond);

                SaveData();
                
            }
            else
            {
                // A zero stamp means no departure was recorded, so OfflineInterval keeps its
                // previous value.
                if (_domain.offLineSecond != 0)
                {
                    var now = Global.GetTimeStamp(true);
                    OfflineInterval = now - _domain.offLineSecond;
                    if (OfflineInterval >= Config.Offline_Award_MaxTime)
                    {
                        OfflineInterval = Config.Offline_Award_MaxTime;
                    }
                }
                if (OfflineInterval >= Config.Offline_Award_Interval)
                {
                    Debug.Log("离线时间:" + OfflineInterval);
                    if (!Global.isGuideRuning(true))
                        UIPopupManager.ShowPopup("Popup_Offline", true, false, "MasterCanvas");
                
                }
                
                // Offline time also runs down the active propaganda, floored at zero, and the
                // stamp is renewed so the same gap is not counted again.
                _domain.propaganda.timeLeft -= OfflineInterval;

                if (_domain.propaganda.timeLeft < 0)
                    _domain.propaganda.timeLeft = 0;
                _domain.offLineSecond = Global.GetTimeStamp(true);
                SaveData();
                
            }
            
        }

        /// <summary>
        /// Stamps the quit time so the next resume, including the startup one GameManager triggers,
        /// can measure time offline.
        /// </summary>
        public void OnApplicationQuit()
        {
            _domain.offLineSecond = Global.GetTimeStamp(true);
            SaveData();
        }

        #region 货币管理

        public BigInteger GetMoney()
        {
            return _domain.currency.money;
        }

        public int GetDiamond()
        {
            return _domain.currency.diamond;
        }

        /// <summary>
        /// Only positive amounts are doubled while AdManager's doubleSwitch is on, so spending (a
        /// negative amount) is never doubled. Example: 50 with the switch on adds 100, while -50
        /// subtracts 50.
        /// </summary>
        public void AddMoney(BigInteger moneyToAdd)
        {
            if (Singleton<AdManager>.instance.doubleSwitch && moneyToAdd > 0)
            {
                _domain.currency.money += moneyToAdd * 2;
            }
            else
            {
                _domain.currency.money += moneyToAdd; 
            }
            
            SaveData();
        }

        /// <summary>
        /// Overwrites the balance directly, so the ad doubling in AddMoney does not apply.
        /// </summary>
        public void SetMoney(BigInteger money)
        {
            _domain.currency.money = money;
            SaveData();
        }

        public void AddDiamond(int diamondToAdd)
        {
            _domain.currency.diamond += diamondToAdd;
            SaveData();
        }
        
        public void SetDiamond(int diamond)
        {
            _domain.currency.diamond = diamond;
            SaveData();
        }

        #endregion

        #region 设施管理


        /// <summary>
        /// 解锁设施 By ID
        /// </summary>
        /// <param name="_id"></param>
        public void UnlockFacilityById(int _id)
        {
            // Unlocks and saves only the first facility with this id; an unknown id does nothing.
            for (int i = 0; i < _domain.facilities.Length; i++)
            {
                if (_domain.facilities[i].id == _id)
                {
                    _domain.facilities[i].UnLock();
                    SingletonBase<GameDataManager>.instance.SaveData();
                    break;
                }
            }
        }
        

        /// <summary>
        /// An id with no matching facility is reported as locked.
        /// </summary>
        public bool IsLockFacilityById(int _id)
        {
            for (int i = 0; i < _domain.facilities.Length; i++)
            {
                if (_domain.facilities[i].id == _id)
                {
                    return SingletonBase<GameDataManager>.instance.Domain.facilities[i].isLock;
                }
            }

            return true;
        }

        public FacilityDomain GetFacilityById(int _id)
        {
            for (int i = 0; i < _domain.facilities.Length; i++)
            {
                if (_domain.facilities[i].id == _id)
                {
                    return _domain.facilities[i];
                }
            }

            return null;
        }
        
        /// <summary>
        /// 总获取每秒
        /// </summary>
        /// <returns></returns>
        public BigInteger GetFacilityEarnTotalPerS()
        {
            BigInteger add = 0;
            // Starts at index 1, so the facility at index 0 is never included. Each unlocked
            // facility after it adds Global.FacilityEarnPerS for its id.
            for (int i = 1; i < _domain.facilities.Length; i++)
            {
                if (!_domain.facilities[i].isLock)
                {
                    add += Global.FacilityEarnPerS(_domain.facilities[i].id);
                }
            }
            return add;
        }

        public float GetFacilitySeatTotalPerS()
        {
            float add = 0;
            // Same index-1 start as the earnings total, summing Global.FacilitySeatPerS over the
            // unlocked facilities.
            for (int i = 1; i < _domain.facilities.Length; i++)
            {
                if (!_domain.facilities[i].isLock)
                {
                    add += Global.FacilitySeatPerS(_domain.facilities[i].id);
                }
            }

            return add;
        }

        /// <summary>
        /// 查询当前设施等级数据ID
        /// </summary>
        /// <param name="_id"></param>
        /// <returns></returns>
        public FacilityChild GetFacilityCurrentChildIdById(int _id)
        {
            for (int i = 0; i < _domain.facilities.Length; i++)
            {
                var facilityDomain = _domain.facilities[i];
                if (facilityDomain.id == _id)
                {
                    var server = SingletonBase<GameConfigManager>.instance.GetFacilityById(_id);
                    for (int j = 0; j < server.children.Length; j++)
                    {
                        var child = server.children[j];
                        // Picks the first config child where minLv <= level_1 < maxLv holds, with
                        // a maxLv of -1 meaning no upper bound. Example: children [0,5), [5,10),
                        // [10,-1] and level_1 7 give the second child.
                        if (facilityDomain.level_1 >= child.minLv)
                        {
                            if (facilityDomain.level_1 < child.maxLv || child.maxLv == -1)
                            {
                                return child;
                            }
                        }

                    }

                    // No range matched, so the last child is used. A facility id absent from the
                    // domain gets an empty FacilityChild instead.
                    return server.children[server.children.Length - 1];
                }
            }

            return new FacilityChild();
        }
        
        /// <summary>
        /// 查询当前设施等级数据ID
        /// </summary>
        /// <param name="_id"></param>
        /// <returns></returns>
        public FacilityChild GetFacilityNextChildIdById(int _id)
        {
            for (int i = 0; i < _domain.facilities.Length; i++)
            {
                var facilityDomain = _domain.facilities[i];
                if (facilityDomain.id == _id)
                {
                    var server = SingletonBase<GameConfigManager>.instance.GetFacilityById(_id);
                    for (int j = 0; j < server.children.Length; j++)
                    {
                        var child = server.children[j];
                        if (facilityDomain.level_1>=child.minLv)
                        {
                            if (facilityDomain.level_1< child.maxLv || child.maxLv == -1)
                            {
                                // Returns the child after the current one. When the current child
                                // is the last, an empty FacilityChild signals that there is no
                                // next stage. Example: with three children and level_1 in the last
                                // range, the result is empty.
                                if (j + 1 < server.children.Length)
                                {
                                    return server.children[j + 1];
                                }
                                else
                                {
                                    return new FacilityChild();
                                }
                            }
                        }
                    }

                    // If no range contains the level, the last child is returned, which is the
                    // same value the current-child lookup gives in that case.
                    return server.children[server.children.Length - 1];
                }
            }

            return new FacilityChild();
        }

        /// <summary>
        /// 升级设施
        /// </summary>
        /// <param name="id"></param> 设施ID
        /// <param name="idx"></param> 设施升级类型  0:第一种 、 1:第二个种 、2: 第三种
        public void LvUpFacilityById(int id, int idx)
        {
            // Every facility with this id is raised, and SaveData runs even when none matched or
            // idx is not 0, 1 or 2.
            for (int i = 0; i < _domain.facilities.Length; i++)
            {
                var facility = _domain.facilities[i];
                if (facility.id == id)
                {
                    switch (idx)
                    {
                        case 0:
                            // The first level track has no cap here.
                            facility.level_1 += 1;
                            break;
                        case 1:
                        {
                            // Second-track caps depend on the facility: id 0 uses
                            // Park_Max_Level2_3, id 3 uses Facility_SM_Max_Level2 (also the queue
                            // length GameManager gives facility 3), and all others use
                            // Facility_Max_Level2. A level already at or above its cap is set to
                            // the cap.
                            if (id == 0)
                            {
                                if (facility.level_2 >= Config.Park_Max_Level2_3)
                                {
                                    facility.level_2 = Config.Park_Max_Level2_3;
                                }
                                else
                                {
                                    facility.level_2 += 1;    
                                }
                            }
                            else if (id == 3)
                            {
                                if (facility.level_2 >= Config.Facility_SM_Max_Level2)
                                {
                                    facility.level_2 = Config.Facility_SM_Max_Level2;
                                }
                                else
                                {
                                    facility.level_2 += 1;    
                                }
                            }
                            else
                            {
                                if (facility.level_2 >= Config.Facility_Max_Level2)
                                {
                                    facility.level_2 = Config.Facility_Max_Level2;
                                }
                                else
                                {
                                    facility.level_2 += 1;    
                                }
                            }
                            break;
                        }
                        case 2:
                        {
                            // The third-track cap is Park_Max_Level2_3 for id 0 and
                            // Facility_Max_Level3 for every other id, with no special case for id
                            // 3.
                            if (id == 0)
                            {
                                if (facility.level_3 >= Config.Park_Max_Level2_3)
                                {
                                    facility.level_3 = Config.Park_Max_Level2_3;
                                }
                                else
                                {
                                    facility.level_3 += 1;    
                                }
                            }
                            else
                            {
                                if (facility.level_3 >= Config.Facility_Max_Level3)
                                {
                                    facility.level_3 = Config.Facility_Max_Level3;
                                }
                                else
                                {
                                    facility.level_3 += 1;    
                                }
                            }
                            break;
                        }
                    }
                }
            }

            SaveData();
        }
        
        #endregion

        #region 宣传

        /// <summary>
        /// 开始宣
        /// </summary>
        /// <param name="_id"></param>
        /// <param name="_time"></param>
        public void StartPropaganda(int _id, float _time)
        {
            // Replaces any running propaganda; timeLeft then counts down in Update and by the
            // offline interval on resume.
            _domain.propaganda.id = _id;
            _domain.propaganda.timeLeft = _time;
            SaveData();
        }

        #endregion


        #region 任务

        /// <summary>
        /// Records the id as completed and drops the first shown task with that id. It then appends
        /// the first config task that is neither completed nor already shown, replaces the array
        /// and saves. Only one task is added, so the shown count stays the same whenever a
        /// replacement exists.
        /// </summary>
        public void CompletedTaskById(int _id)
        {
            _domain.completedTaskIds.Add(_id);

            var tempList = new List<TaskDomain>();
            for (int i = 0; i < _domain.tasks.Length; i++)
            {
                tempList.Add(_domain.tasks[i]);
            }

            for (int i = 0; i < tempList.Count; i++)
            {
                var task = tempList[i];

                if (task.id == _id)
                {
                    tempList.RemoveAt(i);
                    break;
                }
            }


            var taskConfig = SingletonBase<GameConfigManager>.instance.Config.TaskConfig;
            for (int i = 0; i < taskConfig.Length; i++)
            {
                var config = taskConfig[i];

                if (!_domain.completedTaskIds.Contains(config.id) && tempList.Find(v => v.id == config.id) == null)
                {
                    tempList.Add(new TaskDomain(config.id));

                    break;
                }
            }

            _domain.tasks = tempList.ToArray();

            SaveData();
        }


        public TaskDomain GetTaskId(int _id)
        {
            for (int i = 0; i < _domain.tasks.Length; i++)
            {
                if (_domain.tasks[i].id == _id)
                {
                    return _domain.tasks[i];
                }
            }

            return null;
        }

        /// <summary>
        /// 根据类型和设施ID 和 加减值 更新此任务值
        ///  服务于类任务
        /// </summary>
        /// <param name="targetType"></param>
        /// <param name="targetId"></param>
        /// <param name="taskType"></param>
        /// <param name="add"></param>
        public void UpdateTaskValue(int targetType = -1, int targetId = -1, int taskType = -1, int add = -1)
        {
            // Works on a copy so tasks can be removed during the loop; the result replaces
            // _domain.tasks at the end.
            var tempList = new List<TaskDomain>();
            for (int i = 0; i < _domain.tasks.Length; i++)
            {
                tempList.Add(_domain.tasks[i]);
            }

            for (int i = 0; i < tempList.Count; i++)
            {
                var task = tempList[i];

                var server = SingletonBase<GameConfigManager>.instance.GetTaskById(task.id);

                // Values are re-derived from state, not accumulated. With targetType 0, a task
                // reads facility level_1 (taskType 0) or Global.FacilitySeat (taskType 3). With
                // targetType 1 and taskType 4, it reads the building's child count.
                if (server.targetType == 0)
                {
                    FacilityDomain facility = SingletonBase<GameDataManager>.instance.GetFacilityById(server.targetId);

                    if (server.taskType == 0)
                    {
                        task.value = facility.level_1;
                    }
                    else if (server.taskType == 3)
                    {
                        task.value = Global.FacilitySeat(server.targetId);
                    }
                }else if (server.targetType == 1)
                {
                    BuildDomain building = SingletonBase<GameDataManager>.instance.GetBuildingDomainById(server.targetId);
                    if (server.taskType == 4)
                    {
                        task.value = building.childrenlevels.Count;
                    }
                }

                // The explicit increment applies only when all three arguments equal the task's
                // config, and for derived types it is added on top of the value just set.
                if (targetType == server.targetType && targetId == server.targetId && taskType == server.taskType)
                    task.value += add;

                // Stepping i back after RemoveAt keeps the next task from being skipped.
                if (_domain.completedTaskIds.Contains(server.id))
                {
                    tempList.RemoveAt(i);
                    i--;
                }
                
            }

            // 补充显示的任务
            if (tempList.Count < Config.Task_Max_Show_Count)
            {
                // Fills the list in config order with tasks that are neither completed nor shown,
                // up to Config.Task_Max_Show_Count. Example: a cap of 3 with one task shown adds
                // the first two eligible config entries.
                var taskConfig = SingletonBase<GameConfigManager>.instance.Config.TaskConfig;
                for (int i = 0; i < taskConfig.Length; i++)
                {
                    var config = taskConfig[i];

                    if (!_domain.completedTaskIds.Contains(config.id) && tempList.Find(v => v.id == config.id) == null
                                                                      && tempList.Count < Config.Task_Max_Show_Count)
                        tempList.Add(new TaskDomain(config.id));
                    if (tempList.Count >= Config.Task_Max_Show_Count)
                        break;
                }    
            }
            

            _domain.tasks = tempList.ToArray();

            SaveData();
        }

        #endregion
    }
}
