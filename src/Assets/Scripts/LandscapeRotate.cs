/*
 * Turns a landscape about its local up axis by a share of rotRange, measured from the rotation it
 * had at Start, and passes a day value to its own material copy.
 */
using UnityEngine;

public class LandscapeRotate : MonoBehaviour
{
    [Tooltip("桌面从第一页翻到最后一页时，地景绕自身上方向转过的角度")]
    public float rotRange = 30;

    protected Quaternion orgRot = Quaternion.identity;

    void Start()
    {
        orgRot = transform.localRotation;
    }

    /// <summary>地景从夜晚(0)到白天(1)的过渡</summary>
    public void UpdateTexture(float dayLerp)
    {
        GetComponent<Renderer>().material.SetFloat("_dayt", dayLerp);
    }

    /// <summary>桌面翻页的偏移量0~1</summary>
    public void DeskChange(float value)
    {
        transform.localRotation = orgRot * Quaternion.Euler(new Vector3(0, value * rotRange, 0));
    }

    public void ResetT()
    {
        transform.localRotation = orgRot;
    }
}
