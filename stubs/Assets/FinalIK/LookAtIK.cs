// Stand-in of Final IK (add-on): LookAtIK and its solver, holding the head bone, target and weight set (nothing is solved).
using System;
using UnityEngine;

namespace RootMotion.FinalIK {
    [Serializable]
    public class IKSolverLookAt {
        [Serializable]
        public class LookAtBone {
            public Transform transform;
        }

        public LookAtBone head = new LookAtBone();
        public Transform target;
        public float IKPositionWeight = 1f;
    }

    public class LookAtIK : MonoBehaviour {
        public IKSolverLookAt solver = new IKSolverLookAt();
    }
}
