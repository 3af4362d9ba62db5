// Stand-in for Unity ML-Agents and Cinemachine. The project holds no trained model, so the policy is a
// stand-in for model inference: each discrete branch is drawn uniformly with UnityEngine.Random.
using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Policies;
using Unity.MLAgents.Sensors;

namespace Unity.MLAgents
{
    public class Agent : MonoBehaviour
    {
        internal bool episodeBegun, decisionRequested;
        internal ActionBuffers lastAction;
        float reward;

        public int CompletedEpisodes { get; private set; }

        public void AddReward(float increment) { reward += increment; }

        public float GetCumulativeReward() { return reward; }

        /// <summary>Counts the episode, clears the reward and begins the next episode at once.</summary>
        public void EndEpisode()
        {
            CompletedEpisodes++;
            reward = 0;
            episodeBegun = true;
            OnEpisodeBegin();
        }

        public void RequestDecision() { decisionRequested = true; }

        /// <summary>The last decision, zeros before the first.</summary>
        public float[] GetAction()
        {
            int[] sizes = GetComponent<BehaviorParameters>()?.BranchSizes ?? new int[0];
            float[] action = new float[sizes.Length];
            for (int i = 0; i < action.Length && lastAction.DiscreteActions != null; i++)
                action[i] = lastAction.DiscreteActions[i];
            return action;
        }

        public virtual void CollectObservations(VectorSensor sensor) { }

        public virtual void OnEpisodeBegin() { }

        public virtual void Heuristic(float[] actionsOut) { }
    }

    /// <summary>Once a frame: episodes begin, then requested decisions are made.</summary>
    internal static class Academy
    {
        internal static void Step(Agent agent)
        {
            if (!agent.episodeBegun)
            {
                agent.episodeBegun = true;
                agent.OnEpisodeBegin();
            }
            if (!agent.decisionRequested)
                return;
            agent.decisionRequested = false;
            agent.CollectObservations(new VectorSensor());
            int[] sizes = agent.GetComponent<BehaviorParameters>()?.BranchSizes ?? new int[0];
            int[] branches = new int[sizes.Length];
            for (int i = 0; i < sizes.Length; i++)
                branches[i] = UnityEngine.Random.Range(0, sizes[i]);
            agent.lastAction = new ActionBuffers { DiscreteActions = branches };
        }
    }
}

namespace Unity.MLAgents.Actuators
{
    /// <summary>An agent's last decision.</summary>
    public struct ActionBuffers
    {
        public int[] DiscreteActions;
    }
}

namespace Unity.MLAgents.Policies
{
    /// <summary>The sizes of the agent's discrete action branches.</summary>
    public class BehaviorParameters : Behaviour
    {
        public int[] BranchSizes = new int[0];
    }
}

namespace Unity.MLAgents.Sensors
{
    public class VectorSensor
    {
        public readonly List<float> observations = new List<float>();

        public void AddObservation(float observation) { observations.Add(observation); }

        public void AddObservation(int observation) { observations.Add(observation); }

        public void AddObservation(bool observation) { observations.Add(observation ? 1f : 0f); }
    }
}

namespace Unity.MLAgents.Sensors.Reflection
{
    /// <summary>Exists because the scripts import this namespace; the stand-in uses nothing of it.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ObservableAttribute : Attribute { }
}

namespace Cinemachine
{
    public class CinemachineVirtualCamera : Behaviour
    {
        public int Priority = 10;
    }
}
