// Stand-in of Final IK (add-on): FullBodyBipedIK and its solver, holding the references, effectors, chains and weights set (nothing is solved).
using System;
using UnityEngine;

namespace RootMotion.FinalIK {
    public enum FullBodyBipedEffector { Body, LeftShoulder, RightShoulder, LeftThigh, RightThigh, LeftHand, RightHand, LeftFoot, RightFoot }

    [Serializable]
    public class IKEffector {
        public Transform target;
        public float positionWeight;
        public float rotationWeight;
    }

    [Serializable]
    public class FBIKChain {
        public float pull = 1f;
        public float reach = 0.1f;
        public float push;
        public float pushParent;
    }

    [Serializable]
    public class IKMappingBone {
        public float maintainRotationWeight;
    }

    [Serializable]
    public class IKSolverFullBodyBiped {
        public int iterations = 4;
        public IKEffector[] effectors = { new IKEffector(), new IKEffector(), new IKEffector(), new IKEffector(), new IKEffector(), new IKEffector(), new IKEffector(), new IKEffector(), new IKEffector() };
        // Body, left arm, right arm, left leg, right leg.
        public FBIKChain[] chain = { new FBIKChain(), new FBIKChain(), new FBIKChain(), new FBIKChain(), new FBIKChain() };
        public IKMappingBone headMapping = new IKMappingBone();

        public IKEffector GetEffector(FullBodyBipedEffector effector) { return effectors[(int)effector]; }

        public FBIKChain GetChain(FullBodyBipedEffector effector) {
            switch (effector) {
                case FullBodyBipedEffector.LeftShoulder: case FullBodyBipedEffector.LeftHand: return chain[1];
                case FullBodyBipedEffector.RightShoulder: case FullBodyBipedEffector.RightHand: return chain[2];
                case FullBodyBipedEffector.LeftThigh: case FullBodyBipedEffector.LeftFoot: return chain[3];
                case FullBodyBipedEffector.RightThigh: case FullBodyBipedEffector.RightFoot: return chain[4];
                default: return chain[0];
            }
        }
    }

    public class FullBodyBipedIK : MonoBehaviour {
        public BipedReferences references = new BipedReferences();
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();

        /// <summary>
        /// rootNode is ignored and the solver is not set up, unlike Final IK, which prepares the
        /// solver from these references and root node.
        /// </summary>
        public void SetReferences(BipedReferences references, Transform rootNode) {
            this.references = references;
        }
    }
}
