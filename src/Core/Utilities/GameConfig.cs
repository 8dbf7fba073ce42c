namespace Core.Utilities
{
    /// <summary>
    /// The whole of Resources/config, read by GameConfigManager.
    /// </summary>
    [System.Serializable]
    public class GameConfig
    {
        public FacilityData[] FacilityConfig;
        public PropagandaData[] PropagandaConfig;
        public TaskData[] TaskConfig;
        public BuildData[] BuidingConfig;
        public GuideData[] GuideConfig;
    }

    /// <summary>
    /// value1: level-up cost base, price base, price per level; value2: seat-up cost base, seats
    /// base, seats per level; value3: queue-up cost base, interval base, interval step.
    /// </summary>
    [System.Serializable]
    public class FacilityData
    {
        public int id;
        public string name;
        public string des;
        public string newCost;
        public float[] value1;
        public float[] value2;
        public float[] value3;
        public FacilityChild[] children;
        public string[] lvUpName;
        public string[] lvUpDes;
    }

    /// <summary>
    /// One tier of a facility, from minLv up to maxLv (exclusive); -1 marks the last tier.
    /// </summary>
    [System.Serializable]
    public class FacilityChild
    {
        public int id;
        public int minLv;
        public int maxLv;
        public float add;
        public string name;
        public string des;
    }

    [System.Serializable]
    public class PropagandaData
    {
        public int id;
        public string name;
        public float add;
        public string newCost;
        public int duration;
    }

    /// <summary>
    /// targetType 0 facility, 1 building, 2 vending machine; taskType as in TaskType; awardType 0
    /// money, 1 diamonds.
    /// </summary>
    [System.Serializable]
    public class TaskData
    {
        public int id;
        public string name;
        public string des;
        public int targetType;
        public int targetId;
        public int taskType;
        public int taskValue;
        public int awardType;
        public int awardNum;
    }

    [System.Serializable]
    public class BuildData
    {
        public int id;
        public string name;
        public string childName;
        public string des;
    }

    [System.Serializable]
    public class GuideData
    {
        public int id;
        public int headId;
        public string name;
        public string des;
        public float delayTime;
    }
}
