/*
 * Serializable data holder with integer id, rare and level fields.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class TestEquipment
{
    public int id;
    public int rare;
    public int level;
    
    public TestEquipment()
    {
        
    }
}
