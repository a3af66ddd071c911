/*
 * Applies a mask material to a camera's image, giving it a viewport rectangle and a colour. The
 * material is resolved once in Awake, trying customMaterial, then a Resources shader, then
 * Shader.Find, and otherwise logging an error. OnRenderImage blits through it each frame using the
 * current fields. A command buffer at CameraEvent.AfterEverything records the same blit with the
 * values it had when recorded, and UpdateMaskParameters re-records it. CreateFallbackMaskObject
 * builds a shader-free alternative: a coloured frame mesh at the near plane with a hole at
 * maskRect.
 */
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(Camera))]
public class CameraMaskEffect : MonoBehaviour
{
    [HideInInspector] public Material customMaterial;
    /// <summary>
    /// Viewport-space rectangle (x, y, width, height in 0..1) whose default is the centred
    /// half-size area; it goes to the shader as _MaskRect and sets the hole in CreateMaskMesh.
    /// </summary>
    [HideInInspector] public Rect maskRect = new Rect(0.25f, 0.25f, 0.5f, 0.5f);
    [HideInInspector] public Color maskColor = Color.black;
    
    private Material maskMaterial;
    private Shader maskShader;
    private CommandBuffer commandBuffer;
    private Camera attachedCamera;
    
    private void Awake()
    {
        attachedCamera = GetComponent<Camera>();
        // The material has to exist before recording, because SetupCommandBuffer adds the blits
        // only when maskMaterial is non-null.
        CreateMaskMaterial();
        SetupCommandBuffer();
    }
    
    private void OnEnable()
    {
        if (commandBuffer != null && attachedCamera != null)
        {
            attachedCamera.AddCommandBuffer(CameraEvent.AfterEverything, commandBuffer);
        }
    }
    
