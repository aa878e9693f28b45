// Stand-in of Final IK (add-on): BipedReferences, the bones of a biped character, found by their names under its root.
using System;
using UnityEngine;

namespace RootMotion {
    [Serializable]
    public class BipedReferences {
        public struct AutoDetectParams {
            public static AutoDetectParams Default { get { return new AutoDetectParams(); } }
        }

        public Transform root;
        public Transform head;

        /// <summary>
        /// isFilled here checks only root and head, while Final IK's own also requires the pelvis,
        /// legs and arms.
        /// </summary>
        public bool isFilled { get { return root != null && head != null; } }

        public static bool AutoDetectReferences(ref BipedReferences references, Transform root, AutoDetectParams autoDetectParams) {
            if (references == null) references = new BipedReferences();
            references.root = root;
            if (root != null)
                foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                    if (t.name.IndexOf("head", StringComparison.OrdinalIgnoreCase) >= 0) { references.head = t; break; }
            return references.isFilled;
        }
    }
}
