/*
 * Gives one renderer its own base-map tiling and offset through a MaterialPropertyBlock, so the
 * shared material stays unchanged. ExecuteAlways together with OnValidate makes edits show in the
 * editor.
 */
using UnityEngine;
using UnityEngine.Serialization;

[ExecuteAlways]
public class IndividualTilingURP : MonoBehaviour
{
    [SerializeField] public Vector2 tiling = new(1, 1);
    [SerializeField] public Vector2 offset = new(0, 0);

    private MaterialPropertyBlock _propBlock;
    private Renderer _renderer;
    
    private void OnValidate()
    {
        UpdateProperties();
    }

    private void Start()
    {
        UpdateProperties();
    }

    /// <summary>
    /// The renderer is looked up lazily because OnValidate can run before Start.
    /// </summary>
    private void UpdateProperties()
    {
        if (_renderer == null)
        {
            _renderer = GetComponent<Renderer>();
        }
        
        if (_renderer == null)
        {
            return;
        }

        if (_propBlock == null)
        {
            _propBlock = new MaterialPropertyBlock();
        }

        // The current block is read first so that other per-renderer overrides survive the write.
        _renderer.GetPropertyBlock(_propBlock);

        // The _ST vector holds tiling in xy and offset in zw; for example, tiling (2,1) with
        // offset (0.5,0) gives (2,1,0.5,0).
        _propBlock.SetVector("_BaseMap_ST", new Vector4(tiling.x, tiling.y, offset.x, offset.y));

        _renderer.SetPropertyBlock(_propBlock);
    }
}