    private void OnDisable()
    {
        if (commandBuffer != null && attachedCamera != null)
        {
            attachedCamera.RemoveCommandBuffer(CameraEvent.AfterEverything, commandBuffer);
        }
    }
    
    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        ApplyMaskEffect(source, destination);
    }
    
    private void ApplyMaskEffect(RenderTexture source, RenderTexture destination)
    {
        if (maskMaterial == null)
        {
            Graphics.Blit(source, destination);
            return;
        }
        
        // Uniforms are set each frame from the public fields, so edits to maskRect or maskColor
        // show on this path without UpdateMaskParameters.
        maskMaterial.SetVector("_MaskRect", new Vector4(maskRect.x, maskRect.y, maskRect.width, maskRect.height));
        maskMaterial.SetColor("_MaskColor", maskColor);
        
        Graphics.Blit(source, destination, maskMaterial);
    }
    
    /// <summary>
    /// SetGlobalVector and SetGlobalColor record the values at recording time, so later changes to
    /// maskRect or maskColor need a re-record; without a material the buffer only gets and releases
    /// the temporary texture.
    /// </summary>
    private void SetupCommandBuffer()
    {
        if (commandBuffer != null)
        {
            commandBuffer.Release();
        }
        
        commandBuffer = new CommandBuffer();
        commandBuffer.name = "Camera Mask Effect";
        
        int tempRT = Shader.PropertyToID("_CameraMaskTempTexture");
        
        // Width and height of -1 size the temporary texture to the camera's pixel size; depth 0
        // because only colour is copied.
        commandBuffer.GetTemporaryRT(tempRT, -1, -1, 0, FilterMode.Bilinear);
        
        if (maskMaterial != null)
        {
            // 捕获整个屏幕到临时纹理
            commandBuffer.Blit(BuiltinRenderTextureType.CameraTarget, tempRT);
            
            // 设置遮罩参数
            commandBuffer.SetGlobalVector("_MaskRect", new Vector4(maskRect.x, maskRect.y, maskRect.width, maskRect.height));
            commandBuffer.SetGlobalColor("_MaskColor", maskColor);
            
            // 应用遮罩效果
            commandBuffer.Blit(tempRT, BuiltinRenderTextureType.CameraTarget, maskMaterial);
        }
        
        commandBuffer.ReleaseTemporaryRT(tempRT);
    }
    
    private void CreateMaskMaterial()
    {
        // A supplied material is used as-is, and it is only picked up if assigned before Awake,
        // the single place this runs.
        if (customMaterial != null)
        {
            maskMaterial = customMaterial;
            return;
        }
        
        // 尝试从Resources文件夹加载Shader
        maskShader = Resources.Load<Shader>("Shaders/CameraMask");
        
        // 如果Resources中没有找到，尝试从项目中查找
        if (maskShader == null)
        {
            maskShader = Shader.Find("Hidden/CameraMask");
        }
        
        // 如果还是找不到，尝试创建Shader内容
        if (maskShader == null)
        {
            maskShader = CreateMaskShader();
        }
        
        if (maskShader != null)
        {
            maskMaterial = new Material(maskShader);
        }
        else
        {
            Debug.LogError("CameraMask shader not found! Please ensure CameraMask.shader is placed in Assets/Resources/Shaders/");
        }
    }
    
    /// <summary>
    /// Logs a warning and returns null, so CreateMaskMaterial ends in its error log when neither
    /// lookup finds the shader.
    /// </summary>
    private Shader CreateMaskShader()
    {
        // 由于Shader需要在编译时确定，这里返回null，让开发者手动创建Shader文件
        Debug.LogWarning("CameraMask shader not found. Please create 'Hidden/CameraMask' shader manually.");
        return null;
    }
    
    /// <summary>
    /// Call after changing maskRect or maskColor: the buffer is detached, rebuilt with the new
    /// values and reattached; while no buffer exists it does nothing.
    /// </summary>
    public void UpdateMaskParameters()
    {
        if (commandBuffer != null)
        {
            attachedCamera.RemoveCommandBuffer(CameraEvent.AfterEverything, commandBuffer);
            SetupCommandBuffer();
            attachedCamera.AddCommandBuffer(CameraEvent.AfterEverything, commandBuffer);
        }
    }
    
    private void OnDestroy()
    {
        if (commandBuffer != null)
        {
            if (attachedCamera != null)
            {
                attachedCamera.RemoveCommandBuffer(CameraEvent.AfterEverything, commandBuffer);
            }
            commandBuffer.Release();
        }
        
        // Only a material created here is destroyed; a customMaterial is left to whoever assigned
        // it.
        if (maskMaterial != null && customMaterial == null)
        {
            Destroy(maskMaterial);
        }
    }
    
    /// <summary>
    /// Places a coloured frame at the near clip plane, parented to this object, covering the view
    /// except the maskRect hole; the caller gets the new object and its new material.
    /// </summary>
    public GameObject CreateFallbackMaskObject()
    {
        GameObject maskObject = new GameObject("FallbackCameraMask");
        maskObject.transform.SetParent(transform);
        
        MeshRenderer renderer = maskObject.AddComponent<MeshRenderer>();
        MeshFilter filter = maskObject.AddComponent<MeshFilter>();
        
        maskObject.transform.position = attachedCamera.transform.position + attachedCamera.transform.forward * attachedCamera.nearClipPlane;
        maskObject.transform.rotation = attachedCamera.transform.rotation;
        // The unit mesh is scaled to the frustum cross-section at the near plane: height
        // 2·near·tan(fov/2), width that times aspect; e.g. fov 60, near 0.3, aspect 16/9 gives
        // about 0.346 by 0.616.
        maskObject.transform.localScale = new Vector3(
            Mathf.Tan(attachedCamera.fieldOfView * Mathf.Deg2Rad / 2) * attachedCamera.nearClipPlane * attachedCamera.aspect * 2,
            Mathf.Tan(attachedCamera.fieldOfView * Mathf.Deg2Rad / 2) * attachedCamera.nearClipPlane * 2,
            1
        );
        
        filter.mesh = CreateMaskMesh();
        
        Material bgMaterial = new Material(Shader.Find("Unlit/Color"));
        bgMaterial.color = maskColor;
        renderer.material = bgMaterial;
        
        return maskObject;
    }
    
    /// <summary>
    /// Eight vertices, the outer square 0–3 and the maskRect corners 4–7, joined by four
    /// two-triangle bands (left, top, right, bottom) so the inner rectangle stays open; a maskRect
    /// outside 0..1 pushes inner corners past the outer edge.
    /// </summary>
    private Mesh CreateMaskMesh()
    {
        Mesh mesh = new Mesh();
        
        float leftX = -0.5f;
        float rightX = 0.5f;
        float bottomY = -0.5f;
        float topY = 0.5f;
        
        // Maps 0..1 viewport to -0.5..0.5, e.g. x 0.25 becomes -0.25, matching the outer edge,
        // which spans -0.5..0.5.
        float maskLeft = maskRect.x - 0.5f;
        float maskRight = maskRect.x + maskRect.width - 0.5f;
        float maskBottom = maskRect.y - 0.5f;
        float maskTop = maskRect.y + maskRect.height - 0.5f;
        
        Vector3[] vertices = new Vector3[]
        {
            new Vector3(leftX, bottomY, 0),
            new Vector3(leftX, topY, 0),
            new Vector3(rightX, topY, 0),
            new Vector3(rightX, bottomY, 0),
            new Vector3(maskLeft, maskBottom, 0),
            new Vector3(maskLeft, maskTop, 0),
            new Vector3(maskRight, maskTop, 0),
            new Vector3(maskRight, maskBottom, 0)
        };
        
        int[] triangles = new int[]
        {
            0, 4, 5, 0, 5, 1,
            1, 5, 6, 1, 6, 2,
            2, 6, 7, 2, 7, 3,
            3, 7, 4, 3, 4, 0
        };
        
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        
        return mesh;
    }
}
