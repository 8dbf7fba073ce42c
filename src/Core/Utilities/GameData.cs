/*
 * Game data store whose PostLoad and PreSave hooks are both overridden with empty bodies.
 */
using Core.Camera;
using Core.Input;
using Doozy.Engine;
using Doozy.Engine.UI;
using UnityEngine;
using Message = Doozy.Engine.Message;

namespace Core.Utilities
{
    public class GameData : Core.Data.GameDataStoreBase
    {
        public override void PostLoad()
        {

        }
        public override void PreSave()
        {

        }
    }
}
