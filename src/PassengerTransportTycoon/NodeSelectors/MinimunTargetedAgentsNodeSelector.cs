/*
 * Concrete selector sending agents to the least-occupied linked line.
 */
using PassengerTransportTycoon.Nodes;
using UnityEngine;

namespace PassengerTransportTycoon.NodeSelectors
{
    public class MinimunTargetedAgentsNodeSelector : Node.MinimunTargetedAgentsNodeSelectorBase
    {
    }
}
