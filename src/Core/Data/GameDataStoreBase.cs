namespace Core.Data
{
    /// <summary>
    /// Base of a game manager's data store, with hooks run after loading and before saving.
    /// </summary>
    public abstract class GameDataStoreBase
    {
        public virtual void PostLoad()
        {
        }

        public virtual void PreSave()
        {
        }
    }
}
