using Core.Utilities;
using PassengerTransportTycoon.Nodes;
using UnityEngine;

public class ExpressionManager : MonoBehaviour
{
    public Node[] angryNodesList;
    // Start is called before the first frame update
    void Start()
    {
        foreach (Node angryNode in angryNodesList)
        {
            angryNode.agentReached += onAgentReached;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onAgentReached(Node.AgentBase agent)
    {
        // The flag limits each agent to one angry effect, however many listed nodes it reaches.
        if (!agent.isShowedExpression)
        {
            agent.isShowedExpression = true;
            EffectsManager.instance.SpawnParticleEffect(agent.transform, ParticleName.Angry, true, "0");
        }
    }
}
