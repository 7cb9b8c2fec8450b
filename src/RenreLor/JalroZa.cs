using UnityEngine;
using UnityEngine.UI;
#if (UNITY_EDITOR)
using UnityEditor;
#endif

namespace RenreLor
{
[ExecuteInEditMode]

public class JalroZa : MonoBehaviour
{
    [ReadOnly][SerializeField] bool  m_isRegistered = false;

    [Foldout("Main", true)]
    public M3DcameraTypes cameraType;
    public M3DDisplayOrientations displayOrientation;
    [Range(0.025f, 0.4f)] public float interOcularDistance = 0.1f;
    [Range(14f,100f)]public float focalLength;
    public bool showVisualAids = false;

    [Foldout("Resolution Settings", true)]
    public int horizontalPixels;
    public int verticalPixels;

    public Canvas outputCanvas;
    public Image outputImage;

    public bool overrideCalculatedValues = false;
    public float manualCameraSeparation;
    public float manualFilmOffset = 0f;

    [Foldout("Advanced", true)]
    [Range(0.1f, 2f)]
    public float gizmoThickness = 0.5f;

    [Tooltip("The script is hardcoded to use 7 cameras, camera 1 and 5 are used as left-right in Stereo and Interleaved types, camera 3 is used in Mono type")]
    public Camera[] childCameras = new Camera[7];
    public Canvas M3DUICanvas;
    public Camera M3DUICamera;
    public RenderTexture M3DUITexture;
    public RenderTexture M3DUIPortraitTexture;
    [Tooltip("RenderTextures used per camera in Multiview Landscape type")]
    public RenderTexture[] multiviewTextures = new RenderTexture[7];
    public RenderTexture emptyTexture;
    [Tooltip("RenderTextures used per camera in Multiview Portrait type")]
    public RenderTexture[] multiviewTexturesPortrait = new RenderTexture[7];
    [Tooltip("Material used to compile the RenderTextures for Multiview Landscape type")]
    public Material multiviewMaterial;
    [Tooltip("Material used to compile the RenderTextures for Multiview Portrait type")]
    public Material multiviewPortraitMaterial;
    [Tooltip("RenderTextures used per camera in Stereo type")]
    public RenderTexture[] stereoTextures = new RenderTexture[2];
    [Tooltip("Material used to compile the RenderTextures for Stereo type")]
    public Material stereoMaterial;
    [Tooltip("RenderTextures used per camera in Mono type")]
    public RenderTexture[] monoTextures = new RenderTexture[1];
    [Tooltip("Material used to display the RenderTexture for Mono type")]
    public Material monoMaterial;
    [Tooltip("RenderTextures used per camera in Interleaved type")]
    public RenderTexture[] interleavedTextures = new RenderTexture[2];
    [Tooltip("Material used to compile the RenderTextures for Interleaved type")]
    public Material tabletMaterial;

    [HideInInspector]public float scalingFactor = 0.01f;
    [HideInInspector]public float gizmoScale = 0.01f;
    [HideInInspector]public float filmOffsetScale = 100f / 1000f;

    [HideInInspector]public float gizmoPortraitAspect = 9f / 16f;
    [HideInInspector]public float gizmoLandscapeAspect = 1.7777f;
    [HideInInspector]public float gizmoAspect = 1.7777f;

    [HideInInspector]public Vector3[] focusCorners = new Vector3[4];
    [HideInInspector]public Vector3[] depthCorners = new Vector3[4];
    [HideInInspector]public Vector3 _centerPosition;

    
    

    [HideInInspector] public float filmOffset
    {
        get { return interOcularDistance * ((focalLength * 0.003336089f) - 0.000209397f); }
    }

    public Color focusLine = new Color(0, 0, 1);
    public Color depthLine = new Color(1, 0, 1);

    private Camera leftCamera;
    private Camera rightCamera;
    private Camera centerCamera;

