using PassengerTransportTycoon.Nodes;

namespace PassengerTransportTycoon.Agents
{
    /// <summary>
    /// The agent every spawned passenger and vehicle carries.
    /// </summary>
    public class Agent : Node.AgentBase
    {
        /// <summary>
        /// The link's weight override where it has one (above 0), else the linked node's own weight.
        /// </summary>
        public override float GetWeight(NodeData nodeData)
        {
            return nodeData.weightOverride > 0 ? nodeData.weightOverride : nodeData.node.weight;
        }

        /// <summary>
        /// A pooled agent comes back as a new one, so it may show its expression again.
        /// </summary>
        public override void Initialize()
        {
            isShowedExpression = false;
            base.Initialize();
        }

        protected override void OnMove()
        {
        }
    }
}
