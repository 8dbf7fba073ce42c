/*
 * Hands agents the linked nodes one after another, each pick held back by a timeToWait delay. A
 * call either arms the timer, returns null while it runs, or advances m_NodeIndex through the
 * filtered list from GetLinkedNodeData via the Next extension; m_StartTime of 0 means the timer is
 * not armed.
 */
using Core.Extensions;
using PassengerTransportTycoon.Nodes;
using UnityEngine;

namespace PassengerTransportTycoon.NodeSelectors
{
    /// <summary>
    /// 固定演员
    /// </summary>
    public class FixedNodeSelector : Node.NodeSelectorBase
    {
        [Min(0)]
        public float timeToWait;

        protected float m_StartTime;
        /// <summary>
        /// 下个演员出生点
        /// </summary>
        protected int m_NodeIndex;
        /// <summary>
        /// 获取下个出生点
        /// </summary>
        /// <param name="agent"></param>
        /// <returns></returns>
        public override Nodes.Node GetNextNode(Node.AgentBase agent)
        {
            float time = Time.time;
            if (timeToWait == 0 || (m_StartTime != 0 && m_StartTime < time))
            {
                // Disarmed before selecting, so the next agent waits again; if nothing is
                // selectable, the following call re-arms the timer.
                m_StartTime = 0;
                var nodeDatas = GetLinkedNodeData();
                if (nodeDatas != null && nodeDatas.Next(ref m_NodeIndex, true))
                {
                    return nodeDatas[m_NodeIndex].node;
                }
            }
            else if (m_StartTime == 0)
            {
                // Example: timeToWait 2 at time 10 gives 12, and the first call after 12 selects.
                m_StartTime = time + timeToWait;
            }

            return null;
        }
    }
}
