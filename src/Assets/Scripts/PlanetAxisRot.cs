/*
 * Each frame eases the local Euler angles from orgYaw to targetYaw along a smoothstep curve, and
 * restarts the easing whenever either end changes.
 */
using UnityEngine;

public class PlanetAxisRot : MonoBehaviour
{
    public Vector3 targetYaw = Vector3.zero;
    public Vector3 orgYaw = Vector3.zero;
    public Vector3 curYaw = Vector3.zero;
    [Tooltip("从orgYaw转到targetYaw的时间")]
    public float rotTime = 1;

    protected float rotTimer = 1;
    protected Vector3 lastOrgYaw = Vector3.zero, lastTargetYaw = Vector3.zero;

    void Update()
    {
        if (orgYaw != lastOrgYaw || targetYaw != lastTargetYaw)
        {
            lastOrgYaw = orgYaw;
            lastTargetYaw = targetYaw;
            rotTimer = 0;
        }
        rotTimer = Mathf.Clamp01(rotTimer + Time.deltaTime / rotTime);
        // Smoothstep: a quarter of the time gives 0.156 of the way, and half gives 0.5.
        curYaw = Vector3.Lerp(orgYaw, targetYaw, rotTimer * rotTimer * (3 - 2 * rotTimer));
        transform.localEulerAngles = curYaw;
    }
}
