using Core.Utilities;

namespace Core.Data
{
    /// <summary>
    /// Scene singleton that loads its data store on Awake (or makes a new one) and saves it when destroyed.
    /// </summary>
    public abstract class GameManagerBase<TGameManager, TDataStore> : Singleton<TGameManager>
        where TGameManager : GameManagerBase<TGameManager, TDataStore>
        where TDataStore : GameDataStoreBase, new()
    {
        const string k_SaveFolder = "GameManager";

        protected TDataStore m_DataStore;

        protected override void Awake()
        {
            base.Awake();
            m_DataStore = SaveLoadManager.Load(typeof(TDataStore).Name, k_SaveFolder, typeof(TDataStore)) as TDataStore ?? new TDataStore();
            m_DataStore.PostLoad();
        }

        protected virtual void Start()
        {
        }

        protected override void OnDestroy()
        {
            m_DataStore.PreSave();
            SaveLoadManager.Save(m_DataStore, typeof(TDataStore).Name, k_SaveFolder);
            base.OnDestroy();
        }
    }
}