    private Texture2D rightMask;
    private RenderTexture leftRenderTexture;
    private RenderTexture rightRenderTexture;
    private float _oldFocalLength;
    private float _oldInterOcular;
    private bool _oldOverride;
    private float _oldManualSeparation;
    private float _oldManualFilmOffset;

    private Color opaquePixel;
    private Color clearPixel;

    private  bool ready = false;


    // Final Values

    public float gizmoPop
    {
        get
        {
            if (focalLength <= 24.0f)   return pop24();
            else if (focalLength <= 35)
            {
                float lPop = pop24();
                float hPop = pop35();
                return Mathf.Lerp(lPop, hPop, (focalLength - 24) / (35 - 24));
            }
            else if (focalLength <= 50)
            {
                float lPop = pop35();
                float hPop = pop50();
                return Mathf.Lerp(lPop, hPop, (focalLength - 35) / (50 - 35));
            }
            else if (focalLength <= 65)
            {
                float lPop = pop50();
                float hPop = pop65();
                return Mathf.Lerp(lPop, hPop, (focalLength - 50) / (65 - 50));
            }
            else if (focalLength <= 85)
            {
                float lPop = pop65();
                float hPop = pop85();
                return Mathf.Lerp(lPop, hPop, (focalLength - 65) / (85 - 65));
            }
            else return pop85();
        }
    }

    public float gizmoDepth
    {
        get
        {
            if (focalLength <= 24.0f) return depth24();
            else if (focalLength <= 35)
            {
                float lDep = depth24();
                float hDep = depth35();
                return Mathf.Lerp(lDep, hDep, (focalLength - 24) / (35 - 24));
            }
            else if (focalLength <= 50)
            {
                float lDep = depth35();
                float hDep = depth50();
                return Mathf.Lerp(lDep, hDep, (focalLength - 35) / (50 - 35));
            }
            else if (focalLength <= 65)
            {
                float lDep = depth50();
                float hDep = depth65();
                return Mathf.Lerp(lDep, hDep, (focalLength - 50) / (65 - 50));
            }
            else if (focalLength <= 85)
            {
                float lDep = depth65();
                float hDep = depth85();
                return Mathf.Lerp(lDep, hDep, (focalLength - 65) / (85 - 65));
            }
            else  return depth85();
        }
    }

    private float depth24()
    {
        return 31.01204F + 999.186F / (1 + Mathf.Pow(interOcularDistance / 0.06272473F, 3.73402F));
    }

    private float depth35()
    {
        return 28.44676F + 2.6871202e+07F / (1 + Mathf.Pow(interOcularDistance / 0.0003298739F, 2.363413F));
    }

    private float depth50()
    {
        return 28.55731F + 2.2019722e+07F / (1 + Mathf.Pow(interOcularDistance / 0.0008630298F, 2.979534F));
    }

    private float depth65()
    {
        return 28.07833F + 1.2217832e+07F / (1 + Mathf.Pow(interOcularDistance / 0.001521187F, 3.372199F));
    }

    private float depth85()
    {
        return 27.32321F + 4921875.5F / (1 + Mathf.Pow(interOcularDistance / 0.002493065F, 3.700059F));
    }




    private float pop24()
    {
        return 23.93079F + -23.134426F / (1 + Mathf.Pow(interOcularDistance / 0.08466927F, 1.122269F));
    }

    private float pop35()
    {
        return 24.94697F + -24.48447F / (1 + Mathf.Pow(interOcularDistance / 0.06328093F, 1.030457F));
    }

    private float pop50()
    {
        return 24.86795f + -22.105852f / (1 + Mathf.Pow(interOcularDistance / 0.05285328f, 1.099757f));
    }

    private float pop65()
    {
        return 24.59849F + -23.007172F / (1 + Mathf.Pow(interOcularDistance / 0.03613687F, 1.100779f));
    }

    private float pop85()
    {
        return 25.1376F + -28.96009F / (1 + Mathf.Pow(interOcularDistance / 0.0189492f, 0.9238176f));
    }

