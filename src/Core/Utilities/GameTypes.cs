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
    /// Task kinds (TaskData.taskType): 0 to 4 are filled from game state, FacilityEarn counts paid
    /// departures at a facility.
    /// </summary>
    public enum TaskType
    {
        FacilityLevel = 0,
        Passengers = 1,
        Vending = 2,
        Seats = 3,
        Machines = 4,
        FacilityEarn = 5
    }
}
