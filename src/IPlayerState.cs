/*
 * Contract of one Move: move vector, crouch and jump flags, look position.
 */
using UnityEngine;

public interface IPlayerState {
    void Move(Vector3 move, bool crouch, bool jump, Vector3 lookPos);
}