    [HideInInspector] public float gizmoFocus
    {
        get
        {
            return 25 * transform.localScale.z;
        }
    }

    [HideInInspector] public float cameraSeparation
    {
        get { return interOcularDistance; }
    }

    [HideInInspector] public float gizmoThreshold
    {
        get { return gizmoPop - ((gizmoFocus - gizmoPop) * 0.2f); }
    }

    private void Awake()
    {
        _centerPosition.Set(0, 0, 0);
        depthCorners = new Vector3[4];
        focusCorners = new Vector3[4];
        leftCamera = childCameras[1];
        rightCamera = childCameras[5];
        centerCamera = childCameras[3];
        opaquePixel = Color.white;
        clearPixel = Color.clear;
        try
        {
            M3DUICanvas = GameObject.Find("M3D UI Canvas").GetComponent<Canvas>();
            M3DUICamera = GameObject.Find("M3D UI Camera").GetComponent<Camera>();
        }
        catch
        {
            Debug.Log("M3D UI Canvas not present");
        }

        ready = true;
    }

    // Start is called before the first frame update
    void Start()
    {
        CreateTextures();
        SetCameraType();
    }

    public void OnValidate()
    {
        ToggleCameras();
        SetCameraType();
        SetResolution();
    }

    public void CycleDisplayType(int modifier)
    {
        if (modifier == 0) modifier = 1;

        string[] list = System.Enum.GetNames(typeof(M3DcameraTypes));
        int val = -1;
        for (int i = 0;i< list.Length; i++)
        {
            if(list[i] == cameraType.ToString())
            {
                val = Mathf.RoundToInt(Mathf.Repeat(i + modifier, list.Length));
            }
        }

        if(val>= 0)
        {
            M3DcameraTypes type;
            if (System.Enum.TryParse(list[val], out type))
            {
                SetDisplayType(type);
            }
            
        }
    }

    public void SetDisplayType(int value)
    {
        string[] list = System.Enum.GetNames(typeof(M3DcameraTypes));
        value = Mathf.RoundToInt(Mathf.Repeat(value, list.Length));
        M3DcameraTypes type;
        if (System.Enum.TryParse(list[value], out type))
        {
            SetDisplayType(type);
        }
    }

    public void SetDisplayType(M3DcameraTypes type)
    {
        cameraType = type;
        OnValidate();
    }

    public void SetResolution()
    {

        if(outputCanvas!= null)outputCanvas.gameObject.GetComponent<CanvasScaler>().referenceResolution = new Vector2(horizontalPixels, verticalPixels);
        if(outputImage != null)outputImage.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(horizontalPixels, verticalPixels);


        if (displayOrientation == M3DDisplayOrientations.Landscape)
        {
            if (M3DUICanvas != null) M3DUICanvas.gameObject.GetComponent<CanvasScaler>().referenceResolution = new Vector2(horizontalPixels, verticalPixels);
        }
        else
        {
            if (M3DUICanvas != null) M3DUICanvas.gameObject.GetComponent<CanvasScaler>().referenceResolution = new Vector2(verticalPixels, horizontalPixels);
        }
    }

    public enum M3DcameraTypes
    { 
    Multiview,
    Stereo,
    Mono,
    Interleaved
    }

    public enum M3DDisplayOrientations
    {
        Landscape,
        Portrait
    }

