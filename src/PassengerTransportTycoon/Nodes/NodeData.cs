/*
 * Pairs a linked node with its weight override; a negative override is dropped, leaving the field
 * at 0.
 */
namespace PassengerTransportTycoon.Nodes
{
    public class NodeData
    {
        public Node node;
        public float weightOverride;

        public NodeData(Node node, float weightOverride)
        {
            this.node = node;
            if (weightOverride >= 0)
                this.weightOverride = weightOverride;
        }
    }
}
