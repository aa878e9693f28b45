/*
 * Frustum helpers for a camera. They give the visible height and size at a distance from the
 * vertical field of view, the field of view that frames a given height at a distance, and an
 * off-centre shear of the projection matrix.
 */
using UnityEngine;

public static class CameraExtensions {
    public static Vector3 GetSize(this Camera camera, float distance) {
        float height = GetHeight(camera, distance);
        return new Vector3(camera.aspect * height, height, 0);
    }

    public static float GetHeight(this Camera camera, float distance) {
        return 2.0f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
    }

    public static float GetFov(this Camera camera, float initialHeight, float distance) {
        // Inverts GetHeight without reading the camera: a height of 11.55 at distance 10 gives
        // about 60°.
        return 2.0f * Mathf.Atan(initialHeight * 0.5f / distance) * Mathf.Rad2Deg;
    }

    public static void Skew(this Camera camera, float offsetX, float offsetY) {
        Matrix4x4 matrix = camera.projectionMatrix;
        // Entries [0,2] and [1,2] shift the projection centre horizontally and vertically without
        // moving the camera.
        matrix[0, 2] = offsetX;
        matrix[1, 2] = offsetY;
        camera.projectionMatrix = matrix;
    }
}
