// Stand-in of the Unity engine: Animator with its parameters, states, layers and IK goals as held values (no clips, so no root motion), state machine behaviours.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine {
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
    public enum HumanBodyBones {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw
    }

    public class RuntimeAnimatorController : Object {
        /// The state machine behaviours of the controller's states; each Animator using it gets its own copies.
        public StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
    }
    public class Avatar : Object { }

    public abstract class StateMachineBehaviour : ScriptableObject {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    /// The state last played: with no controller its tag is taken to be its name.
    public struct AnimatorStateInfo {
        public int shortNameHash { get; internal set; }
        public int fullPathHash { get; internal set; }
        public int tagHash { get { return shortNameHash; } }
        public float normalizedTime { get { return 0f; } }
    }

    public struct AnimatorTransitionInfo {
        /// <summary>
        /// Both are always 0 here, while in Unity they describe the transition under way.
        /// </summary>
        public int userNameHash { get { return 0; } }
        public float normalizedTime { get { return 0f; } }
    }

    public class Animator : Behaviour {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        readonly Dictionary<int, object> values = new Dictionary<int, object>();
        readonly List<float> layerWeights = new List<float> { 1f };
        readonly Dictionary<int, int> states = new Dictionary<int, int>();
        readonly Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
        readonly Dictionary<AvatarIKGoal, Quaternion> ikRotations = new Dictionary<AvatarIKGoal, Quaternion>();
        readonly Dictionary<AvatarIKGoal, float> ikPositionWeights = new Dictionary<AvatarIKGoal, float>();
        readonly Dictionary<AvatarIKGoal, float> ikRotationWeights = new Dictionary<AvatarIKGoal, float>();
        RuntimeAnimatorController controller;
        [NonSerialized] List<StateMachineBehaviour> behaviours;

        public float speed = 1f;
        public bool applyRootMotion;
        public Avatar avatar;
        public AnimatorUpdateMode updateMode;
        public float lookAtWeight, lookAtBodyWeight, lookAtHeadWeight, lookAtEyesWeight, lookAtClampWeight;
        public Vector3 lookAtPosition;

        /// Unity's hash of a name (CRC-32), remembered so states played by hash keep their names.
        public static int StringToHash(string name) {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name)) {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            int hash = (int)~crc;
            names[hash] = name;
            return hash;
        }

        public RuntimeAnimatorController runtimeAnimatorController {
            get { return controller; }
            set { controller = value; behaviours = null; }
        }
        List<StateMachineBehaviour> Behaviours() {
            if (behaviours == null) behaviours = controller == null ? new List<StateMachineBehaviour>()
                : controller.behaviours.Where(b => b != null).Select(b => (StateMachineBehaviour)Instantiate(b)).ToList();
            return behaviours;
        }
        public bool isInitialized { get { return controller != null && gameObject.activeInHierarchy; } }
        public T GetBehaviour<T>() where T : StateMachineBehaviour { return Behaviours().OfType<T>().FirstOrDefault(); }

        /// Every parameter set so far, by name where the name is known, for the host and tests.
        public IEnumerable<KeyValuePair<string, object>> parameters {
            get { return values.Select(p => new KeyValuePair<string, object>(names.TryGetValue(p.Key, out string n) ? n : p.Key.ToString(), p.Value)); }
        }
        T Get<T>(int id) { return values.TryGetValue(id, out object v) && v is T t ? t : default(T); }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { values[id] = value; }
        /// Moves the parameter toward value with a time constant of dampTime, one deltaTime step per call.
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value, dampTime, deltaTime); }
        public void SetFloat(int id, float value, float dampTime, float deltaTime) {
            float current = Get<float>(id);
            values[id] = dampTime <= 0f ? value : current + (value - current) * (1f - Mathf.Exp(-deltaTime / dampTime));
        }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return Get<float>(id); }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { values[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { values[id] = value; }
        /// A trigger stays set: there are no transitions to consume it.
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { values[id] = true; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }
        /// <summary>
        /// Any negative layer stores the state on layer 0 and normalizedTime is ignored; in Unity,
        /// layer -1 plays the first state with that name in any layer.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { states[Math.Max(layer, 0)] = stateNameHash; }
        /// <summary>
        /// Switches at once, ignoring transitionDuration and the start time, where Unity blends
        /// over the duration; this is why IsInTransition always returns false.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateName, layer); }
        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateNameHash, layer); }
        public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer = -1, float fixedTime = 0f) { Play(stateName, layer); }
        public void CrossFadeInFixedTime(int stateNameHash, float transitionDuration, int layer = -1, float fixedTime = 0f) { Play(stateNameHash, layer); }

        /// The state last played on the layer (its hashes name it); time does not advance.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
            if (!states.TryGetValue(layerIndex, out int hash)) return new AnimatorStateInfo();
            names.TryGetValue(hash, out string n);
            return new AnimatorStateInfo { shortNameHash = hash, fullPathHash = n == null ? hash : StringToHash("Base Layer." + n) };
        }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }

        public float GetLayerWeight(int layerIndex) { return layerIndex < layerWeights.Count ? layerWeights[layerIndex] : 0f; }
        public void SetLayerWeight(int layerIndex, float weight) {
            while (layerWeights.Count <= layerIndex) layerWeights.Add(0f);
            layerWeights[layerIndex] = weight;
        }

        public Quaternion rootRotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public Vector3 deltaPosition { get { return Vector3.zero; } }

        /// The child named after the bone ("LeftFoot", or a rig's "mixamorig:LeftFoot"), or null.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) {
            string bone = humanBoneId.ToString();
            Transform[] all = GetComponentsInChildren<Transform>(true);
            return all.FirstOrDefault(t => t.name == bone)
                ?? all.FirstOrDefault(t => t.name.EndsWith(bone) && !char.IsLetter(t.name[t.name.Length - bone.Length - 1]));
        }

        public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f) {
            lookAtWeight = weight; lookAtBodyWeight = bodyWeight; lookAtHeadWeight = headWeight; lookAtEyesWeight = eyesWeight; lookAtClampWeight = clampWeight;
        }
        public void SetLookAtPosition(Vector3 lookAtPosition) { this.lookAtPosition = lookAtPosition; }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { ikPositions[goal] = goalPosition; }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { ikRotations[goal] = goalRotation; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { ikPositionWeights[goal] = value; }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { ikRotationWeights[goal] = value; }

        /// <summary>
        /// Does nothing, where Unity's Animator.Update evaluates the animator over deltaTime;
        /// parameters and states change only through the setters and Play.
        /// </summary>
        public void Update(float deltaTime) { }
    }
}
