/*
 * Picks a linked node at random, weighted per agent, after a random delay. The first call arms
 * m_StartTime, calls return null until that time passes, then a node is drawn; a zero
 * maxTimeToWait skips the delay.
 */
using Core.Extensions;
using PassengerTransportTycoon.Nodes;
using UnityEngine;

namespace PassengerTransportTycoon.NodeSelectors
{
    /// <summary>
    /// 随机演员
    /// </summary>
    public class RandomNodeSelector : Node.NodeSelectorBase
    {
        [Min(0)]
        public float maxTimeToWait;

        protected float m_StartTime;
        /// <summary>
        /// 获取下个演员出生点
        /// </summary>
        /// <param name="agent"></param>
        /// <returns></returns>
        public override Node GetNextNode(Node.AgentBase agent)
        {
            float time = Time.time;
            //控制{演员}延迟走的时间
            if (maxTimeToWait == 0 || (m_StartTime != 0 && m_StartTime < time))
            {
                //开始
                m_StartTime = 0;
                var nodeDatas = GetLinkedNodeData();
                if (nodeDatas != null)
                {
                    // The total must be summed with the same GetWeight used below, so
                    // WeightedSelection scales its draw over the real weights; e.g. weights 1 and
                    // 3 give 25% and 75%.
                    float totalWeight = 0;
                    for (int i = 0; i < nodeDatas.Count; i++)
                    {
                        totalWeight += agent.GetWeight(nodeDatas[i]);
                    }
                    return nodeDatas.WeightedSelection(
                        totalWeight,
                        nodeData => agent.GetWeight(nodeData))
                        .node;
                }
            }
            else if (m_StartTime == 0)
            {
                // Each agent gets a fresh delay between 0 and maxTimeToWait.
                m_StartTime = time + Random.Range(0, maxTimeToWait);
            }

            return null;
        }
    }
}
