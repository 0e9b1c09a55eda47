using System;
using UnityEngine;

/// <summary>
/// The player's view: each frame casts the camera's forward ray and keeps the hits nearest first.
/// </summary>
public class FirstPersonController : MonoBehaviour {
    public Transform cameraTransform;
    public float reach = 100f;
    public RaycastHit[] raycastHits = new RaycastHit[16];
    public int raycastHitsCount;
    /// <summary>
    /// Set while a script drives the camera; the hands stay lowered.
    /// </summary>
    public bool scriptedCamera;

    void Update() {
        Ray ray = new Ray(cameraTransform.position, cameraTransform.forward);
        raycastHitsCount = Physics.RaycastNonAlloc(ray, raycastHits, reach);
        Array.Sort(raycastHits, 0, raycastHitsCount, new RaycastHitComparer());
    }
}
