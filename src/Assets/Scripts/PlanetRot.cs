/*
 * Stores a spin speed and writes shader properties into the renderer's shared material, so every
 * renderer using that material sees them.
 */
using UnityEngine;

public class PlanetRot : MonoBehaviour
{
    [Tooltip("星球自转速度，每秒的角度")]
    public float curSpeed = 5;

    public void planetSharedMaterialSetFloat(string name, float value)
    {
        GetComponent<Renderer>().sharedMaterial.SetFloat(name, value);
    }

    public void planetSharedMaterialSetVector(string name, Vector4 value)
    {
        GetComponent<Renderer>().sharedMaterial.SetVector(name, value);
    }
}
