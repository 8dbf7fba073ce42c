using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utilities;
using PassengerTransportTycoon.MeshCreator;
using UnityEngine;

namespace PassengerTransportTycoon.Nodes
{
    /// <summary>
    /// A waypoint. Agents walk from node to node, and the attached NodeSelectorBase picks the next
    /// one. A node without a selector ends the path.
    /// </summary>
    public class Node : MonoBehaviour
    {
        /// <summary>
        /// The NodeSelector use this values to chose the next Node. The weight is relative to all the linked Nodes else.
        /// </summary>
        public float weight = 1;
        /// <summary>
        /// The Nodes linked to this Node.
        /// </summary>
        public List<Node> linkedNodes = new List<Node>();
        [HideInInspector]
        public AreaMeshCreator areaMesh;
        /// <summary>
        /// The number of agent that can be at the same time in this Node and in the Nodes that break the line to this Node.
        /// </summary>
        [Min(0)] public int agentCount;
        /// <summary>
        /// Determines if the Node blocks the Nodes in the Node.
        /// </summary>
        public bool breakLine;
        /// <summary>
        /// This provides ability to set custom weights instead of using the Node's weight value.
        /// </summary>
        public float[] linkedNodeWeightOverrides;
        /// <summary>
        /// Should the agent's inverse forward direction be used before turning to the destination.
        /// </summary>
        public bool inverseAgentForward;
        /// <summary>
        /// Determines if the Node can be reached. If not the Node will blocks the agents in the previous Nodes.
        /// </summary>
        public bool mayReach = true;

        /// <summary>
        /// Agents currently heading to this node, sorted by distance in Update. Index order is
        /// queue order, and ShouldWait depends on it.
        /// </summary>
        protected List<AgentBase> m_CurrentTargetedAgents = new List<AgentBase>();
        /// <summary>
        /// The Don't break line Node the agents wants to reach.
        /// </summary>
        protected List<AgentBase> m_TargetedAgents = new List<AgentBase>();
        /// <summary>
        /// The first node on the linkedNodes[0] chain that breaks the line. Capacity is counted in
        /// its m_TargetedAgents.
        /// </summary>
        protected Node m_TerminalNode;
        protected NodeSelectorBase m_NodeSelector;


        /// <summary>
        /// Event when an agent reaches the Node.
        /// </summary>
        public event Action<AgentBase> agentReached;
        /// <summary>
        /// Event when an agent left the Node.
        /// </summary>
        public event Action<AgentBase> agentLeft;

        /// <summary>
        /// Returns the next Node the agent should follwed.
        /// </summary>
        /// <param name="agent">The Agent that should be calculated it's relative path</param>
        public Node GetNextNode(AgentBase agent)
        {
            if (m_NodeSelector != null)
            {
                return m_NodeSelector.GetNextNode(agent);
            }

            return null;
        }

        public Vector3 GetRandomPointInNodeArea()
        {
            if (areaMesh != null)
                return areaMesh.GetRandomPointInside();

            return transform.position;
        }

        public int GetAgentsCount()
        {
            return m_TargetedAgents.Count;
        }

        /// <summary>
        /// Only breakLine nodes with a selector are limited. Any active unlimited terminal
        /// (agentCount 0) allows entry. Otherwise free slots are summed and reduced by this line's
        /// own agents. Example: terminals of capacity 3 holding 1 and 2 leave 3 free; 2 agents
        /// targeting here leave 1 &gt; 0, so true. With none free, the mayReach flag decides.
        /// </summary>
        protected virtual bool MayReach()
        {
            if(breakLine && (m_NodeSelector != null)){
                int mayReachAgent = 0;
                var nodes = m_NodeSelector.GetLinkedNodes();   
                if (nodes != null)
                {
                    foreach (var node in nodes)
                    {
                        if (node.m_TerminalNode.gameObject.activeInHierarchy)
                        {
                            if(node.m_TerminalNode.agentCount == 0){
                                return true;
                            }
                            mayReachAgent += node.m_TerminalNode.agentCount - node.m_TerminalNode.m_TargetedAgents.Count;
                        }
                    }
                    mayReachAgent -=  m_TargetedAgents.Count;
                }
                return mayReachAgent > 0 || mayReach;
            }
            return true;
        }

