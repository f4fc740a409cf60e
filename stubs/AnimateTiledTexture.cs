// Stand-in for the AnimateTiledTexture script: shows frame _sprite of a texture tiled in _columns x _rows frames.
using UnityEngine;

public class AnimateTiledTexture : MonoBehaviour
{
    // The frame grid of the texture (inspector values).
    public int _columns = 8;
    public int _rows = 8;
    // The frame shown, counted row by row from the top-left.
    public int _sprite;
    // Whether this renderer gets its own copy of the material when it starts.
    public bool _newMaterialInstance;

    private void Start()
    {
        if (_newMaterialInstance)
            ChangeMaterial(renderer.sharedMaterial, true);
        ApplyOffset();
    }

    public void ChangeMaterial(Material newMaterial, bool newInstance)
    {
        renderer.sharedMaterial = newInstance ? new Material(newMaterial) : newMaterial;
    }

    // Points the renderer's material at frame _sprite.
    public void ApplyOffset()
    {
        Material m = renderer.material;
        m.mainTextureScale = new Vector2(1f / _columns, 1f / _rows);
        m.mainTextureOffset = new Vector2((_sprite % _columns) / (float)_columns, 1f - (_sprite / _columns + 1) / (float)_rows);
    }
}
