// Stand-in for the Doozy UI framework's GraphController (Doozy.Engine.Nody): a named controller that records the active node.
using System.Collections.Generic;
using UnityEngine;

namespace Doozy.Engine.Nody
{
    public class GraphController : MonoBehaviour
    {
        static readonly List<GraphController> Live = new List<GraphController>();

        public string ControllerName;
        public bool Initialized { get; private set; }
        public string ActiveNodeName { get; private set; }

        /// <summary>The first live controller with this name, or null.</summary>
        public static GraphController Get(string controllerName) { return Live.Find(c => c != null && c.ControllerName == controllerName); }

        public void GoToNodeByName(string nodeName) { ActiveNodeName = nodeName; }

        void Awake() { Live.Add(this); }
        void Start() { Initialized = true; }
        void OnDestroy() { Live.Remove(this); }
    }
}