        /// <summary>
        /// Follows linkedNodes[0] until it reaches a breakLine node, a node with no links, or a
        /// link back to this node. Linked nodes' m_TerminalNode is read later, so every node's
        /// Start must run before agents move.
        /// </summary>
        protected virtual void Start()
        {
            m_TerminalNode = this;
            // go the the terminal point of the line
            while (!m_TerminalNode.breakLine && m_TerminalNode.linkedNodes.Count > 0 && m_TerminalNode.linkedNodes[0] != this)
            {
                m_TerminalNode = m_TerminalNode.linkedNodes[0];
            }

            // Cached once. A selector added later is not used by GetNextNode.
            m_NodeSelector = GetComponent<NodeSelectorBase>();
        }

        protected virtual void Update()
        {
            // Nearest first, so index 0 leads the queue.
            var list = m_CurrentTargetedAgents;
            list.Sort((agentA, agentB) => agentA.distanceToCurrentNode.CompareTo(agentB.distanceToCurrentNode));
        }

        /// <summary>
        /// The Agent base class containing the global agent data that will be used to look for specific Agent's weight.
        /// </summary>
        [RequireComponent(typeof(Collider))]
        public abstract class AgentBase : MonoBehaviour
        {
            /// <summary>
            /// The Node the agent is currently reaching.
            /// </summary>
            public Node currentNode;
            /// <summary>
            /// The speed use to rotate the agent.
            /// </summary>
            public float turnSpeed = 10;
            /// <summary>
            /// The speed the agent moves from node to node.
            /// </summary>
            public float speed = 5;
            public bool enablePitch = false;

            protected Vector3 m_DestinationPoint;
            protected Vector3 m_InitPosition;
            protected bool m_handledDestinationReached;

            /// <summary>
            /// Distance still to cover along the line from m_InitPosition to currentNode, negative
            /// once the node is passed. This is the queue's sort key.
            /// </summary>
            public float distanceToCurrentNode { get; protected set; }
            public bool isShowedExpression { get; set; }

            /// <summary>
            /// Retrieves the specific weight of the AgentBase inher element with a GetWeight method override that return the specific given node weight.
            /// </summary>
            /// <param name="nodeData">The Node data to get weight.</param>
            public abstract float GetWeight(NodeData nodeData);

