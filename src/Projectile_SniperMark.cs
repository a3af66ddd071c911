/*
 * A MonoBehaviour whose Start and Update callbacks do nothing.
 */
using UnityEngine;

public class Projectile_SniperMark : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