    public void SetCameraType()
    {
        if(ready)
        switch (displayOrientation)
        { 
            case M3DDisplayOrientations.Landscape:
                gizmoAspect = gizmoLandscapeAspect;

                    if (M3DUICanvas != null)
                    {
                        M3DUICanvas.gameObject.GetComponent<CanvasScaler>().referenceResolution = new Vector2(horizontalPixels, verticalPixels);
                        M3DUICamera.targetTexture = M3DUITexture;
                    }
                break;

            case M3DDisplayOrientations.Portrait:
                gizmoAspect = gizmoPortraitAspect;

                    if (M3DUICanvas != null)
                    {
                        M3DUICanvas.gameObject.GetComponent<CanvasScaler>().referenceResolution = new Vector2(verticalPixels, horizontalPixels);
                        M3DUICamera.targetTexture = M3DUIPortraitTexture;
                    }
                break;
        }

        if (!ready) return;

        if (!m_isRegistered)
        {
            cameraType = M3DcameraTypes.Mono;
                }

        switch (cameraType)
            {
                case M3DcameraTypes.Multiview:
                    if(displayOrientation == M3DDisplayOrientations.Portrait)
                    {
                        if (multiviewPortraitMaterial != null) outputImage.material = multiviewPortraitMaterial;
                        SetCameraTargetTextures(multiviewTexturesPortrait);
                    }
                    else
                    {
                        if (multiviewMaterial != null) outputImage.material = multiviewMaterial;
                        SetCameraTargetTextures(multiviewTextures);
                    }
                    break;
                case M3DcameraTypes.Interleaved:
                    SetCameraTargetTextures(multiviewTextures);
                    CreateTextures();
                    if (tabletMaterial != null) outputImage.material = tabletMaterial;
                    leftCamera.targetTexture = interleavedTextures[0];
                    rightCamera.targetTexture = interleavedTextures[1];
                    break;
                case M3DcameraTypes.Stereo:
                    SetCameraTargetTextures(multiviewTextures);
                    if (stereoMaterial != null) outputImage.material = stereoMaterial;
                    leftCamera.targetTexture = stereoTextures[1];
                    rightCamera.targetTexture = stereoTextures[0];
                    break;
                case M3DcameraTypes.Mono:
                    SetCameraTargetTextures(multiviewTextures);
                    if (monoMaterial != null)
                    {
                        outputImage.material = monoMaterial;
                    }
                    centerCamera.targetTexture = monoTextures[0];
                    break;
            }
    }

    public void SetCameraTargetTextures(RenderTexture[] tex)
    {
        for (int i = 0; i < childCameras.Length; i++) childCameras[i].targetTexture = tex[i];
    }

    public void ToggleCameras()
    {
        switch (cameraType)
        {
            case M3DcameraTypes.Multiview:
                childCameras[0].enabled = true;
                childCameras[1].enabled = true;
                childCameras[2].enabled = true;
                childCameras[3].enabled = true;
                childCameras[4].enabled = true;
                childCameras[5].enabled = true;
                childCameras[6].enabled = true;
                break;
            case M3DcameraTypes.Mono:
                childCameras[0].enabled = false;
                childCameras[1].enabled = false;
                childCameras[2].enabled = false;
                childCameras[3].enabled = true;
                childCameras[4].enabled = false;
                childCameras[5].enabled = false;
                childCameras[6].enabled = false;
                break;
            default:
                childCameras[0].enabled = false;
                childCameras[1].enabled = true;
                childCameras[2].enabled = false;
                childCameras[3].enabled = false;
                childCameras[4].enabled = false;
                childCameras[5].enabled = true;
                childCameras[6].enabled = false;
                break;
        }
    }

    void LateUpdate()
    {
        if (_oldFocalLength != focalLength || _oldInterOcular != interOcularDistance || _oldOverride != overrideCalculatedValues
            || (overrideCalculatedValues && (_oldManualSeparation != manualCameraSeparation || _oldManualFilmOffset != manualFilmOffset)))
        {
            if (overrideCalculatedValues)
            {
                ManualUpdateCameras();
            }
            else
            {
                UpdateCameras();
            }

            _oldInterOcular = interOcularDistance;
            _oldFocalLength = focalLength;
            _oldOverride = overrideCalculatedValues;
            _oldManualSeparation = manualCameraSeparation;
            _oldManualFilmOffset = manualFilmOffset;
        }
    }