            /// <summary>
            /// Remove the agent from the simulation.
            /// </summary>
            public virtual void Remove()
            {
                // Leaves both lists before pooling so capacity counts and queues drop the agent.
                currentNode.m_TerminalNode.m_TargetedAgents.Remove(this);
                currentNode.m_CurrentTargetedAgents.Remove(this);
                Poolable.TryPool(gameObject);
            }
            protected virtual void Start()
            {
                Initialize();
            }
            /// <summary>
            /// Initializes the agent with the first <see cref="Node"/>.
            /// </summary>
            public virtual void Initialize()
            {
                MoveToNode(currentNode);
            }
            /// <summary>
            /// Creates a new path to the next <see cref="Node"/> and handles Event call(s).
            /// </summary>
            /// <param name="nextNode">The <see cref="Node"/> the agent is going to.</param>
            public virtual void MoveToNode(Node nextNode)
            {
                // The start of the segment: the previous node's position when changing nodes, or
                // the agent's own position on its first move.
                m_InitPosition = nextNode != currentNode ? currentNode.transform.position : transform.position;
                currentNode = nextNode;
                m_handledDestinationReached = false;
                m_DestinationPoint = currentNode.GetRandomPointInNodeArea();
                // The random area point is flattened to the node's height.
                m_DestinationPoint.y = currentNode.transform.position.y;

                // Prevents duplicates when MoveToNode targets the same node again, as Initialize
                // does.
                if (!currentNode.m_CurrentTargetedAgents.Contains(this))
                {
                    currentNode.m_CurrentTargetedAgents.Add(this);
                }
            }
            /// <summary>
            /// Moves the agent to the next <see cref="Node"/> and Rotate it and handles <see cref="OnMove()"/> call.
            /// </summary>
            protected virtual void FixedUpdate()
            {
                // Calcul for the distance to current node
                var lineVector = currentNode.transform.position - m_InitPosition;
                var lineLenght = lineVector.magnitude;

                var destinationVector = transform.position - m_InitPosition;
                // Keeps the part of the offset lying in the vertical plane through the line.
                // Example: init (0,0,0), node (10,0,0), agent (4,0,3) gives 4, so the distance is
                // 10 - 4 = 6. It turns negative once the node is passed.
                var fromLineLenght = Vector3.ProjectOnPlane(destinationVector,
                    Vector3.Cross(lineVector, Vector3.up).normalized).magnitude;
                var distanceToDestination = lineLenght - fromLineLenght;

                distanceToCurrentNode = distanceToDestination;
                var indexInTargeteds = currentNode.m_CurrentTargetedAgents.IndexOf(this);
                // Holds the agent while it touches the agent just ahead of it in the queue.
                if (indexInTargeteds > 0 && ShouldWait(currentNode.m_CurrentTargetedAgents[indexInTargeteds - 1]))
                {
                    return;
                }

                // Destination reach?
                if ((distanceToDestination <= 0) || ((m_DestinationPoint - transform.position).magnitude < 0.1f))
                {
                    // agentReached fires only once per node, even while the agent keeps waiting
                    // for a next node.
                    if (!m_handledDestinationReached)
                    {
                        HandleDestinationReached();
                    }

                    // Get next Node
                    if (currentNode.GetComponent<NodeSelectorBase>() != null)
                    {
                        var node = currentNode.GetNextNode(this);
                        if (node != null)
                        {
                            HandleLeft();
                            // Moves the capacity count only when the line changes. Nodes on the
                            // same line share one terminal.
                            if (currentNode.m_TerminalNode != node.m_TerminalNode)
                            {
                                currentNode.m_TerminalNode.m_TargetedAgents.Remove(this);
                                node.m_TerminalNode.m_TargetedAgents.Add(this);
                            }
                            currentNode.m_CurrentTargetedAgents.Remove(this);
                            MoveToNode(node);
                        }
                        else
                        {
                            // No node is free yet. The agent stays and faces along its segment,
                            // then retries next step.
                            Turn(currentNode.transform.position - m_InitPosition);
                            return;
                        }
                    }
                    else
                    {
                        // A node without a selector ends the path.
                        Remove();
                        return;
                    }
                }

                // Move
                transform.Translate((m_DestinationPoint - transform.position).normalized * speed * Time.deltaTime, Space.World);
                Turn(m_DestinationPoint - m_InitPosition); // Rotate the agent to look at te destination
                OnMove();
            }

            /// <summary>
            /// Smoothly turn the agent in a direction.
            /// </summary>
            /// <param name="direction">The direction to turn.</param>
            protected virtual void Turn(Vector3 direction)
            {
                var lookAtDir = currentNode.inverseAgentForward ? -direction : direction;
                if(!enablePitch){
                    // Dropping the vertical part keeps the agent upright unless pitch is enabled.
                    lookAtDir = Vector3.ProjectOnPlane(lookAtDir, Vector3.up);
                }

                transform.rotation =
                    Quaternion.LookRotation(Vector3.RotateTowards(transform.forward, lookAtDir,
                        turnSpeed * Time.deltaTime, 0));
            }

            /// <summary>
            /// This method is called before the destination is reached. It invokes the reached event of the node.
            /// </summary>
            protected virtual void HandleDestinationReached()
            {
                // Set before invoking, so a handler that re-enters doesn't fire the event twice.
                m_handledDestinationReached = true;
                if (currentNode.agentReached != null)
                    currentNode.agentReached.Invoke(this);
            }

            protected virtual void HandleLeft()
            {
                if (currentNode.agentLeft != null)
                    currentNode.agentLeft.Invoke(this);
            }

            /// <summary>
            /// Determines if the Agent should wait when touching another Agent.
            /// </summary>
            /// <param name="agent">The wanted AgentBase.</param>
            protected bool ShouldWait(AgentBase agent)
            {
                // Get distance between closest bounds point
                var distance = (transform.position - agent.transform.position).magnitude;

                // Get bounds range for Z axis
                var boundsOffset = Mathf.Abs(transform.InverseTransformPoint(GetComponent<Collider>().bounds.max).z -
                                             agent.transform.InverseTransformPoint(agent.GetComponent<Collider>().bounds.min).z);
                return distance < boundsOffset * transform.lossyScale.z;
            }

