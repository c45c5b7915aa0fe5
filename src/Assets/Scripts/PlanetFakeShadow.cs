/*
 * Holds the planet's fake-shadow value and returns it unchanged.
 */
using UnityEngine;

public class PlanetFakeShadow : MonoBehaviour
{
    [Tooltip("星球假阴影的颜色值")]
    public float shadowColor = 0.5f;

    public float GetShadowColor()
    {
        return shadowColor;
    }
}
