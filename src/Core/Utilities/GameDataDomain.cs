/*
 * Defines the serializable save state: small records for buildings, facilities, tasks, currency,
 * propaganda and double earnings, gathered into GameDataDomain. Its constructor builds a fresh
 * game from GameConfigManager's configuration, unlocking the first buildings and facilities and
 * taking the first configured tasks. GameDataDomain.copyData then overlays a loaded save onto that
 * fresh object, field by field. Each record's copyData overwrites its own fields from another
 * instance, so a fresh default object must exist before a save is merged into it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Numerics;

namespace Core.Utilities
{
    /// <summary>
    /// Tracks one propaganda entry by id together with its remaining time, which starts at 0.
    /// </summary>
    [System.Serializable]
    public class PropagandaDomain
    {
        public int id;
        public float timeLeft;

        public PropagandaDomain(int _id)
        {
            id = _id;
            timeLeft = 0;
        }

        public void copyData(PropagandaDomain domain)
        {
            id = domain.id;
            timeLeft = domain.timeLeft;
        }

    }

    [System.Serializable]
    public class CurrencyDomain
    {
        /// <summary>
        /// BigInteger means money is not bounded by a 64-bit range; a new game starts with 50000
        /// money and no diamonds.
        /// </summary>
        public BigInteger money;
        public int diamond;

        public CurrencyDomain()
        {
            money = 50000;
            diamond = 0;
        }

        public void copyData(CurrencyDomain domain)
        {
            money = domain.money;
            diamond = domain.diamond;
        }

    }


    /// <summary>
    /// All three levels start at 0 while the facility is locked; UnLock sets each level to 1 and
    /// clears the lock.
    /// </summary>
    [System.Serializable]
    public class FacilityDomain
    {
        public int id;
        public int level_1;
        public int level_2;
        public int level_3;
        public bool isLock;

        public FacilityDomain(int _id)
        {
            id = _id;
            level_1 = 0;
            level_2 = 0;
            level_3 = 0;
            isLock = true;
        }

        public void copyData(FacilityDomain domain)
        {
            id = domain.id;
            level_1 = domain.level_1;
            level_2 = domain.level_2;
            level_3 = domain.level_3;
            isLock = domain.isLock;
        }

        public void UnLock()
        {
            level_1 = 1;
            level_2 = 1;
            level_3 = 1;
            isLock = false;
        }
    }


    [System.Serializable]
    public class BuildDomain
    {
        public int id;
        [SerializeField]
        public List<int> childrenlevels;

        public BuildDomain(int _id)
        {
            id = _id;
            childrenlevels = new List<int>();
        }

        public void copyData(BuildDomain domain)
        {
            id = domain.id;
            if (domain.childrenlevels != null && domain.childrenlevels.Count > 0)
            {
                // A null or empty saved list keeps the current one; a non-empty saved list is
                // taken by reference, so both objects then share it.
                childrenlevels = domain.childrenlevels;
            }
        }

        public void UnLock()
        {
            childrenlevels.Add(1);
        }
    }


    [System.Serializable]
    public class TaskDomain
    {
        public int id;
        public int value;

        public TaskDomain(int _id)
        {
            id = _id;
            value = 0;
        }

        public void copyData(TaskDomain domain)
        {
            id = domain.id;
            value = domain.value;
        }

    }


    [System.Serializable]
    public class DoubleEarnDomain
    {
        public float time;
        public int count;

        public DoubleEarnDomain()
        {
            time = 0;
            count = 0;
        }

        public void copyData(DoubleEarnDomain domain)
        {
            time = domain.time;
            count = domain.count;
        }
    }


    [System.Serializable]
    public class GameDataDomain
    {
        public BuildDomain[] buildDomains;
        public FacilityDomain[] facilities;
        [SerializeField]
        public List<int> completedTaskIds;
        public TaskDomain[] tasks;
        public CurrencyDomain currency;
        public PropagandaDomain propaganda;
        public DoubleEarnDomain doubleEarn;

        public long offLineSecond;

        public int guideStepId;

        public GameDataDomain()
        {
            // Needs GameConfigManager.instance with its config already loaded; one BuildDomain is
            // made per configured building, in config order and carrying its id.
            buildDomains = new BuildDomain[GameConfigManager.instance.Config.BuidingConfig.Length];
            for (int i = 0; i < GameConfigManager.instance.Config.BuidingConfig.Length; i++)
            {
                buildDomains[i] = new BuildDomain(GameConfigManager.instance.Config.BuidingConfig[i].id);
            }
            // A fresh game unlocks the first three buildings and the first two facilities, so the
            // config needs at least three buildings and two facilities or these indexes throw.
            buildDomains[0].UnLock();
            buildDomains[1].UnLock();
            buildDomains[2].UnLock();

            facilities = new FacilityDomain[GameConfigManager.instance.Config.FacilityConfig.Length];
            for (int i = 0; i < GameConfigManager.instance.Config.FacilityConfig.Length; i++)
            {
                facilities[i] = new FacilityDomain(GameConfigManager.instance.Config.FacilityConfig[i].id);
            }
            facilities[0].UnLock();
            facilities[1].UnLock();

            completedTaskIds = new List<int>();
            // The task array has exactly Task_Max_Show_Count slots, filled from the first entries
            // of TaskConfig, which must hold at least that many.
            tasks = new TaskDomain[PassengerTransportTycoon.Config.Task_Max_Show_Count];
            for (int i = 0; i < PassengerTransportTycoon.Config.Task_Max_Show_Count; i++)
            {
                tasks[i] = new TaskDomain(GameConfigManager.instance.Config.TaskConfig[i].id);
            }

            currency = new CurrencyDomain();
            propaganda = new PropagandaDomain(0);
            doubleEarn = new DoubleEarnDomain();
            offLineSecond = 0;
            guideStepId = 0;

            Debug.Log("初始化解锁");
        }

        public void copyData(GameDataDomain domain)
        {

            // Each section is merged only when the save holds a non-null or non-empty value;
            // otherwise the constructor's fresh defaults stay.
            if (domain.buildDomains != null && domain.buildDomains.Length != 0)
            {
                // Buildings are copied by position, not id; entries past a shorter saved array keep
                // their defaults.
                for (int i = 0; i < GameConfigManager.instance.Config.BuidingConfig.Length && i < domain.buildDomains.Length; i++)
                {
                    buildDomains[i].copyData(domain.buildDomains[i]);
                }
            }
            if (domain.facilities != null && domain.facilities.Length != 0)
            {
                // Facilities are matched by id rather than position: for each configured facility,
                // the first saved entry with the same id is copied in, and a configured facility
                // absent from the save keeps its locked default.
                for (int i = 0; i < GameConfigManager.instance.Config.FacilityConfig.Length; i++)
                {
                    FacilityData f = GameConfigManager.instance.Config.FacilityConfig[i];
                    for (int j = 0; j < domain.facilities.Length; j++)
                    {
                        var item = domain.facilities[j];
                        if (item.id == f.id)
                        {
                            facilities[i].copyData(item);
                            break;
                        }
                    }
                    if (facilities[i] == null)
                    {
                        facilities[i] = new FacilityDomain(f.id);
                    }

                }
            }


            if (domain.completedTaskIds != null && domain.completedTaskIds.Count > 0)
            {
                // The saved list is taken by reference, not copied.
                completedTaskIds = domain.completedTaskIds;
            }

            if (domain.tasks != null && domain.tasks.Length != 0)
            {
                // Takes the saved array itself, which holds fewer than Task_Max_Show_Count tasks
                // once few are left.
                tasks = domain.tasks;
            }

            if (domain.currency != null)
            {
                currency.copyData(domain.currency);
            }

            if (domain.propaganda != null)
            {
                propaganda.copyData(domain.propaganda);
            }

            if (domain.doubleEarn != null)
            {
                doubleEarn.copyData(domain.doubleEarn);
            }
            // Unlike the sections above, these two values are copied even when the save holds 0,
            // so a zero in the save replaces the current value.
            offLineSecond = domain.offLineSecond;

            Debug.Log("domain.guideStepId:" + domain.guideStepId);
            guideStepId = domain.guideStepId;
        }

    }
}