            /// <summary>
            /// Inherited callback for element within the move method.
            /// </summary>
            protected abstract void OnMove();
        }

        /// <summary>
        /// Method to override. Determines what is the next Node.
        /// </summary>
        [RequireComponent(typeof(Node))]
        public abstract class NodeSelectorBase : MonoBehaviour
        {
            /// <summary>
            /// Inherited element Method to override. Determines what is the next Node.
            /// </summary>
            /// <param name="agent">The Agent that should be calculated it's relative path</param>
            public abstract Node GetNextNode(AgentBase agent);

            /// <summary>
            /// Passes no predicate so MayReach can call this without recursing into MayReach.
            /// </summary>
            public virtual List<Node> GetLinkedNodes()
            {
                var linkedNodeDatas = GetLinkedNodeData(null);

                if (linkedNodeDatas != null)
                {
                    var linkedNodes = new List<Node>();
                    linkedNodeDatas.ForEach(nodeData => { linkedNodes.Add(nodeData.node); });
                    return linkedNodes;
                }
                return null;
            }

            /// <summary>
            /// Returns null rather than an empty list. Disabled selectors, inactive links, full
            /// terminals, and full nodes inside a line are excluded. Missing weight overrides
            /// become 0.
            /// </summary>
            protected virtual List<NodeData> GetLinkedNodeData(Predicate<Node> mayReach)
            {
                if (enabled == false)
                {
                    return null;
                }
                
                var currentNode = GetComponent<Node>();
                var linkedNodeData = new List<NodeData>();

                for (var i = 0; i < currentNode.linkedNodes.Count; i++)
                {
                    var linkedNode = currentNode.linkedNodes[i];
                    if (linkedNode != null && linkedNode.gameObject.activeInHierarchy)
                    {
                        if (currentNode.breakLine && linkedNode.m_TerminalNode.agentCount != 0 &&
                            linkedNode.m_TerminalNode.m_TargetedAgents.Count >=
                            linkedNode.m_TerminalNode.agentCount)
                            continue;

                        if (currentNode.breakLine && mayReach != null && !mayReach(linkedNode))
                            continue;

                        if (linkedNode != linkedNode.m_TerminalNode &&
                            linkedNode.agentCount != 0 &&
                            linkedNode.m_CurrentTargetedAgents.Count >=
                            linkedNode.agentCount)
                            continue;

                        linkedNodeData.Add(new NodeData(linkedNode,
                            currentNode.linkedNodeWeightOverrides != null &&
                            i < currentNode.linkedNodeWeightOverrides.Length
                                ? currentNode.linkedNodeWeightOverrides[i]
                                : 0));
                    }
                }

                return linkedNodeData.Count > 0 ? linkedNodeData : null;
            }

            protected List<NodeData> GetLinkedNodeData()
            {
                // For breakLine nodes, drops links whose terminal refuses entry.
                return GetLinkedNodeData(currentNode => currentNode.m_TerminalNode.MayReach());
            }
        }

        public abstract class MinimunTargetedAgentsNodeSelectorBase : NodeSelectorBase
        {
            /// <summary>
            /// Picks the linked line whose terminal has the fewest targeted agents. Ties keep the
            /// earlier link. Returns null when none is free.
            /// </summary>
            public override Node GetNextNode(AgentBase agent)
            {
                Node minimunLinkedNode = null;
                var linkedNodesData = GetLinkedNodeData();
                //遍历所有节点
                if (linkedNodesData != null)
                {
                    for (int i = 0; i < linkedNodesData.Count; i++)
                    {
                        if(linkedNodesData[i].node.m_TerminalNode.gameObject.activeInHierarchy){
                            if (minimunLinkedNode == null ||
                                minimunLinkedNode.m_TerminalNode.m_TargetedAgents.Count >
                                linkedNodesData[i].node.m_TerminalNode.m_TargetedAgents.Count)
                            {
                                minimunLinkedNode = linkedNodesData[i].node;
                            }
                        }
                    }
                }
                return minimunLinkedNode;
            }
        }
    }
}
