/*
 * Holds the game's static configuration. Init reads the Resources text asset named config and
 * parses it with JsonUtility into one GameConfig. The lookup methods scan its arrays for a record
 * by id, each as a linear search that returns the first match. When nothing matches, a lookup
 * returns a newly constructed default record instead of failing.
 */
using UnityEngine;
/// <summary>
/// 游戏数据
/// </summary>
namespace Core.Utilities
{
    class GameConfigManager : SingletonBase<GameConfigManager>
    {
        private string fileName = "config";
        GameConfig _config;

        public GameConfig Config { get { return _config; } }

        protected override void Init()
        {
            TextAsset jsonData = Resources.Load<TextAsset>(fileName);
            // The asset must exist under a Resources folder; otherwise jsonData is null and
            // reading its text throws.
            _config = JsonUtility.FromJson<GameConfig>(jsonData.text);
        }


        public FacilityData GetFacilityById(int _id)
        {
            for (int i = 0; i < _config.FacilityConfig.Length; i++)
            {
                if (_config.FacilityConfig[i].id == _id)
                {
                    return _config.FacilityConfig[i];
                }
            }
            return new FacilityData();
        }

        public PropagandaData GetPropagandaById(int _id)
        {
            for (int i = 0; i < _config.PropagandaConfig.Length; i++)
            {
                if (_config.PropagandaConfig[i].id == _id)
                {
                    return _config.PropagandaConfig[i];
                }
            }
            return new PropagandaData();
        }

        public TaskData GetTaskById(int _id)
        {
            for (int i = 0; i < _config.TaskConfig.Length; i++)
            {
                if (_config.TaskConfig[i].id == _id)
                {
                    return _config.TaskConfig[i];
                }
            }
            return new TaskData();
        }


        public BuildData GetBuildData(int _id)
        {
            for (int i = 0; i < _config.BuidingConfig.Length; i++)
            {
                if (_config.BuidingConfig[i].id == _id)
                {
                    return _config.BuidingConfig[i];
                }
            }
            return new BuildData();
        }

        public GuideData GetGuideDataById(int _id)
        {
            for (int i = 0; i < _config.GuideConfig.Length; i++)
            {
                if (_config.GuideConfig[i].id == _id)
                {
                    return _config.GuideConfig[i];
                }
            }
            // Unknown guide ids return a sentinel id split at 100: looking up 57 gives -1 and
            // looking up 150 gives -2, and every other field keeps its default.
            GuideData data = new GuideData();
            if (_id < 100)
            {
                data.id = -1;
            }
            else
            {
                data.id = -2;
            }
            return data;
        }
    }
}
