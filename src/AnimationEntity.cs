/*
 * Exposes a serialized Renderer and an animation id to other components.
 */
using UnityEngine;

public class AnimationEntity : MonoBehaviour
{
    [SerializeField]
    private Renderer _renderer;
    public int AnimationId;

    public Renderer GetRenderer()
    {
        return _renderer;
    }
}
