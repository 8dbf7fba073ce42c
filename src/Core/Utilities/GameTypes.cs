using UnityEngine;

namespace Core.Utilities
{
    public enum ParticleName
    {
        MoneyBlast,
        Angry,
        ExplosionWhite
    }

    [System.Serializable]
    public class ParticleSpawner
    {
        public ParticleName name;
        public Vector3 offset;
        public GameObject prefab;
        public float lifetime;
    }

    /// <summary>
    /// Default is the resting state, the same value as Stop.
    /// </summary>
    public enum CameraState
    {
        Stop = 0,
        Run,
        RunAndNoEffect,
        Default = Stop
    }

    public enum GameStateETypes
    {
        Pause,
        UnPause
    }

    public enum QueueETypes
    {
        AddPerson,
        SubPerson
    }

    public enum VipType
    {
        Bus,
        CashSpeed,
        Car,
        TuHao
    }

    [System.Serializable]
    public class VipPopRes
    {
        public VipType type;
        public string title;
        public Sprite icon;
        public string des;
        public Sprite award;
    }

    [System.Serializable]
    public class CameraPanTo
    {
        public int id;
        public GameObject go;
    }

    [System.Serializable]
    public class FingerToGo
    {
        public int id;
        public GameObject go;
    }

    /// <summary>
    /// Task kinds (TaskData.taskType): 0 facility level, 3 seats and 4 machines are read from game
    /// state; 1 passengers, 2 vending collections and FacilityEarn (paid departures at a facility)
    /// are counted as they happen.
    /// </summary>
    public enum TaskType
    {
        FacilityEarn = 5
    }
}