    void UpdateCameras()
    {
        childCameras[0].gameObject.transform.localPosition = new Vector3(cameraSeparation * 3, 0, 0);
        childCameras[1].gameObject.transform.localPosition = new Vector3(cameraSeparation * 2, 0, 0);
        childCameras[2].gameObject.transform.localPosition = new Vector3(cameraSeparation * 1, 0, 0);

        childCameras[4].gameObject.transform.localPosition = new Vector3(cameraSeparation * -1, 0, 0);
        childCameras[5].gameObject.transform.localPosition = new Vector3(cameraSeparation * -2, 0, 0);
        childCameras[6].gameObject.transform.localPosition = new Vector3(cameraSeparation * -3, 0, 0);       

        childCameras[0].lensShift = new Vector2(filmOffset * -1, 0);
        childCameras[1].lensShift = new Vector2(filmOffset * -0.66F, 0);
        childCameras[2].lensShift = new Vector2(filmOffset * -0.33F, 0);

        childCameras[4].lensShift = new Vector2(filmOffset * 0.33F, 0);
        childCameras[5].lensShift = new Vector2(filmOffset * 0.66F, 0);
        childCameras[6].lensShift = new Vector2(filmOffset * 1, 0);
        foreach (Camera cam in childCameras)
        {
            cam.usePhysicalProperties = true;
            cam.focalLength = focalLength;
        }

        manualCameraSeparation = cameraSeparation;
        manualFilmOffset = filmOffset;
    }

    void ManualUpdateCameras()
    {
        childCameras[0].gameObject.transform.localPosition = new Vector3(manualCameraSeparation * 3, 0, 0);
        childCameras[1].gameObject.transform.localPosition = new Vector3(manualCameraSeparation * 2, 0, 0);
        childCameras[2].gameObject.transform.localPosition = new Vector3(manualCameraSeparation * 1, 0, 0);

        childCameras[4].gameObject.transform.localPosition = new Vector3(manualCameraSeparation * -1, 0, 0);
        childCameras[5].gameObject.transform.localPosition = new Vector3(manualCameraSeparation * -2, 0, 0);
        childCameras[6].gameObject.transform.localPosition = new Vector3(manualCameraSeparation * -3, 0, 0);

        childCameras[0].lensShift = new Vector2(manualFilmOffset * -1, 0);
        childCameras[1].lensShift = new Vector2(manualFilmOffset * -0.66F, 0);
        childCameras[2].lensShift = new Vector2(manualFilmOffset * -0.33F, 0);

        childCameras[4].lensShift = new Vector2(manualFilmOffset * 0.33F, 0);
        childCameras[5].lensShift = new Vector2(manualFilmOffset * 0.66F, 0);
        childCameras[6].lensShift = new Vector2(manualFilmOffset * 1, 0);

        foreach (Camera cam in childCameras)
        {
            cam.focalLength = focalLength;
        }
    }

    private void CreateTextures()
    {
        if (rightRenderTexture != null) DestroyImmediate(rightRenderTexture);
        rightRenderTexture = new RenderTexture(horizontalPixels, verticalPixels, 32);
        rightCamera.targetTexture = rightRenderTexture;

        if (rightMask != null) DestroyImmediate(rightMask);
        rightMask = new Texture2D(horizontalPixels, verticalPixels, TextureFormat.ARGB32, false);

        if (tabletMaterial != null)
        {
            tabletMaterial.SetTexture("_rightimage", interleavedTextures[1]);
            tabletMaterial.SetTexture("_leftimage", interleavedTextures[0]);
            tabletMaterial.SetTexture("_mask", rightMask);
        }

        for (int y = 0; y < rightMask.height; y++)
        {
            for (int x = 0; x < rightMask.width; x++)
            {
                if ((x % 2) == 0)
                    rightMask.SetPixel(x, y, opaquePixel);
                else
                    rightMask.SetPixel(x, y, clearPixel);
            }
        }

        rightMask.Apply();
    }
}
}
