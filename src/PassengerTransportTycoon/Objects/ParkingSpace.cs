/*
 * Drives a parking bay through its three nodes. A vehicle reaching stopNode disables stopNode's
 * selector, so GetLinkedNodeData returns null and the vehicle is held; it also activates onNode
 * and sets how many passengers the spawner releases. An agent reaching onNode hides it again and
 * re-enables the selector, letting the vehicle leave. The GameManager park counters move with
 * these two events.
 */
using PassengerTransportTycoon.Nodes;
using UnityEngine;
using Core.Utilities;

namespace PassengerTransportTycoon.Objects
{
    /// <summary>
    /// 停车点或下客点
    /// </summary>
    [RequireComponent(typeof(InitialSpawnPoint))]
    public class ParkingSpace : MonoBehaviour
    {
        public PassengerTransportTycoon.Nodes.Node onNode;
        public PassengerTransportTycoon.Nodes.Node stopNode;
        public PassengerTransportTycoon.Nodes.Node offNode;

        protected void Start()
        {
            if (onNode != null)
            {
                // onNode stays inactive, so it is skipped by linked-node lists, until a vehicle
                // stops.
                onNode.gameObject.SetActive(false);
                onNode.agentReached += OnAgentReached;
            }
            if (stopNode != null)
            {
                stopNode.agentReached += OnStopNodeAgentReached;
            }
        }

        protected virtual void OnStopNodeAgentReached(Node.AgentBase agent)
        {
            Node.NodeSelectorBase nodeSelector = stopNode.GetComponent<Node.NodeSelectorBase>();
            if(nodeSelector != null){
                nodeSelector.enabled = false;
            }
            if (onNode != null)
            {
                onNode.gameObject.SetActive(true);
            }
            InitialSpawnPoint spawner = GetComponent<InitialSpawnPoint>();
            if (spawner != null)
            {
                // During guide step 1 exactly one passenger spawns and the guide moves on;
                // otherwise the integer Range gives 1 to 3.
                if(GameDataManager.instance.Domain.guideStepId == 1){
                    spawner.spawnMaxNum = 1;
                    GameDataManager.instance.Domain.guideStepId ++;
                }else{
                    spawner.spawnMaxNum = UnityEngine.Random.Range(1, 4);
                }
                // The park count rises only while below Global.ParkCout(), moving one car from the
                // ready count.
                if(GameManager.instance.CarParkCount < Global.ParkCout()){
                    GameManager.instance.CarParkCount ++;
                    GameManager.instance.CarReadyPatkCount --;
                }
            }
        }

        protected virtual void OnAgentReached(Node.AgentBase agent)
        {
            onNode.gameObject.SetActive(false);
            if (stopNode != null)
            {
                Node.NodeSelectorBase nodeSelector = stopNode.GetComponent<Node.NodeSelectorBase>();
                if(nodeSelector != null){
                    nodeSelector.enabled = true;
                }
                // Never lowered below 0.
                if(GameManager.instance.CarParkCount > 0){
                    GameManager.instance.CarParkCount --;
                }
            }
        }

        protected void OnDisable()
        {
        }

    }
}
