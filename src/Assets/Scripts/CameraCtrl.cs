using System;
using UnityEngine;
using UnityEngine.Rendering;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class CameraCtrl : MonoBehaviour
{

    private Camera cam;

    [NonSerialized]
    public ViewState curState;
    [NonSerialized]
    public ViewState preState;

    protected float curPer;
    protected float fromPer;
    protected float toPer;

    [NonSerialized]
    public float aod2lock;
    [NonSerialized]
    public float lock2land;

    protected float AODAtom = 1;

    protected float stateTrans;

    protected float TransTime = 2.0f;

    [System.Serializable]
    public struct CameraPosRotDayNight
    {
        [Tooltip("摄像机位置")]
        public Vector3 posDay;
        [Tooltip("摄像机角度")]
        public Vector3 rotDay;
        [Tooltip("白天的太阳角度")]
        public Vector3 sunStart;
        [Tooltip("夜晚的太阳角度")]
        public Vector3 sunEnd;
        [Tooltip("白天的太阳父节点SunPos角度")]
        public Vector3 sunPStart;
        [Tooltip("夜晚的太阳父节点SunPos角度")]
        public Vector3 sunPEnd;
        [Tooltip("白天的太阳光强度")]
        public float intensityStart;
        [Tooltip("夜晚的太阳光强度")]
        public float intensityEnd;
        [Tooltip("光晕强度")]
        public Vector4 atomStrength;
    }

    [Tooltip("熄屏幕状态时的摄像机和太阳参数")]
    public CameraPosRotDayNight[] AOD_prdn;
    [Tooltip("锁屏幕状态时的摄像机和太阳参数")]
    public CameraPosRotDayNight[] Lock_prdn;
    [Tooltip("桌面状态时的摄像机和太阳参数")]
    public CameraPosRotDayNight[] Land_prdn;

    [Tooltip("星空的最大亮度,这个亮度在锁屏时达到这个最大值，其他状态为0")]
    public float skyBoxExposure = 0.25f;
    [Tooltip("星空在切换锁屏启动时最大旋转速度,这样向普通速度过度时产生一个减速效果")]
    public float maxSkyRotationSpeed = 10f;
    [Tooltip("星空的旋转速度")]
    public float minSkyRotationSpeed = 3f;

    protected float curRotSky = 0;

    protected float curRotSpeed = 3;

    [Header("Object Relation(Do Not Need Edit)")]

    [Tooltip("当前太阳的位置组件，从太阳Sun拖拽至此，无需编辑")]
    public Transform sun;
    protected Transform sunP;
    [Tooltip("当前太阳的灯光组件，从太阳Sun拖拽至此，无需编辑")]
    public Light sunLight;
    public Transform sunDirect;

    [Tooltip("星球的位置组件，从星球拖拽至此，无需编辑")]
    public Transform focus;
    [Tooltip("星球的渲染组件，从星球子节点Sphere拖拽至此，无需编辑")]
    public Renderer planet;
    [Tooltip("星球的旋转控制器组件，从星球子节点Sphere拖拽至此，无需编辑")]
    public PlanetRot planetRot;
    public PlanetFakeShadow shadow;
    public float planetLandRotHSpeed = 60;
    public float planetLandRotVSpeed = 15;
    public float planetLandZoomTime = 0.8f;
    protected float planetLandRotStart, planetLandRotEnd;
    protected Vector3 focusOrgRot = Vector3.zero;

    protected float focusV;

    protected Vector3 curSun = Vector3.zero, curPSun = Vector3.zero;
    public Vector3 curAcce = Vector3.zero;

    public int forceCamIdx = -1;

    protected Renderer preLandscape, landscape, landscapeCover2;
    protected LandscapeRotate landCtrl;

    public Vector3 acceOffset = Vector3.zero;

    protected float curLandLerp = 0;

    protected float offsetRot = 0;

    protected Material skyBox;

    protected int aodIdx = 0;
    protected int camIdx = 0;
    protected int landIdx = 0;

    [Tooltip("星球夜间半球在熄屏下的亮度")]
    public float darkLightAOD = 0.1f;
    [Tooltip("星球夜间半球在锁屏下的亮度")]
    public float darkLightLock = 0.1f;
    [Tooltip("星球夜间半球在桌面下的亮度")]
    public float darkLightLand = 1;

    [Header("Editor location and rotation")]

    [Tooltip("编辑器下禁用鼠标模拟陀螺仪")]
    public bool disableOffset = false;
    [Tooltip("拷贝机位信息到AOD_prdn或者Lock_prdn时候的索引值，当前因为都只有一个机位，所以全是0")]
    public int copyToIdx = 0;
    [Tooltip("夜间模式开关，开启夜间模式之后，锁屏会改变灯光角度，桌面会变暗")]
    public bool forceNight = false;
    [Tooltip("强制使用中午12点进行调试，这可以避免默认的自动真实时间时，调试落地点无法确定白天黑夜的问题。")]
    public bool forceDay;
    public float returnSpeedNum = 0.8f;
    public bool playToyEnable = false;
    [NonSerialized]
    public bool playToy = false;

    [Header("Test landscape")]
    [Tooltip("启用下面的切换桌面分段慢速播放，用来调试切换桌面时候的3个过程的细节，如果关闭，则这些参数不起作用。")]
    public bool enableTestTime = true;
    [Tooltip("显示第一层覆盖图时的播放速度")]
    public float forceCaverTime = 1.0f;
    [Tooltip("显示第二层覆盖图时的播放速度")]
    public float forceCaver2Time = 1.0f;
    [Tooltip("显示模型时的播放速度")]
    public float forceLandscapeTime = 1.0f;

    public enum ViewState
    {
        AOD,
        Lock,
        Land,
        NULL
    }

    protected bool autoTime = true;

    protected ViewState switchCache = ViewState.NULL;

    protected int switchAODOffset = 1;

    public float land2AodPlanrosTime = 0.75f;

    public bool noOnDemandRendering = true;

    public void TimeChange(float value)
    {
        timeScale = value;
        autoTime = false;

        OnDemandRendering.renderFrameInterval = 1;
        goSlowTimer = 1.5f;
    }


    public GameObject Effect;
    public Light EffectLight;
    public Transform[] EffectLoc;
    private Vector3 startPos = Vector3.zero;
    private Quaternion startRot = Quaternion.identity;
    private Vector3 startFocus = Vector3.zero;
    private Vector3 startSun = Vector3.zero, startPSun = Vector3.zero;
    private float startSunIntensity = 1;
    private Vector4 startAtom = Vector4.zero;
    private float startShadow;

    [NonSerialized]
    public float landZoomStart = 0;
    [NonSerialized]
    public float landFadeStart = 0;
    [NonSerialized]
    public float landFadeEnd = 0;

    private float bloomOffset = 0;

    private float toAODSaveAreaStart;
    private float toAODSaveAreaEnd;
    private float showSwitchTimer;
    private float aodStopTimer;

    public bool switchTo(ViewState sta, int AODOff = 1)
    {
        if (curState != sta)
        {
            atomTimer = 0;

            startSwitchTimer = 0;
            aodStopTimer = 0;

            OnDemandRendering.renderFrameInterval = 1;
            goSlowTimer = 1.5f;

            if (curState == ViewState.AOD)
                realDeltatime = 0;

            preState = curState;
            curState = sta;
            fromPer = curPer;

            if (sta == ViewState.AOD)
            {         
                if (forceAODIdx == -1)
                {
                    if (rt >= 0.95f)
                    {
                        int newidx = UnityEngine.Random.Range(0, 4);
                        if (newidx == aodIdx)
                        {
                            newidx++;
                            if (newidx >= 4)
                                newidx = 0;
                        }
                        aodIdx = newidx;
                    }
                }
                else
                {
                    aodIdx = forceAODIdx;
                }
                swapSun = false;

                changeToLanding = true;

                rotAddSpeed = 0;
                if (preState == ViewState.Lock)
                {
                    rotAddSpeed = 200;
                }

                toPer = 0;
                TransTime = preState == ViewState.Lock ? 1.0f : 1.4f;

                curRotSpeed = maxSkyRotationSpeed;

                toAODSaveAreaStart = UnityEngine.Random.Range(13, 15) * 10;
                toAODSaveAreaEnd = toAODSaveAreaStart + 30;

                aodstart = aodcur;
                if (AODOff == 1)
                {
                    aodtgt = Vector3.zero;
                }
                else
                {
                    Quaternion origRot = Quaternion.Euler(AOD_prdn[aodIdx].rotDay);
                    aodtgt = origRot * Vector3.up * (AODOff == 0 ? 96 : -96);
                }


                Invoke("StopEffect", 0.7f);

                baseRot.targetYaw = Vector3.zero;
                baseRot.orgYaw = baseRot.curYaw;

                rt = 0;
            }
            else if (sta == ViewState.Lock)
            {
                swapSun = false;

                if (rt >= 0.95f || (rt == 0 && curState == ViewState.AOD))
                {
                    if (AODOff == -1)
                    {
                        if (AOD2Land)//由桌面切换过来
                        {
                            if (landIdx == 0)
                            {
                                camIdx = forceCamIdx >= 0 ? forceCamIdx : UnityEngine.Random.Range(3, 6);
                            }
                            else
                            {
                                camIdx = forceCamIdx >= 0 ? forceCamIdx : UnityEngine.Random.Range(0, 3);
                            }
                        }
                    }
                    else
                    {
                        camIdx = AODOff;
                    }
                }

                rotAddSpeed = 0;
                if (preState == ViewState.AOD || AODOff == -2)
                {
                    rotAddSpeed = 200;
                    if(AODOff < 0 && rt == 1)
                    {
                        int newidx = UnityEngine.Random.Range(0, 6);
                        if (newidx == camIdx)
                        {
                            newidx++;
                            if (newidx >= 6)
                                newidx = 0;
                        }    
                        camIdx = newidx;
                    }
                }

                toPer = 1;
                TransTime = 1.3f;
                if (preState == ViewState.Land)
                {
                    TransTime = 1.6f;
                }

                curRotSpeed = maxSkyRotationSpeed;

                Invoke("StopEffect", 0.4f);

                baseRot.orgYaw = baseRot.curYaw;
                baseRot.targetYaw = Vector3.zero;

                rt = 0;
            }
            else if (sta == ViewState.Land)
            {

                if (preState == ViewState.AOD || AODOff == -2)
                {
                    landIdx = UnityEngine.Random.Range(0, 10) >= 3 ? 0 : 1;
                    AOD2Land = true;
                }
                else if (preState == ViewState.Lock)
                {
                    AOD2Land = false;
                    if (camIdx == 0 || camIdx == 1 || camIdx == 2)
                    {
                        landIdx = 1;//第二个桌面
                    }
                    else
                    {
                        landIdx = 0;//第一个桌面
                    }
                }

                changeToLanding = true;

                rotAddSpeed = 0;

                toPer = 2;
                TransTime = 1.6f;

                Invoke("PlayEffect", 0.5f);
            }

            acceOffset = transform.right * curAcce.x * aod2lock + transform.up * curAcce.y * aod2lock + transform.right * (cameraOffset * curCamRot);

            startPos = transform.position - acceOffset;
            startRot = transform.rotation;


            startFocus = PeriodRotationInv(focus.eulerAngles);

            getAODSun(getTimeScale());//计算sun角度
            getLockSun(getTimeScale());
            getLandSun(curSun, getTimeScale());

            startSun = sun.localEulerAngles;
            startPSun = sun.parent.localEulerAngles;
            startSunIntensity = sunLight.intensity;

            startAtom = planet.sharedMaterial.GetVector("_HighAtomStength");
            startShadow = shadow.GetShadowColor();

            stateTrans = 0;

            startLookAt = saveLookAt;

            startSunQuat = sunDirect.rotation;

            return true;
        }
        return false;
    }

    protected float forceTimer = 0;

    private float startSwitchTimer = -1;

    public float cameraOffset = 10;

    protected int forceAODIdx = -1;

    public float tgtDistLock = 350;
    public float tgtDistAOD = 500;
    public float tgtDistLand = 500;

    protected Vector3 startLookAt = Vector3.zero;
    protected Vector3 saveLookAt = Vector3.zero;
    protected Quaternion startSunQuat = Quaternion.identity;

    void Update()
    {
        UpdateRefresh();

        realDeltatime += Time.deltaTime * DeltaTimeScale * speedUp;

        if (OnDemandRendering.renderFrameInterval == 10000)
            return;

        float deltaTime = Time.deltaTime * DeltaTimeScale * speedUp;

        if (DeltaTimeScale == 1 && forceTimer > 0)
        {
            forceTimer -= Time.deltaTime;
            if (forceTimer < 0)
                forceTimer = 0;
        }

        if (switchCache != ViewState.NULL && TransTime == stateTrans)
        {
            switchTo(switchCache, switchAODOffset);
            switchCache = ViewState.NULL;
            speedUp = 1.3f;
        }

        if (speedUp > 1)
        {
            speedUp -= Time.deltaTime;
            if (speedUp < 1)
                speedUp = 1;
        }

        Zoom();

        UpdateChangeLand();

        stateTrans += deltaTime * (switchCache != ViewState.NULL ? 4 : 1);

        float per = 1;
        if (stateTrans < TransTime)
        {
            per = TransTime > 0 ? stateTrans / TransTime : 0;
        }
        else
        {
            stateTrans = TransTime;
            if (curState == ViewState.Land && preState != ViewState.Land && changeToLanding)
            {
                SendMsgToOS("LandFinish");
                changeToLanding = false;
                if (cacheLand >= 0)
                {
                    SetLand(cacheLand);
                    cacheLand = -1;
                }
            }
            if (curState == ViewState.AOD && changeToLanding)
            {
                Vector3 center = cam.WorldToScreenPoint(aodtgt);
                center.x -= Screen.width / 2;
                int y = Screen.height - (int)center.y;
                SendMsgToOS("AODFinish_" + y);
                changeToLanding = false;
            }

        }

        rt = per;

        per = spring(per, 0.9f, 0.85f);

        curPer = Mathf.Lerp(fromPer, toPer, per);

        aod2lock = Mathf.Min(curPer, 1);
        lock2land = Math.Max(curPer - 1, 0);

        if (preState == ViewState.Land)
        {
            aodcur = Vector3.Lerp(aodstart, aodtgt, rt);
        }
        else if (preState == ViewState.Lock)
        {
            aodcur = Vector3.Lerp(aodstart, aodtgt, rt);
        }

        focus.position = Vector3.zero;

        float landtgt = landscapeInDay() ? 1 : 0;

        curLandLerp += deltaTime * (landtgt - curLandLerp) * 2;
        if (curLandLerp > 1)
            curLandLerp = 1;

        if (landCtrl != null)
            landCtrl.UpdateTexture(curLandLerp);

        Vector3 curLocalAcce = forceAcce;
        curLocalAcce.z = 0;
        curLocalAcce.Normalize();
        curLocalAcce.y *= curState == ViewState.Land ? 0.15f : 1;
        curLocalAcce.x *= curState == ViewState.Land ? -0.3f : 2;
        curAcce.x += deltaTime * (curLocalAcce.x - curAcce.x);
        curAcce.y += deltaTime * (curLocalAcce.y - curAcce.y);

        if (rt >= 1 && curState == ViewState.AOD)
            curAcce = Vector3.zero;

        acceOffset = transform.right * curAcce.x * aod2lock + transform.up * curAcce.y * aod2lock;

        if (preState == ViewState.AOD && curState == ViewState.AOD)
        {
            rotAddSpeed = 0;
        }

        float changeCamSpeedK = Mathf.Clamp01(spring(1 - rt, 0.9f, 0.85f));
        if (changeCamSpeedK > 0)
            aodStopTimer += deltaTime;

        offsetRot += (planetRot.curSpeed + (rotAddSpeed * changeCamSpeedK)) * realDeltatime;
        planetRot.transform.localEulerAngles = new Vector3(0, -offsetRot, 0);



        SunSet aodSun = getAODSun(getTimeScale());
        SunSet lockSun = getLockSun(getTimeScale());
        SunSet landSun = getLandSun(curSun, getTimeScale());

        float curSunIntensity = 0;

        if (curState != ViewState.Land)
        {
            float t = rt;


            if (curState == ViewState.AOD)
            {
                float curper = quadInOut(1 - t);

                Vector3 startPosOrg = AOD_prdn[aodIdx].posDay - aodtgt;
                Quaternion cameraQuater = Quaternion.Euler(AOD_prdn[aodIdx].rotDay);
                Vector3 startUpOrg = startRot * Vector3.up;
                Vector3 startLook = Vector3.Lerp(Vector3.zero - aodtgt, startLookAt, curper);
                saveLookAt = startLook;
                startUpOrg = Vector3.Lerp(cameraQuater * Vector3.up, startUpOrg, curper);

                Vector3 newpos = Vector3.Lerp(startPosOrg, startPos, curper);
                startLook -= newpos;

                transform.position = newpos;
                if (curCamRot < 0)
                {
                    curCamRot += (0 - curCamRot) * deltaTime;
                }
                else
                {
                    curCamRot -= (curCamRot - 0) * deltaTime;
                }
                transform.position += transform.right * (cameraOffset * curCamRot);
                transform.position += acceOffset;


                transform.rotation = Quaternion.LookRotation(startLook.normalized, startUpOrg);

                Vector3 aodStartSun = startSun;
                if (swapSun)
                {
                    aodStartSun.y -= 360;
                }

                curper = quadOut(t);
                curSun = Vector3.Lerp(aodStartSun, aodSun.sun, curper);
                curPSun = Vector3.Lerp(startPSun, aodSun.pSun, curper);

                Quaternion s1 = Quaternion.Euler(aodSun.sun);
                Quaternion s2 = Quaternion.Euler(aodSun.pSun) * s1;

                Quaternion rotSun = Quaternion.Slerp(startSunQuat, s2, curper);

                sunDirect.rotation = rotSun;

                curSunIntensity = Mathf.Lerp(startSunIntensity, aodSun.intensity, curper);

                Vector4 curAtom = Vector4.Lerp(startAtom, AOD_prdn[aodIdx].atomStrength, curper);

                curper = quadInOut(sinOut(rt));
                float tgtdistper = curper;
                float tgtBloomDistPer = planet.sharedMaterial.GetFloat("_bloomt");

                if (curper < tgtBloomDistPer)
                    tgtdistper = tgtBloomDistPer;


                planetRot.planetSharedMaterialSetFloat("_distt", tgtdistper);
                planetRot.planetSharedMaterialSetFloat("_bloomt", tgtdistper);
                planetRot.planetSharedMaterialSetVector("_HighAtomStength", curAtom);
            }
            else if (curState == ViewState.Lock)
            {
                float curper = spring(t, 0.95f, 0.99f);
                Vector3 lockFrom = Lock_prdn[camIdx].posDay;

                Vector3 pos = Vector3.Lerp(startPos, lockFrom, curper);
                transform.position = pos;
                if (curCamRot < 0)
                {
                    curCamRot += (0 - curCamRot) * deltaTime;
                }
                else
                {
                    curCamRot -= (curCamRot - 0) * deltaTime;
                }
                transform.position += transform.right * (cameraOffset * curCamRot);
                transform.position += acceOffset;

                Quaternion q1 = Quaternion.Euler(Lock_prdn[camIdx].rotDay);
                Vector3 lookTgt = lockFrom + q1 * Vector3.forward * tgtDistLock;

                Vector3 lookup = q1 * Vector3.up;

                if (camIdx == 3)
                {
                    curper = sinInOut(sinInOut(t));
                }

                lookTgt = Vector3.Lerp(startLookAt, lookTgt, curper);
                saveLookAt = lookTgt;
                lookup = Vector3.Lerp(startRot * Vector3.up, lookup, curper);//小技巧：且不可用startRot.up 因为相机是朝上偏移一定量的的游客模式应用而生的问题。

                lookTgt -= pos;

                transform.rotation = Quaternion.LookRotation(lookTgt.normalized, lookup);

                if (swapSun)
                {
                    lockSun.sun.y -= 360;
                }

                curper = quadOut(t);


                Quaternion rotSun;
                Quaternion s1 = Quaternion.Euler(lockSun.sun);
                Quaternion s2 = Quaternion.Euler(lockSun.pSun) * s1;
                rotSun = Slerp(startSunQuat, s2, q1, curper);
                sunDirect.rotation = rotSun;

                curSun = Vector3.Lerp(startSun, lockSun.sun, curper);
                curPSun = Vector3.Lerp(startPSun, lockSun.pSun, curper);

                curper = sinInOut(t);

                curSunIntensity = Mathf.Lerp(startSunIntensity, lockSun.intensity, curper);

                Vector4 curAtom;
                 if (t < 0.1f)
                {
                    curAtom = Vector4.Lerp(startAtom, AOD_prdn[0].atomStrength, t*10);

                    atomTimer = 0;
                }
                else
                {
                    curper = quadOut(atomTimer);
                    atomTimer += realDeltatime * 0.75f;
                    if (atomTimer > 1)
                        atomTimer = 1;

                    curAtom = Vector4.Lerp(AOD_prdn[0].atomStrength, Lock_prdn[camIdx].atomStrength, curper);
                }

                curper = quadInOut(sinOut(rt));
                float tgtdistper = curper;
                float tgtBloomDistPer = 1- planet.sharedMaterial.GetFloat("_bloomt");

                if (curper < tgtBloomDistPer)
                    tgtdistper = tgtBloomDistPer;

                planetRot.planetSharedMaterialSetFloat("_distt", Mathf.Lerp(1, bloomOffset, tgtdistper));
                planetRot.planetSharedMaterialSetFloat("_bloomt", Mathf.Lerp(1, bloomOffset, tgtdistper));
                planetRot.planetSharedMaterialSetVector("_HighAtomStength", curAtom);
            }
        }
        else
        {
            float t = rt;

            float curper = quadInOut(sinOut(t));

            Vector3 landFrom = Land_prdn[landIdx].posDay;

            Vector3 pos = Vector3.Lerp(startPos, landFrom, curper);
            transform.position = pos;
            if (curCamRot < targetCamRot)
            {
                curCamRot += (targetCamRot - curCamRot) * deltaTime;
            }
            else
            {
                curCamRot -= (curCamRot - targetCamRot) * deltaTime;
            }
            transform.position += transform.right * (cameraOffset * curCamRot);
            transform.position += acceOffset;

            Quaternion q1 = Quaternion.Euler(Land_prdn[landIdx].rotDay);

            Vector3 lookTgt = Land_prdn[landIdx].posDay + q1 * Vector3.forward * 100;

            Vector3 lookup = q1 * Vector3.up;

            lookTgt = Vector3.Lerp(startLookAt, lookTgt, curper);
            saveLookAt = lookTgt;
            lookup = Vector3.Lerp(startRot * Vector3.up, lookup, curper);//小技巧：且不可用startRot.up 因为相机是朝上偏移一定量的的游客模式应用而生的问题。

            lookTgt -= pos;

            transform.rotation = Quaternion.LookRotation(lookTgt.normalized, lookup);

            curSun = Vector3.Lerp(startSun, landSun.sun, curper);
            curPSun = Vector3.Lerp(startPSun, landSun.pSun, curper);

            Quaternion rotSun;
            Quaternion s1 = Quaternion.Euler(landSun.sun);
            Quaternion s2 = Quaternion.Euler(landSun.pSun) * s1;

            rotSun = Slerp(startSunQuat, s2, q1, curper);

            sunDirect.rotation = rotSun;

            curper = sinInOut(t);
            curSunIntensity = Mathf.Lerp(startSunIntensity, landSun.intensity, curper);

            float curBloomDistPer = curper;

            if (curState == ViewState.Land || curState == ViewState.Lock)
            {
                float tgtBloomDistPer = 1 - planet.sharedMaterial.GetFloat("_bloomt");

                if (curper < tgtBloomDistPer)
                    curBloomDistPer = tgtBloomDistPer;
            }
            else
            {
                float tgtBloomDistPer = 1 - planet.sharedMaterial.GetFloat("_bloomt");

                if (curper > tgtBloomDistPer)
                    curBloomDistPer = tgtBloomDistPer;
            }


            planetRot.planetSharedMaterialSetFloat("_distt", Mathf.Lerp(1, bloomOffset, curBloomDistPer));
            planetRot.planetSharedMaterialSetFloat("_bloomt", Mathf.Lerp(1, bloomOffset, curBloomDistPer));

            Vector4 curAtom;
             if (curper < 0.1f)
            {
                curAtom = Vector4.Lerp(startAtom, AOD_prdn[0].atomStrength, curper * 10);

                atomTimer = 0;
            }
            else
            {
                curper = quadOut(atomTimer);
                atomTimer += realDeltatime * 0.75f;
                if (atomTimer > 1)
                    atomTimer = 1;

                curAtom = Vector4.Lerp(AOD_prdn[0].atomStrength, Land_prdn[landIdx].atomStrength, curper);
            }
            planetRot.planetSharedMaterialSetVector("_HighAtomStength", curAtom);
        }

        UpdateEffectState(realDeltatime);
        planetRot.planetSharedMaterialSetFloat("_landt", 0);

        sun.localEulerAngles = curSun;
        sunP.localEulerAngles = curPSun;
        sunLight.intensity = curSunIntensity * (1 - forceTimer);

        planetRot.planetSharedMaterialSetFloat("_nightLight", aod2lock < 1 ? Mathf.Lerp(darkLightAOD, darkLightLock, aod2lock) : Mathf.Lerp(darkLightLock, darkLightLand, (0)));
        planetRot.planetSharedMaterialSetFloat("_AtomDistPower", Mathf.Lerp(AODAtom, 0, (0)));
        planetRot.planetSharedMaterialSetFloat("_timeNow", getTimeScale());

        skyBox.SetFloat("_Exposure", Mathf.Lerp(0, skyBoxExposure, aod2lock));


        planetRot.planetSharedMaterialSetFloat("_forceDark", (1 - forceTimer));


        if (curRotSpeed > minSkyRotationSpeed)
        {
            curRotSpeed -= deltaTime * 100;
            if (curRotSpeed < minSkyRotationSpeed)
                curRotSpeed = minSkyRotationSpeed;
        }
        else if (curRotSpeed < minSkyRotationSpeed)
        {
            curRotSpeed += deltaTime * 100;
            if (curRotSpeed > minSkyRotationSpeed)
                curRotSpeed = minSkyRotationSpeed;
        }

        curRotSky += curRotSpeed * deltaTime;

        skyBox.SetFloat("_Rotation", curRotSky);



        realDeltatime = 0;
    }

    protected float DeltaTimeScale = 1f;
    protected float speedUp = 1;
    [Range(0, 1)]
    public float AODOffsetStart = 0.5f;
    public float AODSpeedUp = 2f;
    private Vector3 aodtgt = Vector3.zero;
    private Vector3 aodcur = Vector3.zero;
    private Vector3 aodstart = Vector3.zero;

    public void AODOffsetTo(int x, int y)
    {
        if (curState == ViewState.AOD && rt >= 1)
        {

            Console.consoleStr = string.Format("接收到的位置 {0} （Y * 分辨率缩放比 左下角为原点） = {1}\r\n", y, Screen.height - y * resScale);

            //传递进来的 x和y，(y)(y.消息传递过来的内容已经考虑了分辨率缩放问题（移动平台，为了派送的图片尺寸考虑。在编辑器做为屏幕尺寸检测时，还要补充上分辨率缩放的量。）这样计算出来的地球在当前AOD时的位置，和实际相符合。
            OnDemandRendering.renderFrameInterval = 1;
            goSlowCount = 2;//消息太过频繁，防止上一个还沒有更新完，就接收到下一个的情况。

            Vector3 pos = transform.position;
            transform.position = AOD_prdn[aodIdx].posDay;


            aodtgt = cam.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height - y * resScale, transform.position.magnitude));
            aodcur = aodtgt;

            transform.position = pos;

            SunSet aodSun = getAODSun(getTimeScale());//计算sun角度
            sun.localEulerAngles = aodSun.sun;
            sunP.localEulerAngles = aodSun.pSun;
            sunLight.intensity = aodSun.intensity;

            axis.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0);

        }
        else
        {
            aodcur = aodtgt = Vector3.zero;
        }
    }

    public void RandomAODPos()
    {
        int x = 0;
        int y = Screen.height / 2 + UnityEngine.Random.Range(-Screen.height / 6, Screen.height / 6);
        string s = "AODOffset_" + x + "_" + y;

        Message(s);
    }

    public void AODStep()
    {
        int x = 0;
        int count5 = count % 5;
        float curper = (Screen.height * ((float)count5 / 5));

        count++;

        int y = (int)curper;
        string s = "AODOffset_" + x + "_" + y;

        Message(s);
    }

    public Transform axis;

    private int count = 0;

    public float period(float t)
    {
        int a = (int)(t / 360);
        t -= a * 360;
        if (t < 0)
            t += 360;
        return t;
    }

    private float timeScale = 0.5f;

    private Color skyAmbient;
    private Color EquatorAmbient;
    private Color GroundAmbient;

    public float getTimeScale()
    {
        if (forceDay)
        {
            autoTime = false;
            timeScale = 0.5f;
            return timeScale;
        }
        if (autoTime)
        {

            DateTime curTime = DateTime.Now;

            int hour = curTime.Hour;
            int minute = curTime.Minute;
            int second = curTime.Second;

            return ((hour * 3600 + minute * 60 + second)% 86400)/86400f;
        }
        else
        {
            return timeScale;
        }
    }

    private Vector3 PeriodRotation(Vector3 ea)
    {
        if (ea.x < 0)
            ea.x = 360 + ea.x;
        if (ea.y < 0)
            ea.y = 360 + ea.y;
        if (ea.y < 0)
            ea.y = 360 + ea.y;

        return ea;
    }
    private Vector3 PeriodRotationInv(Vector3 ea)
    {
        if (ea.x > 180)
            ea.x = ea.x - 360;
        if (ea.y > 180)
            ea.y = ea.y - 360;
        if (ea.y > 180)
            ea.y = ea.y - 360;

        return ea;
    }

    /// <summary>在0~360和-180~180摄单位之间切换，注意，这么做会导致欧拉的万向锁问题</summary>
    private Vector3 invertRot(Vector3 ea)
    {
        if (ea.x > 0)
            ea.x -= 360;
        else
            ea.x = 360 + ea.x;

        if (ea.y > 0)
            ea.y -= 360;
        else
            ea.y = 360 + ea.y;

        if (ea.z > 0)
            ea.z -= 360;
        else
            ea.z = 360 + ea.z;

        return ea;
    }

    public Quaternion Slerp(Quaternion q1, Quaternion q2, Quaternion qcam, float lambda)
    {
        return Quaternion.SlerpUnclamped(q1, q2, lambda);
    }

    public float sinOut(float per)
    {
        float f = Mathf.PI / 2;
        return Mathf.Sin(per * f);
    }
    public float sinIn(float per)
    {
        float f = Mathf.PI / 2;
        return 0 - Mathf.Cos(per * f) + 1;
    }

    public float sinInOut(float per)
    {
        return -0.5f * (Mathf.Cos(Mathf.PI * per) - 1);
    }

    public float cubicOut(float per)
    {
        return getEaseRatio(per, 1, 2);
    }

    public float cubicIn(float per)
    {
        return getEaseRatio(per, 2, 2);
    }

    public float cubicInOut(float per)
    {
        return getEaseRatio(per, 3, 2);
    }

    public float quartOut(float per)
    {
        return getEaseRatio(per, 1, 3);
    }

    public float quartIn(float per)
    {
        return getEaseRatio(per, 2, 3);
    }

    public float quartInOut(float per)
    {
        return getEaseRatio(per, 3, 3);
    }

    public float quintOut(float per)
    {
        return getEaseRatio(per, 1, 4);
    }

    public float quintIn(float per)
    {
        return getEaseRatio(per, 2, 4);
    }

    public float quintInOut(float per)
    {
        return getEaseRatio(per, 3, 4);
    }

    public float quadOut(float per)
    {
        return getEaseRatio(per, 1, 1);
    }

    public float quadIn(float per)
    {
        return getEaseRatio(per, 2, 1);
    }

    public float quadInOut(float per)
    {
        return getEaseRatio(per, 3, 1);
    }

    public float getEaseRatio(float p, float _type, float _power)
    {
        float curp = _type == 1 ? (1 - p) : _type == 2 ? p : p < 0.5f ? p * 2 : (1 - p) * 2;

        if (_power == 1)
            curp *= curp;
        else if (_power == 2)
            curp *= curp * curp;
        else if (_power == 3)
            curp *= curp * curp * curp;
        else if (_power == 4)
            curp *= curp * curp * curp * curp;

        switch ((int)_type)
        {
            case 1:
                return 1 - curp;
            case 2:
                return curp;
            default:
                return p < 0.5f ? curp / 2 : 1 - curp / 2;
        }
    }

    public float spring(float x, float damping, float response)
    {

        float delta_position = -1;
        float mass = 1;

        float y0 = delta_position;
        float k = Mathf.Pow(2 * Mathf.PI / response, 2) * mass;
        float c = 4 * Mathf.PI * damping * mass / response;


        float w = Mathf.Sqrt(4 * mass * k - c * c) / (2 * mass);
        float A = -c / 2 / mass;
        float B = (0 - A * y0) / w;       
        return Mathf.Pow(2.71828f, A * x) * (y0 * Mathf.Cos(w * x) + B * Mathf.Sin(w * x)) + 1;
    }

    private Vector3 forceAcce = Vector3.zero;
    public float forceAccePower = 10;

    [NonSerialized]
    public int tgtLandsPoint = -1;
    public string landsName = "mars";
    private float landChangeTimer = 0;
    protected int cacheLand = -1;

    private float curCamRot = 0;

    [NonSerialized]
    public float targetCamRot = 0;

    [NonSerialized]
    public string javaClass = null;
    private float curZoom = 0;
    private float tgtZoom = 0;

    public float resScale = 1;
    private float swidth, sheight;

    [NonSerialized]
    public float rt = 0;

    private float realDeltatime = 0;
    [NonSerialized]
    public float lockLerp = 0;
    [NonSerialized]
    public float aodlerp = 0;

    protected float goSlowTimer = 1.5f;
    protected int goSlowCount = 0;

    void Start()
    {
        SetRefresh(120);

        SoundSet(false);

        swidth = Screen.width;
        sheight = Screen.height;

        SetResolution(resScale);

        sunP = sun.parent;

        curSun = getAODSun(getTimeScale()).sun;

        stateTrans = 0;

        skyBox = RenderSettings.skybox;

        skyBox.SetFloat("_Exposure", 0);

        cam = GetComponent<Camera>();

        if (planet != null)
        {
            planetRot.planetSharedMaterialSetFloat("_nightLight", 1);
            planetRot.planetSharedMaterialSetFloat("_distt", 0);
            planetRot.planetSharedMaterialSetFloat("_AtomDistPower", AODAtom);
        }

        startPos = transform.position;
        startRot = transform.rotation;

        startFocus = PeriodRotationInv(focus.eulerAngles);

        SunSet aodSun = getAODSun(getTimeScale());
        SunSet lockSun = getLockSun(getTimeScale());
        SunSet landSun = getLandSun(curSun, getTimeScale());

        startSun = Vector3.Lerp(aodSun.sun, lockSun.sun, aod2lock);
        startPSun = Vector3.Lerp(aodSun.pSun, lockSun.pSun, aod2lock);
        startSunIntensity = Mathf.Lerp(aodSun.intensity, lockSun.intensity, aod2lock);

        Quaternion local1 = Quaternion.Euler(aodSun.sun);
        Quaternion local2 = Quaternion.Euler(aodSun.pSun);
        Quaternion rotSun = local2 * local1;

        sunDirect.rotation = rotSun;

        SetLand(0);
        SetPos(curState);

        focusOrgRot = PeriodRotationInv(focus.eulerAngles);

        if (landscapeCover2 != null)
            landscapeCover2.enabled = false;


        if (noOnDemandRendering)
            loadAllLand();



        StopEffect();

        SendMsgToOS("InitFinish");

        startSunQuat = Quaternion.Euler(aodSun.pSun) * Quaternion.Euler(aodSun.sun);

        skyAmbient = RenderSettings.ambientSkyColor;
        EquatorAmbient = RenderSettings.ambientEquatorColor;
        GroundAmbient = RenderSettings.ambientGroundColor;
    }

    private ParticleSystem[] parts = null;
    private float effectTimer = 0;
    private bool effectPlay = false;
    private void GetParts()
    {
        if (Effect && parts == null)
        {
            parts = Effect.GetComponentsInChildren<ParticleSystem>();
        }
    }
    public void PlayEffect()
    {
        if (Effect != null)
        {
            effectTimer = 0;
            effectPlay = true;
            Effect.transform.localPosition = EffectLoc[landIdx].localPosition;
            Effect.transform.localEulerAngles = EffectLoc[landIdx].localEulerAngles;
            GetParts();
            parts[0].Play(true);
        }
    }
    public void StopEffect()
    {
        if (Effect != null)
        {
            effectPlay = false;
            GetParts();
            parts[0].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
    }

    public void UpdateEffectState(float t)
    {
        if (Effect != null && effectPlay)
        {
            GetParts();
            if (curState == ViewState.Land)
            {
                effectTimer += t;
                if (effectTimer >= 1)
                    effectTimer = 1;
            }
            else
            {
                effectTimer -= t * 4;
                if (effectTimer <= 0)
                    effectTimer = 0;
            }
            for (int i = 0; i < parts.Length; i++)
            {
                var colorOverLifetime = parts[i].colorOverLifetime;
                Gradient alphaGradient = new Gradient();
                alphaGradient.SetKeys(new GradientColorKey[2] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(Color.white, 1.0f) }
                            , new GradientAlphaKey[3] { new GradientAlphaKey(0.0f, 0.0f), new GradientAlphaKey(effectTimer, 0.25f), new GradientAlphaKey(effectTimer, 1.0f) });//透明度改变交由Unity处理
                colorOverLifetime.color = alphaGradient;
            }
        }
        if (EffectLight != null)
            EffectLight.intensity = effectTimer;
    }

    private void SetPos(ViewState state)
    {
        if (curState == ViewState.AOD)
        {
            Vector3 aodFrom = AOD_prdn[aodIdx].posDay;
            Quaternion q1 = Quaternion.Euler(AOD_prdn[aodIdx].rotDay);
            transform.position = aodFrom;
            transform.rotation = q1;
        }
        else if (curState == ViewState.Lock)
        {
            Vector3 lockFrom = Lock_prdn[camIdx].posDay;
            Quaternion q1 = Quaternion.Euler(Lock_prdn[camIdx].rotDay);
            transform.position = lockFrom;
            transform.rotation = q1;
        }

    }

    public Vector3 GetLandsPosition()
    {
        return new Vector3(-planet.transform.localScale.x * (1.1f), 0, 0);
    }

    public Quaternion GetLandsRotation()
    {
        return Quaternion.LookRotation(Vector3.right, Vector3.up);
    }

    public Transform[] landsPoint;

    public float GetPlanetRotAngleH()
    {
        if (tgtLandsPoint < landsPoint.Length)
        {
            Vector3 tmp = landsPoint[tgtLandsPoint].localPosition;
            tmp.y = 0;

            tmp = Vector3.Normalize(planetRot.transform.localRotation * tmp);

            float angle = Mathf.Rad2Deg * Mathf.Atan2(tmp.z, tmp.x) - 180;
            if (angle < -180)
                angle += 360;
            return angle;
        }
        else
            return 0;
    }
    public float GetPlanetRotAngleV()
    {
        Vector3 tmp = landsPoint[tgtLandsPoint].localPosition;

        float angle = Mathf.Rad2Deg * Mathf.Atan2(tmp.y, Mathf.Sqrt(tmp.x * tmp.x + tmp.z * tmp.z));
        return angle;
    }

    public bool landscapeInDay()
    {
        if (forceNight)
            return false;
        float tt = getTimeScale();
        return tt > (5f / 24) && tt < (21f / 24) && !forceNight;
    }

    public void SetLand(int idx)
    {
        if (idx != tgtLandsPoint)
        {
            Transform landtransform = null;
            tgtLandsPoint = idx;
            if (transform.childCount <= 1)
            {
                if (transform.childCount == 1)
                {
                    Transform del = transform.GetChild(0);
                    del.SetParent(null);
                    DestroyImmediate(del.gameObject);


                    Resources.UnloadUnusedAssets();
                }
                if (landsName != "")
                {
                    landtransform = Instantiate((GameObject)Resources.Load(string.Format("Prefab/{0}{1}", landsName, tgtLandsPoint + 1)), transform).transform;
                }
                preLandscape = null;
                landscape = null;
                landscapeCover2 = null;
                landCtrl = null;
                landChangeTimer = 1;
            }
            else
            {
                landtransform = transform.GetChild(tgtLandsPoint);
            }
            if (landtransform != null)
            {
                AudioSource audio = landtransform.GetComponent<AudioSource>();
                if (audio != null)
                    audio.Play();
            }
            if (landChangeTimer < 0.5f && curState == ViewState.Land)
            {
                landscape = landtransform.GetComponent<Renderer>();
            }
            else
            {
                if (landChangeTimer >= 0.5f && landChangeTimer < 1 && curState == ViewState.Land)
                {
                    landChangeTimer = 1 - landChangeTimer;
                }
                else
                {
                    landChangeTimer = 0;
                }
                if (preLandscape != null && preLandscape != landscape && preLandscape.enabled)
                    preLandscape.enabled = false;
                preLandscape = landscape;
                landscape = landtransform != null ? landtransform.GetComponent<Renderer>() : null;
                if (preLandscape == null || curState != ViewState.Land)
                    preLandscape = landscape;
                if (preLandscape != null && !preLandscape.enabled && curState == ViewState.Land)
                    landscape.enabled = true;
                if (landscape != null)
                {
                    if (curState == ViewState.AOD || curState == ViewState.Lock)
                    {
                        landscape.material.SetColor("_Hint", new Color(1, 1, 1, 1));
                        landChangeTimer = 1;
                    }
                }
            }

            if (landtransform != null)
            {
                landscapeCover2 = landtransform.GetChild(0).GetComponent<Renderer>();
                landCtrl = landtransform.GetComponent<LandscapeRotate>();
            }
            if (landCtrl != null && curState == ViewState.Land)
                landCtrl.ResetT();
            if (curState == ViewState.Land)
            {
                planetLandRotStart = planetRot.transform.localEulerAngles.y;
                planetLandRotEnd = GetPlanetRotAngleH();
                planetRot.transform.localEulerAngles = new Vector3(0, planetLandRotStart + planetLandRotEnd, 0);

                focusV = GetPlanetRotAngleV();
                focus.eulerAngles = new Vector3(0, 0, focusV);
            }
        }
    }

    private void loadAllLand()
    {
        noOnDemandRendering = true;

        if (transform.childCount != landsPoint.Length)
        {
            int n = transform.childCount;
            for (int i = 0; i < n; i++)
            {
                Transform del = transform.GetChild(0);
                del.SetParent(null);
                DestroyImmediate(del.gameObject);
                Resources.UnloadUnusedAssets();
            }
            for (int i = 0; i < landsPoint.Length; i++)
            {
                GameObject go = (GameObject)Resources.Load(string.Format("Prefab/{0}{1}", landsName, i + 1));
                if (go != null)
                    Instantiate(go, transform);
            }
            preLandscape = null;
            landscape = null;
            landscapeCover2 = null;
            landCtrl = null;
            landChangeTimer = 1;
            int tmp = tgtLandsPoint;
            tgtLandsPoint = -1;
            SetLand(tmp);

            SendMsgToOS("LoadAllFinish");
        }
    }

    public bool landChanging()
    {
        return preLandscape != landscape && landChangeTimer < 1;
    }
    public bool isShift()
    {
        return (curState == ViewState.Land && Mathf.Abs(curCamRot - targetCamRot) > 0.001f);
    }
    public void UpdateChangeLand()
    {
        if (landChanging())
        {
            landChangeTimer += Time.deltaTime;
            if (landChangeTimer > 1)
            {
                landChangeTimer = 1;
            }
            if (preLandscape != null && preLandscape.enabled)
            {
                float colorChange = 1 - Mathf.Clamp01(landChangeTimer * 2);

                preLandscape.material.SetColor("_Hint", new Color(colorChange, colorChange, colorChange, 1));
                if (colorChange == 0)
                {
                    preLandscape.enabled = false;
                    landscape.enabled = true;
                }
            }
            if (landscape != null && landscape.enabled)
            {
                float colorChange = Mathf.Clamp01(landChangeTimer * 2 - 1);
                landscape.material.SetColor("_Hint", new Color(colorChange, colorChange, colorChange, 1));
                if (colorChange == 1)
                {
                    preLandscape = landscape;
                }
            }
        }
    }

    public void CameraChange(float t)
    {
        if (t >= 0 && t <= 1)
        {
            targetCamRot = t;
            Console.consoleStr += targetCamRot + "\r\n";
        }
    }

    public void Message(string op)
    {
        if (op == "Night")
        {
            forceNight = true;
        }
        else if (op == "Day")
        {
            forceNight = false;
        }
        else if (op == "Lock")
        {
            switchTo(ViewState.Lock,-1);
        }
        else if (op == "Desk")
        {
            switchTo(ViewState.Land);
        }
        else if (op == "AOD")
        {
            forceAODIdx = -1;
            if (curState != ViewState.AOD)
                switchTo(ViewState.AOD);
        }
        else if (op == "AOD_0")
        {
            forceAODIdx = -1;
            if (curState != ViewState.AOD)
                switchTo(ViewState.AOD, 0);
        }
        else if (op == "AOD_1")
        {
            forceAODIdx = -1;
            if (curState != ViewState.AOD)
                switchTo(ViewState.AOD, 1);
        }
        else if (op == "AOD_2")
        {
            forceAODIdx = -1;
            if (curState != ViewState.AOD)
                switchTo(ViewState.AOD, 2);
        }

        else if (op == "AODIDX_0")
        {
            forceAODIdx = 0;
            if (curState != ViewState.AOD)
                switchTo(ViewState.AOD);
        }
        else if (op == "AODIDX_1")
        {
            forceAODIdx = 1;
            if (curState != ViewState.AOD)
                switchTo(ViewState.AOD);
        }
        else if (op == "AODIDX_2")
        {
            forceAODIdx = 2;
            if (curState != ViewState.AOD)
                switchTo(ViewState.AOD);
        }
        else if (op == "AODIDX_3")
        {
            forceAODIdx = 3;
            if (curState != ViewState.AOD)
                switchTo(ViewState.AOD);
        }
 

        else if (op == "MsgIn")
        {
            switchTo(ViewState.Lock, -1);
        }
        else if (op == "MsgOut")
        {
            switchTo(ViewState.Lock, -1);
        }
        else if (op == "ForceAOD")
        {
            forceAOD();
        }
        else if (op == "ForceAOD_0")
        {
            forceAOD(0);
        }
        else if (op == "ForceAOD_1")
        {
            forceAOD();
        }
        else if (op == "ForceAOD_2")
        {
            forceAOD(2);
        }
        else if (op == "ForceLock")
        {
            forceLock();
        }
        else if (op == "ForceLand")
        {
            forceLand();
        }
        else if (op == "ZoomIn")
        {
            tgtZoom = 1;

            OnDemandRendering.renderFrameInterval = 1;
            goSlowTimer = 1.5f;
        }
        else if (op == "ZoomOut")
        {
            tgtZoom = 0;

            OnDemandRendering.renderFrameInterval = 1;
            goSlowTimer = 1.5f;
        }
        else if (op == "LoadAll")
        {
            loadAllLand();
        }
        else if (op.IndexOf("Lock") >= 0)
        {
            int index = op.IndexOf("_") + 1;
            int cameraIdx = int.Parse(op.Substring(index)) - 1;
            switchTo(ViewState.Lock, cameraIdx);
        }
        else if (op.IndexOf("Land") >= 0)
        {
            int index = op.IndexOf("_") + 1;
            string TgtL = op.Substring(index);
            cacheLand = int.Parse(TgtL);
            if (curState == ViewState.Land && rt>=1)
            {
                SetLand(cacheLand);
                cacheLand = -1;
            }
        }
        else if (op.IndexOf("BindClass") >= 0)
        {
            int index = op.IndexOf("_") + 1;
            javaClass = op.Substring(index);
        }
        else if (op.IndexOf("AODOffset") >= 0)
        {
            int index = op.IndexOf("_") + 1;
            string x_y = op.Substring(index);


            int idx1 = x_y.IndexOf("_") + 1;
            string y = x_y.Substring(idx1);

            int x = int.Parse(x_y.Substring(0, idx1 - 1));
            int y2 = int.Parse(y);


            AODOffsetTo(x, y2);
        }
        else if (op.IndexOf("Offset") >= 0)
        {
            int index = op.IndexOf("_") + 1;
            string offset = op.Substring(index);
            DeskChange(float.Parse(offset) / 100f);
        }
        else if (op.IndexOf("Sound") >= 0)
        {
            int index = op.IndexOf("_") + 1;
            string sound = op.Substring(index);
            SoundSet(sound == "On");
        }
        else if (op.IndexOf("Refresh") >= 0)
        {
            int index = op.IndexOf("_") + 1;
            string rate = op.Substring(index);
            SetRefresh(int.Parse(rate));
        }
        else if (op.IndexOf("Speed") >= 0)
        {
            int index = op.IndexOf("_") + 1;
            string rate = op.Substring(index);
            SpeedChange(int.Parse(rate));
        }
        else if (op.IndexOf("ResScale") >= 0)
        {
            int index = op.IndexOf("_") + 1;
            string rate = op.Substring(index);

            SetResolution(float.Parse(rate));
        }
    }

    public void SoundSet(bool set)
    {
        if (GetComponent<AudioListener>() != null)
        {
            AudioListener.pause = !set;
        }
    }

    public void SpeedChange(float s)
    {
        Time.timeScale = s;
    }

    public void DeskChange(float value)
    {
        if (curState == ViewState.Land)
        {
            if (landCtrl != null)
                landCtrl.DeskChange(value);
            else
                CameraChange(value);
        }
    }

    void Zoom()
    {
        curZoom += (tgtZoom - curZoom) / 50;

        float zoomTarget = (aod2lock < 1 ? Mathf.Lerp(40, 40, aod2lock) : Mathf.Lerp(40, 30, (lock2land * curZoom)));
        cam.fieldOfView = zoomTarget;
    }
    #region 外部功能接口

    public void ChangeLock()
    {
        if (curState == ViewState.Lock)
        {
            forceAcce = UnityEngine.Random.insideUnitCircle * forceAccePower;
        }
    }

    public void SendMsgToOS(string msg)
    {
        if (javaClass != null)
        {
            using (AndroidJavaClass unityControl = new AndroidJavaClass(javaClass))
            {
                using (AndroidJavaObject wallpaper = unityControl.GetStatic<AndroidJavaObject>("mCurrentWallpaper"))
                {
                    wallpaper.Call("OnUnityMessage", new object[] { msg });
                }
            }
        }
    }
    #endregion

    protected void forceAOD(int AODOffset =1)
    {
        if (switchTo(ViewState.AOD,AODOffset))
        {
            float debugSpeed = Time.timeScale;
            Time.timeScale = 1;

            DeltaTimeScale = 100 / debugSpeed;
            Update();
            DeltaTimeScale = 1;

            forceTimer = 0.5f;


            Time.timeScale = debugSpeed;

            StopEffect();
        }
    }

    protected void forceLock()
    {
        if (switchTo(ViewState.Lock, -2))
        {
            float debugSpeed = Time.timeScale;
            Time.timeScale = 1;

            DeltaTimeScale = 500 / debugSpeed;
            Update();
            DeltaTimeScale = 1;

            forceTimer = 0.5f;


            Time.timeScale = debugSpeed;

            StopEffect();
        }
    }

    protected void forceLand()
    {
        if (switchTo(ViewState.Land, -2))
        {
            float debugSpeed = Time.timeScale;
            Time.timeScale = 1;

            DeltaTimeScale = 500 / debugSpeed;
            Update();
            DeltaTimeScale = 1;

            forceTimer = 1;


            Time.timeScale = debugSpeed;

            PlayEffect();
        }
    }

    public float getForceTimer()
    {
        return 1 - forceTimer;
    }

    public void SetResolution(float v)
    {
        resScale = v;
        Screen.SetResolution((int)(swidth * resScale), (int)(sheight * resScale), true);

    }

    public void SetRefresh(int rate)
    {
        if (rate > 0)
            Application.targetFrameRate = rate;
    }

    public void UpdateRefresh()
    {
        bool isNotLand = rt < 1;
        if ((OnDemandRendering.renderFrameInterval > 1) && isNotLand)
        {
            OnDemandRendering.renderFrameInterval = 1;
            goSlowTimer = 1.5f;
        }
        else
        if ((OnDemandRendering.renderFrameInterval == 1) && !isNotLand)
        {
            if (goSlowTimer > 0 || goSlowCount > 0)
            {
                goSlowCount--;
                goSlowTimer -= Time.deltaTime;
                return;
            }

            if (!noOnDemandRendering && !playToy && (curState == ViewState.Lock || curState == ViewState.Land))
                OnDemandRendering.renderFrameInterval = Application.targetFrameRate >= 120 ? 3 : 2;
        }
    }


    public SunSet getLockSun(float value)
    {
        float valueL = Math.Abs(value * 2 - 1);
        float valueCur = valueL;

        if (forceNight)
        {
            lockLerp += Time.deltaTime;
            if (lockLerp > 1)
                lockLerp = 1;
        }
        else
        {
            lockLerp -= Time.deltaTime;
            if (lockLerp < 0)
                lockLerp = 0;
        }
        valueCur = Mathf.Lerp(Mathf.Clamp01(valueL * 1.5f - 0.5f), Mathf.Clamp01(valueL - 0.5f) + 0.5f, lockLerp);

        float tgtIntensity = Mathf.Lerp(Lock_prdn[camIdx].intensityStart, Lock_prdn[camIdx].intensityEnd, valueCur);
        Vector3 tgtSunP = Vector3.Lerp(Lock_prdn[camIdx].sunPStart, Lock_prdn[camIdx].sunPEnd, valueCur);
        Vector3 tgtSun = PeriodRotation(Vector3.Lerp(Lock_prdn[camIdx].sunStart, Lock_prdn[camIdx].sunEnd, valueCur));

        return new SunSet() { sun = tgtSun, pSun = tgtSunP, intensity = tgtIntensity };
    }

    public SunSet getAODSun(float value)
    {
        float valueL = Math.Abs(value * 2 - 1);
        float valueCur = valueL;

        if (forceNight)
        {
            aodlerp += Time.deltaTime;
            if (aodlerp > 1)
                aodlerp = 1;
        }
        else
        {
            aodlerp -= Time.deltaTime;
            if (aodlerp < 0)
                aodlerp = 0;
        }

        valueCur = Mathf.Lerp(Mathf.Clamp01(valueL * 1.5f - 0.5f), Mathf.Clamp01(valueL + 0.5f), quartOut(aodlerp));
        float tgtIntensity = Mathf.Lerp(AOD_prdn[aodIdx].intensityStart, AOD_prdn[aodIdx].intensityEnd, valueCur);
        Vector3 tgtSunP = Vector3.Lerp(AOD_prdn[aodIdx].sunPStart, AOD_prdn[aodIdx].sunPEnd, valueCur);
        Vector3 tgtSun = PeriodRotation(Vector3.Lerp(AOD_prdn[aodIdx].sunStart, AOD_prdn[aodIdx].sunEnd, value));

        return new SunSet() { sun = tgtSun, pSun = tgtSunP, intensity = tgtIntensity };
    }

    public SunSet getLandSun(Vector3 start, float value)
    {
        float valueL = Math.Abs(value * 2 - 1);
        float valueCur = valueL;

        if (forceNight)
        {
            lockLerp += Time.deltaTime;
            if (lockLerp > 1)
                lockLerp = 1;
        }
        else
        {
            lockLerp -= Time.deltaTime;
            if (lockLerp < 0)
                lockLerp = 0;
        }
        valueCur = Mathf.Lerp(Mathf.Clamp01(valueL * 1.5f - 0.5f), Mathf.Clamp01(valueL - 0.5f) + 0.5f, lockLerp);

        float tgtIntensity = Mathf.Lerp(Land_prdn[landIdx].intensityStart, Land_prdn[landIdx].intensityEnd, valueCur);
        Vector3 tgtSunP = Vector3.Lerp(Land_prdn[landIdx].sunPStart, Land_prdn[landIdx].sunPEnd, valueCur);
        Vector3 tgtSun = PeriodRotation(Vector3.Lerp(Land_prdn[landIdx].sunStart, Land_prdn[landIdx].sunEnd, valueCur));

        return new SunSet() { sun = tgtSun, pSun = tgtSunP, intensity = tgtIntensity };
    }


    private bool changeToLanding = false;
    public PlanetAxisRot baseRot;

    public struct SunSet
    {
        public Vector3 sun;
        public Vector3 pSun;
        public float intensity;
    }

    protected bool swapSun = false;//重置反转日光位置

    protected bool AOD2Land = false;

    #region 调整飞出去的速度
    private float atomTimer = 0;

    private float rotAddSpeed = 200;
    #endregion
}
