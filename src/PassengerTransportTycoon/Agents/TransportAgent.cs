using PassengerTransportTycoon.Nodes;
using PassengerTransportTycoon.Objects;

namespace PassengerTransportTycoon.Agents
{
    /// <summary>
    /// A vehicle. It lets its passengers off at getOffTransportNode and closes the door when it
    /// leaves that node; the Counter whose transportNode it reaches fills it.
    /// </summary>
    public class TransportAgent : Agent
    {
        public Node getOnTransportNode;
        public Node getOffTransportNode;
        public Node getOffPassengerNode;

        protected override void HandleDestinationReached()
        {
            base.HandleDestinationReached();
            if (currentNode == getOffTransportNode)
            {
                GetComponent<Transport>().getOffPassenger(getOffPassengerNode);
            }
        }

        protected override void HandleLeft()
        {
            if (currentNode == getOffTransportNode)
            {
                GetComponent<Transport>().closeDoor();
            }
            base.HandleLeft();
        }
    }
}
